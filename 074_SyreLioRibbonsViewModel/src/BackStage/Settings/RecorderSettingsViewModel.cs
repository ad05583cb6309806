/*
 * Lets a settings page edit a copy of the recorder tool settings, taken from the shared
 * application context on construction, and puts that copy back in place of the shared model when
 * SaveData is called.
 */
using System;
using SyreLio.ApplicationTools.ViewModel;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Model;

namespace SyreLio.Ribbons.ViewModel.BackStage.Settings
{
    public class RecorderSettingsViewModel
    {
        #region Data Members

        /// <summary>
        /// Read once at construction; setting Name changes only this field, not the settings.
        /// </summary>
        private string name = EASApplicationContext.Instance.CurrentSettingsModel.RecorderGeneralSettings.DisplayName;

        #endregion //Data Members

        #region C'tor

        public RecorderSettingsViewModel()
        {
            RecorderToolSettingsModel recorderToolSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel.RecorderToolSettingsModel;
            // The as cast leaves Model null if the clone is another type, and SaveData then skips
            // the write.
            this.Model = recorderToolSettingsModel.Clone() as RecorderToolSettingsModel;
        }

        #endregion //C'tor

        #region Properties

        public RecorderToolSettingsModel Model { get; set; }

        public String Name
        {
            get { return this.name; }
            set
            {
                this.name = value;
            }
        }

        #endregion //Properties

        #region Functions.

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public void SaveData()
        {
            if (this.Model != null)
            {
                EASApplicationContext.Instance.CurrentSettingsModel.RecorderToolSettingsModel = Model;
            }
        }

        #endregion //Functions.
    }
}
