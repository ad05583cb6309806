/*
 * Lists the user init-command templates that match the slave selected in the configuration tool,
 * so a dialog can load, save, delete or apply them. Init compares each template's DeviceParameter
 * entries with the slave's vendor name, product code and revision number and collects the names of
 * templates that match. The five actions are commands taken from CommandRepository by type. Both
 * Init and OnlyApplyManageTemplateUserInitCommand read the tool model through Model, so it must be
 * set before either is used.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Common.Logging;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.ViewModel;
using SyreLio.EtherCAT.ConfigurationFile;
using SyreLio.EtherCAT.Slave_XML;
using SyreLio.EtherCATConfig.Command.InitCommands;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class ManageUserInitViewModel : OpenDialogViewModel, IHelpService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ManageUserInitViewModel));

        /// <summary>
        /// Set in the constructor. Replacing it changes which tool model is read, and a tool model
        /// assigned before the replacement is no longer seen.
        /// </summary>
        private ManageUserInitModel model;
        public ManageUserInitModel Model
        {
            get { return model; }
            set
            {
                model = value;
                RaisePropertyChanged("Model");
            }
        }

        /// <summary>
        /// Forwards to Model. Reads return null and writes are dropped while Model is null.
        /// </summary>
        public EtherCATConfigToolModel EtherCATConfigToolModel
        {
            get
            {
                if (Model != null)
                    return Model.EtherCATConfigToolModel;
                return null;
            }
            set
            {
                if (Model != null) Model.EtherCATConfigToolModel = value;
            }
        }

        public ICommand LoadManageTemplateUserInitCommand { get; set; }
        public ICommand SaveManageTemplateUserInitCommand { get; set; }
        public ICommand DeleteManageTemplateUserInitCommand { get; set; }
        public ICommand ApplyManageTemplateUserInitCommand { get; set; }
        public ICommand DeleteAllManageTemplateUserInitCommand { get; set; }

        /// <summary>
        /// Returns a visibility word rather than a bool: "Visible" when the tool model's flag is
        /// false, "Hidden" when it is true. The tool model is read without a null check.
        /// </summary>
        public string OnlyApplyManageTemplateUserInitCommand
        {
            get
            {
                if (!EtherCATConfigToolModel.OnlyApplyManageTemplateUserInitCommand)
                {
                    return "Visible";
                }
                return "Hidden";     
            }
        }

        public ManageUserInitViewModel()
        {
            Model = new ManageUserInitModel();
            LoadManageTemplateUserInitCommand = CommandRepository.Instance.GetCommand(typeof(LoadManageTemplateUserInitCommand));
            SaveManageTemplateUserInitCommand = CommandRepository.Instance.GetCommand(typeof(SaveManageTemplateUserInitCommand));
            DeleteManageTemplateUserInitCommand = CommandRepository.Instance.GetCommand(typeof(DeleteManageTemplateUserInitCommand));
            DeleteAllManageTemplateUserInitCommand = CommandRepository.Instance.GetCommand(typeof(DeleteAllManageTemplateUserInitCommand));
            ApplyManageTemplateUserInitCommand = CommandRepository.Instance.GetCommand(typeof(ApplyManageTemplateUserInitCommand));
        }

        /// <summary>
        /// Throws if EtherCATConfigToolModel or its SelectedSlaveConfig is null, since neither is
        /// checked.
        /// </summary>
        public override bool Init()
        {
            SlaveConfig selectedSlaveConfig = EtherCATConfigToolModel.SelectedSlaveConfig;

            DeviceEtherCAT device = selectedSlaveConfig.SlaveMain.Device;
            string vendorName = selectedSlaveConfig.SlaveMain.VendorName;

            var deviceParameter = new DeviceParameter
                                   {
                                       VendorName = vendorName,
                                       ProductCode = device.ProductCode,
                                       RevisionNo = device.RevisionNo,
                                   };

            var nameList = new ObservableCollection<string>();

            // Unlike the FMMU dialogs, no file extension is passed here; the list source decides
            // which templates are read.
            List<InitUserTemplateXml> initUserTemplateXmls = InitUserTemplateXml.GetInitUserTemplateList();
            foreach (InitUserTemplateXml initUserTemplateXml in initUserTemplateXmls)
            {
                foreach (DeviceParameter currentDeviceParameter in initUserTemplateXml.DeviceParameterList)
                {
                    // A template adds its name once for every equal entry, so repeated entries
                    // give repeated names.
                    if (currentDeviceParameter.Equals(deviceParameter))
                    {
                        nameList.Add(initUserTemplateXml.NameTemplate);
                    }
                }
            }

            // Assigning a new collection gives the view a fresh list on each Init.
            Model.NameList = nameList;
            return true;
        }

        /// <summary>
        /// Always returns true without changing state; the template actions are carried out by the
        /// commands.
        /// </summary>
        public override bool SetResult()
        {
            return true;
        }
        #region IHelpService Members

        public string HelpKey
        {
            get
            {
                return "EtherCATConfigToolModel_Contextua_lRibbon_Tabs";
            }
        }

        #endregion IHelpService Members
    }
}
