/*
 * Fills a dialog's list of FMMU output template names (".tmo") that apply to the slave selected in
 * the configuration tool. Init builds a DeviceParameter from the slave's vendor name, product code
 * and revision number and keeps each template with an equal entry. Load, save and delete are
 * commands taken from CommandRepository by type. The view binds to Model, which must carry the
 * tool model before Init.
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
using SyreLio.EtherCATConfig.Command.Fmmu;
using SyreLio.EtherCATConfig.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;

namespace SyreLio.EtherCATConfig.ViewModel
{
    public class ManageFmmuOutputViewModel : OpenDialogViewModel, IHelpService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ManageFmmuOutputViewModel));

        /// <summary>
        /// Set in the constructor. Assigning a new one also changes which tool model
        /// EtherCATConfigToolModel reads and writes.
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
        /// Forwards to Model, returning null and ignoring writes while Model is null.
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


        public ICommand LoadManageFmmuOutputCommand { get; set; }
        public ICommand SaveManageTemplateFmmuOutputCommand { get; set; }
        public ICommand DeleteFmmuOutputCommand { get; set; }
        public ICommand DeleteAllFmmuOutputCommand { get; set; }
        public ManageFmmuOutputViewModel()
        {
            Model = new ManageUserInitModel();
            LoadManageFmmuOutputCommand = CommandRepository.Instance.GetCommand(typeof(LoadManageFmmuOutputCommand));
            SaveManageTemplateFmmuOutputCommand = CommandRepository.Instance.GetCommand(typeof(SaveManageTemplateFmmuOutputCommand));
            DeleteFmmuOutputCommand = CommandRepository.Instance.GetCommand(typeof(DeleteFmmuOutputCommand));
            DeleteAllFmmuOutputCommand = CommandRepository.Instance.GetCommand(typeof(DeleteAllFmmuOutputCommand));
        }

        /// <summary>
        /// EtherCATConfigToolModel and its SelectedSlaveConfig must be set, because neither is
        /// checked for null.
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

            List<FmmuTemplateXml> tmoFmmuTemplateXmls = FmmuTemplateXml.GetFmmuTemplateList(".tmo");
            foreach (FmmuTemplateXml tmoFmmuTemplateXml in tmoFmmuTemplateXmls)
            {
                foreach (DeviceParameter currentDeviceParameter in tmoFmmuTemplateXml.DeviceParameterList)
                {
                    // Each equal entry adds the name once more, so duplicate entries in one
                    // template produce duplicate names.
                    if (currentDeviceParameter.Equals(deviceParameter))
                    {
                        nameList.Add(tmoFmmuTemplateXml.NameTemplate);
                    }
                }
            }

            // A new collection replaces the old one on every Init.
            Model.NameList = nameList;
            return true;
        }

        /// <summary>
        /// Always succeeds without changing state; the commands do the work.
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
