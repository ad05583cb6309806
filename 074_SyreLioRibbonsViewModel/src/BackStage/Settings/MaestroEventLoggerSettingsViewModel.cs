using System;
using Microsoft.Win32;
using System.Windows.Input;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Ribbons.ViewModel.Properties;
using SyreLio.Settings.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Settings.Model.ToolSettings;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    /// <summary>
    /// This class implements the viewModel for message log settings dialog
    /// </summary>
    public class MaestroEventLoggerSettingsViewModel
    {
        #region <Data Members>
        /// <summary>
        /// this string represents the name of the dialog, it will be initialized 
        /// in the constructor.
        /// This string wiil be presented to the user in the GDI
        /// </summary>
        private string _name =
            EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerSettings.DisplayName;
        #endregion

        #region <Ctor>
        /// <summary>
        /// Constructor, copies the settings model to private member variables
        /// </summary>
        public MaestroEventLoggerSettingsViewModel()
        {
            //get the message log settings model
            MaestroEventLoggerToolSettingsModel messageLogSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings;
            //init the Settings model
            Model = messageLogSettingsModel.Clone() as MaestroEventLoggerToolSettingsModel;

            // The clone's event filter list is filled from the enum only when it is empty, so
            // saved filters are kept.
            if (Model != null && Model.EventFiltersLineList.Count == 0)
            {
                //create eventFilter according to enum
                Model.CreateEventFilters();
            }
            //create the commands
            SaveDialogCommand = new RelayCommand(SaveDialog);
        }
        #endregion

        #region <Properties>
        /// <summary>
        /// message log settings model that will be returned to the aggregator by pressing the OK button
        /// </summary>
        public MaestroEventLoggerToolSettingsModel Model { get; set; }

        #region <GDI Xaml Bindings>
        /// <summary>
        /// this string represents the name of the dialog.
        /// this string wiil be presented to the user in the GDI
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
            }
        }
        #endregion

        #region <GDI Commands>
        /// <summary>
        /// used to choose log file from save file dialog
        /// </summary>
        public ICommand SaveDialogCommand
        {
            get;
            set;
        }
        #endregion
        
        #endregion

        #region <Methods>

        /// <summary>
        /// used to open the save dialog, filter to *.mev files only and 
        /// get the log file name from the user
        /// </summary>
        protected void SaveDialog()
        {
            //the path for the save file dialog
            string path;
            //check the drive path
            DirectoryHelper.DirectoryOrItsParentsExists(Model.TraceFilePath, out path);
            //build save file dialog
			SaveFileDialog sfd = new SaveFileDialog()
			{
				Title = SettingsDialogResources.TraceFileTitle,
				Filter = SettingsDialogResources.LogFilesMevFilter,
				InitialDirectory = path,

                // AddExtension lets the user omit the .mev extension.
				AddExtension=true
			};

            // load the save file dialog
            bool? result = sfd.ShowDialog();
            // Cancel or closing the dialog leaves TraceFilePath unchanged.
            if (result == false || !result.HasValue)
                return;

            string logName = sfd.FileName;
            if (String.IsNullOrEmpty(logName)) return;

            // Only the cloned model changes; the path takes effect when SaveData runs.
            Model.TraceFilePath = logName;
        }

        #endregion

        /// <summary>
        /// Save data to MaestroEventLogger settings singleton.
        /// </summary>
        public void SaveData()
        {
            // The clone replaces the shared settings object, so other holders of the old instance
            // do not see the change.
            if (Model != null)
            {
                //return modified messageLogSettings to the singleton
                EASApplicationContext.Instance.CurrentSettingsModel.MaestroEventLoggerToolSettings = Model;
                // OnSettingsSaved is called after the assignment, so it runs on the object now
                // held by the singleton.
                Model.OnSettingsSaved();
            }
        }
    }
}
