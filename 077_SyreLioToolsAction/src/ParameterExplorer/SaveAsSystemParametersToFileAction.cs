/*
 * Writes every device shown in the system view into one XML file whose root is Parameters-file,
 * with one Device element per row. GMAS rows get name, personality path and type attributes, plus
 * nodes built by DriveParametersFileAction.CreatGmasNodes. Other rows get name, firmware version,
 * a drive type and optional parent and network attributes, with their parameters as element text.
 * The document goes to DriveParametersFileAction.SaveFile as xml, starting from the workspace save
 * path, and a returned path is remembered and shown in the tool header. The save-as subclass only
 * switches IsSaveAs to true.
 */
using System.Xml;
using SyreLio.Controller.Action;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.Drive;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Tools.Model.ParametersExplorer;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Tools.Model;
using SyreLio.Settings.Model.ToolSettings;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    /// <summary>
    /// This action save system parameters into file 
    /// </summary>
    [Action(Id = (int)ParametersExplorerActions.SaveAsSystemParametersToFileAction,
        Name = "Save as system parameters file...",
        Description = "Save as system parameters file...",
        Type = typeof(ParametersExplorerModel),
        IsHidden = true)]
    public class SaveAsSystemParametersToFileAction : SaveSystemParametersToFileAction
    {
        /// <summary>
        /// Overrides the hook read by Execute, so SaveFile receives isSaveAs set to true.
        /// </summary>
        protected override bool IsSaveAs()
        {
            return true;
        }

    }

    /// <summary>
    /// SaveSystemParametersToFileAction
    /// </summary>
    [Action(Id = (int)ParametersExplorerActions.SaveSystemParametersToFile,
        Name = "Save GMAS and drive(s) parameters file",
        Description = "Save GMAS and drive(s) parameters file",
        Type = typeof(ParametersExplorerModel),
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "SaveSystemParams.png",
        IsHidden = true)]
    public class SaveSystemParametersToFileAction : IActionBaseExt<ParametersExplorerModel>
    {
        /// <summary>
        /// Element and attribute names and fixed values used in the system file layout.
        /// </summary>
        private const string PARAMETERS_FILE = "Parameters-file";
        private const string DEVICE = "Device";
        private const string NAME = "Name";
        private const string VERSION = "Version";
        private const string TYPE = "Type";
        private const string DRIVE_VERSION = "% Drive FW Version";
        private const string GMAS = "GMAS";
        private const string TITAN_DRIVE = "TitanDrive";
        private const string GOLD_DRIVE = "DriveGold";
        private const string SIMPLIQ = "SimplIQDrive";
        private const string PARENT = "Parent";
        private const string NETWORKTYPE = "NetworkType";
        private const string ETHERCAT = "EtherCAT";
        private const string NETWORKID = "NetworkID";
        private const string NETWORKID_VALUE = "1";
        /// <summary>
        /// Each row of SelectedModel.Data is read as a SystemParametersExplorerHeader; rows whose
        /// Model is null add nothing, and a GMAS row without a container adds no Device element.
        /// </summary>
        public void Execute(ParametersExplorerModel param)
        {
            if (param == null)
            {
                return;
            }
            GMASParametersContainerWrraper gmasParametersContainerW = null;
            
            XmlDocument finalDocument = new XmlDocument();

            // Root element; Device elements are appended below it in the order of the rows.
            XmlNode xmlnode0 = finalDocument.CreateElement(PARAMETERS_FILE);
            finalDocument.AppendChild(xmlnode0);
            foreach (var itemData in param.SelectedModel.Data)
            {
                var itemHeader = itemData as SystemParametersExplorerHeader;
                var model = itemHeader.Model;

                if (model != null && model.IsGmasTarget)
                {
                    // The container variable is reassigned for each GMAS row, so only the current
                    // row's container is written.
                    gmasParametersContainerW = model.GMASParametersContainerW;

                    if(gmasParametersContainerW != null)
                    {
                        XmlNode xmlnode1 = finalDocument.CreateElement(DEVICE);
                        xmlnode0.AppendChild(xmlnode1);
                        DriveParametersFileAction.CreateAttribute(NAME, itemHeader.Name, xmlnode1, finalDocument);
                        // For GMAS rows the version attribute holds the model's personality path
                        // instead of a firmware version.
                        DriveParametersFileAction.CreateAttribute(VERSION, itemHeader.Model.PersonalityPath, xmlnode1, finalDocument);                       
                        DriveParametersFileAction.CreateAttribute(TYPE, GMAS, xmlnode1, finalDocument);
                      
                        // Unlike the single GMAS save, the GMAS nodes are placed under this Device
                        // element and not at document level.
                        DriveParametersFileAction.CreatGmasNodes(gmasParametersContainerW, finalDocument, xmlnode1);
                    }                   
                }
                else if (model != null)
                {
                    // A non-GMAS model is a FileParametersModel whose values contain the
                    // "% Drive FW Version" key.
                    var fileModel = model;

                    XmlNode xmlnode1 = finalDocument.CreateElement(DEVICE);
                    xmlnode0.AppendChild(xmlnode1);
                    DriveParametersFileAction.CreateAttribute(NAME, itemHeader.Name, xmlnode1, finalDocument);
                    // The version attribute is read from the firmware-version entry of the
                    // parameter values.
                    DriveParametersFileAction.CreateAttribute(VERSION, fileModel.DriveParametersValue[DRIVE_VERSION], xmlnode1, finalDocument); 
                    
                    string type;
                   // Drive maps to DriveGold, TitanDrive to TitanDrive, and every other device
                   // type to SimplIQDrive.
                   if(fileModel.DeviceType == DeviceType.Drive)
                   {
                       type = GOLD_DRIVE;
                   }
                   else if(fileModel.DeviceType == DeviceType.TitanDrive)
                   {
                       type = TITAN_DRIVE;
                   }
                   else
                   {
                       type = SIMPLIQ;
                   }
                   DriveParametersFileAction.CreateAttribute(TYPE, type, xmlnode1, finalDocument);
                   
                   // Parent and network attributes are written only when a parent name exists;
                   // NetworkType and NetworkID are then copied as stored on the model.
                   if (fileModel.ParentName != null)
                   {
                       DriveParametersFileAction.CreateAttribute(PARENT, fileModel.ParentName, xmlnode1, finalDocument);
                       DriveParametersFileAction.CreateAttribute(NETWORKTYPE, fileModel.NetworkType, xmlnode1, finalDocument);
                       DriveParametersFileAction.CreateAttribute(NETWORKID, fileModel.NetworkID, xmlnode1, finalDocument);
                   }
                   
                   // The parameter values become the element's text, in the form produced by
                   // CommonFunctions.GetParametersText.
                   xmlnode1.InnerText =  CommonFunctions.GetParametersText(fileModel.DriveParametersValue);

                }
            }


            // isFromFile is passed as true, and the starting location is the workspace save path
            // from the tool settings.
            string strPath = DriveParametersFileAction.SaveFile(finalDocument, this.IsSaveAs(), true, param, "xml",  (param.SettingsModel as ParametersExplorerToolSettingModel).LoadWorkspaceSavePath);
            if (strPath != null)
            {
                (param.SettingsModel as ParametersExplorerToolSettingModel).LoadWorkspaceSavePath = strPath;
                (param.SelectedModel as FileBaseParametersModel).FileName = strPath;
                // The selected model is treated as a FileBaseParametersModel and takes the new
                // file name; the info text shows the part after the last backslash.
                param.ExtraInfo = SyreLio.Tools.Action.Properties.Resource.ParametersExplorerMode_File + ":" + strPath.Substring(strPath.LastIndexOf('\\') + 1);
                param.ExtraInfoTooltip = strPath;
            }



        }

        /// <summary>
        /// Returns false for a plain save; the save-as subclass returns true.
        /// </summary>
        protected virtual bool IsSaveAs()
        {
            return false;
        }

        public void Execute()
        {
        }
    }
}
