/*
 * Holds the upload options for drive parameter files and stores them in the model's settings
 * object. For non-Guide devices the XML option starts from the saved upload tool setting, and
 * SaveSettingsObject writes the option back, so the next instance starts with the last choice.
 */
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;
using SyreLio.Core.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.UploadsAndDownloads.Model;
using Common.Logging;

namespace SyreLio.UploadsAndDownloads.ViewModel
{
    public class SingleActionUploadParametersViewModel : SingleActionViewModel
    {
        private bool generateXML;

        private bool loadParameters;
        public SingleActionUploadParametersViewModel(DeviceType type)
        {
            DeviceType = type;

            // Guide devices always start with XML generation off.
            if (DeviceType != DeviceType.Guide)
            {
                SyreLio.Settings.Model.ToolSettings.UploadArrayFilterToolSettingsModel generalSettings = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel;
                GenerateXML = generalSettings.UploadXmlFoeFile;
            }
            else
                GenerateXML = false;
        }

        public DeviceType DeviceType { get; set; }
        public bool GenerateXML
        {
            get { return generateXML; }
            set
            {
                generateXML = value;
                NotifyPropertyChanged("GenerateXML");
            }
        }

        public bool LoadParameters
        {
            get { return loadParameters; }
            set
            {
                loadParameters = value;
                NotifyPropertyChanged("LoadParameters");
            }
        }

        /// <summary>
        /// Only the two binary parameter upload modes get an UploadBinSettings object, carrying the
        /// XML option and LoadParameters as SaveToFlash. Other modes leave SettingsObject
        /// unchanged.
        /// </summary>
        public override void SaveSettingsObject()
        {
            if ((Model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.UploadDriveParametersBinaryGold) ||
                (Model.UploadDownloadWorkingMode == UploadDownloadWorkingMode.UploadDriveParametersBinarySimpliq))
            {
                UploadBinSettings settings = new UploadBinSettings();
                settings.CreateFoEXml = GenerateXML;
                settings.SaveToFlash = LoadParameters;
                Model.SettingsObject = settings;
            }

            // The XML choice is written back to the tool settings in every mode.
            SyreLio.Settings.Model.ToolSettings.UploadArrayFilterToolSettingsModel generalSettings = EASApplicationContext.Instance.CurrentSettingsModel.UploadArrayFilterToolSettingsModel;
            generalSettings.UploadXmlFoeFile = GenerateXML;
        }
    }
}
