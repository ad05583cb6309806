/*
 * Fills a dialog's list of FMMU input template names (".tmi") that apply to the slave currently
 * selected in the configuration tool. A template matches when one of its DeviceParameter entries
 * equals the slave's vendor name, product code and revision number. The load, save and delete
 * actions are commands taken from CommandRepository, and the view binds to Model.
 * EtherCATConfigToolModel must be set through Model before Init runs.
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
    public class ManageFmmuInputViewModel : OpenDialogViewModel, IHelpService
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(ManageFmmuInputViewModel));

        /// <summary>
        /// Created in the constructor. Replacing it also replaces the EtherCATConfigToolModel that
        /// this view model forwards to.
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
        /// Forwards to Model. Reads return null and writes are ignored while Model is null.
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

        public ICommand LoadManageFmmuInputCommand { get; set; }
        public ICommand SaveManageTemplateFmmuInputCommand { get; set; }
        public ICommand DeleteFmmuInputCommand { get; set; }
        public ICommand DeleteAllFmmuInputCommand { get; set; }
        public ManageFmmuInputViewModel()
        {
            Model = new ManageUserInitModel();
            LoadManageFmmuInputCommand = CommandRepository.Instance.GetCommand(typeof(LoadManageFmmuInputCommand));
            SaveManageTemplateFmmuInputCommand = CommandRepository.Instance.GetCommand(typeof(SaveManageTemplateFmmuInputCommand));
            DeleteFmmuInputCommand = CommandRepository.Instance.GetCommand(typeof(DeleteFmmuInputCommand));
            DeleteAllFmmuInputCommand = CommandRepository.Instance.GetCommand(typeof(DeleteAllFmmuInputCommand));
        }

        /// <summary>
        /// Requires EtherCATConfigToolModel and its SelectedSlaveConfig to be non-null, since both
        /// are dereferenced without checks.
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

            List<FmmuTemplateXml> tmiFmmuTemplateXmls = FmmuTemplateXml.GetFmmuTemplateList(".tmi");
            foreach (FmmuTemplateXml tmiFmmuTemplateXml in tmiFmmuTemplateXmls)
            {
                foreach (DeviceParameter currentDeviceParameter in tmiFmmuTemplateXml.DeviceParameterList)
                {
                    // A name is added once per matching entry, so a template that lists the same
                    // device twice appears twice.
                    if (currentDeviceParameter.Equals(deviceParameter))
                    {
                        nameList.Add(tmiFmmuTemplateXml.NameTemplate);
                    }
                }
            }

            // Replaces the list instead of editing it, so the view receives a fresh collection on
            // each Init.
            Model.NameList = nameList;
            return true;
        }

        /// <summary>
        /// Has nothing to copy back; the template actions are carried out by the commands.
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
                return "EtherCATConfigToolModel_ECCT";
            }
        }

        #endregion IHelpService Members
    }
}
