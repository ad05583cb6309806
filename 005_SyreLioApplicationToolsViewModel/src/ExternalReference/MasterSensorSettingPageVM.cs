/*
 * Master sensor page of the external reference tool, built on SensorSettingBaseVM with CA[79] as
 * its socket parameter. Loading and sensor preview reach the base only when MM[3] is 0. The page
 * is skipped entirely on firmware older than the ECAM follower version. When no socket can be
 * used, MM[3] is set to 1. The socket conflict check also covers CA[69] or CA[68], depending on
 * UM.
 */
using System.Collections.Generic;
using System.Linq;
using SyreLio.ApplicationTools.Model;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Core.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.Feedback;
using System.Windows.Forms;
using Common.Logging;
using GalaSoft.MvvmLight.Messaging;

namespace SyreLio.ApplicationTools.ViewModel.ExternalReference
{
    public class MasterSensorSettingPageVM : SensorSettingBaseVM
    {
        const string CA79ParamName = "CA[79]";
        private bool _ECAMNotSupported;

        /// <summary>
        /// The selected socket is the entry whose number equals CA[79]; it is null when there is no
        /// tool model or no socket matches.
        /// </summary>
        public MasterSensorSettingPageVM():base()
        {
            ApplicationToolsPageID = ApplicationToolsPageID.ExternalRefMasterSensorSettings;
            if (ToolModel != null)
            {
                SensorProperties.SelectedSocket = Sockets.Where(soc => (int)soc.SocketNum ==
                    ToolModel.GetBestParamValueAsInteger(CA79ParamName)).FirstOrDefault();
                RefreshSensors();
            }
            else
                SensorProperties.SelectedSocket = null;
            PropertyNames = new List<string>() { SensorProperties_PROP };
        }

        public bool ECAMNotSupported
        {
            get { return _ECAMNotSupported; }
            set
            {
                if (_ECAMNotSupported != value)
                {
                    _ECAMNotSupported = value;
                    RaisePropertyChanged(() => ECAMNotSupported);
                }
            }
        }

        public override void GetDriveData(UpdateSource source)
        {
            ECAMNotSupported = ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected &&
                ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.ECAM_FollowerFirmwareVersion;
            if (ECAMNotSupported)
            {
                return;
            }

            ParamName = CA79ParamName;
            var masterRef = ToolModel.GetBestParamValueAsInteger("MM[3]");
            // Sensor data is loaded only for master reference source 0; otherwise the page keeps
            // its current state.
            if (masterRef == 0)
                base.GetDriveData(source);

        }

        protected override void PreviewSensorChanged(bool noneSensor)
        {
            ParamName = CA79ParamName;
            var masterRef = ToolModel.GetBestParamValueAsInteger("MM[3]");
            if (masterRef == 0)
                base.PreviewSensorChanged(noneSensor);
        }

        protected override void RaiseNoFreeSocketMessage()
        {
            ErrorDispatchingService.Instance.ShowErrorMessage(
                   MessageCategoryEnum.Warning, true, "ExternalReferenceNoFreeSocketMasterSensor");
            // After the warning, MM[3] is set to 1, so the master sensor page is no longer used.
            SafelyUpdateParamByFullName("MM[3]", 1);
        }

        protected override void RaiseSetNewFreeSocketMessage(string param)
        {
                // OK moves the sensor to the first free socket. Cancel sets MM[3] to 1 and marks
                // the socket assignment as failed.
                if (MessagePanel.ShowWarningMessagePanel("",
                    string.Format(SyreLio.ApplicationTools.ViewModel.Properties.Resources.SocketAlreadyUsedWarninng, ParamName, param),
                    System.Windows.Forms.MessageBoxButtons.OKCancel) == System.Windows.Forms.DialogResult.OK)
                {
                    SetFirstFreeSocket();
                }
                else
                {
                    SafelyUpdateParamByFullName("MM[3]", 1);
                    isSetSocketSuccsess = false;
                }
        }

        /// <summary>
        /// With UM 2 or 5, the extra parameter checked for the socket is CA[69] or CA[68]. For any
        /// other UM value, the caller's paramName is passed on unchanged.
        /// </summary>
        protected override bool IsFreeFromOthers(int socket, out string param, string paramName = "")
        {
            var umset = ToolModel.GetBestParamValueAsInteger("UM");
            switch (umset)
            {
                case 2:
                    paramName = "CA[69]";
                    break;
                case 5:
                    paramName = "CA[68]";
                    break;
            }

            return base.IsFreeFromOthers(socket, out param, paramName);
        }
    }
}
