/*
 * Writes the GMAS parameters of the currently selected model to an XML file with the mprm
 * extension. Execute takes the parameter container either from a file-backed model flagged as a
 * GMAS target or from a live GmasParametersModel. It builds an XmlDocument from that container
 * through DriveParametersFileAction.CreatGmasNodes and picks a starting folder from the remembered
 * load/save path. It then hands the document to DriveParametersFileAction.SaveFile. When a path
 * comes back, the path is remembered and, for file-backed models, the model's file name and the
 * header info text are updated.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Model.ParametersExplorer;
using SyreLio.Tools.Action.Drive;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.GmasParameterExplorer;
using System.IO;
using System.Xml;
using SyreLio.Tools.Model;


namespace SyreLio.Tools.Action.GmasParameterExplorer
{
    /// <summary>
    /// This action save Gmas parameters file.
    /// </summary>
    [Action(Id = (int)SaveActionEnum.SaveGmasParameterFileAction,
        Name = "Save GMAS",
        Description = "Save GMAS parameters file",
        Type = typeof(ParametersExplorerModel),
        ImagePath = Constants.ACTIONS_IMAGES_FILE + "Save.png",
        Order = 1)]
    public class SaveGmasParametersToFileAction : IActionBase
    {
        const string ROOT = "root";
        const string FILE_DESCRIPTION = "FILE_DESCRIPTION";
        const string MMC_PARAMETERS_FILE = "MMC_PARAMETERS_FILE";
        const string VERSION = "version";
        const string RESOURCES = "RESOURCES";
        const string TYPE = "TYPE";
        const string Global = "Global";
        const string NAME = "NAME";
        const string MMCTYPE = "MMC";
        const string TYPE4 = "4";
        const string VECTORTYPE = "Vector";
        const string SIZE = "SIZE";
        const string VALINDEX = "VAL{0}";
        const string VAL = "VAL";
        const string MMC_PARAMETERS = "MMC_PARAMETERS";
        const string REG_PARAMETERS = "REG_PARAMETERS";
        const string ARR_PARAMETERS = "ARR_PARAMETERS";

        /// <summary>
        /// Holds the model from the most recent Execute call, including null, because it is
        /// assigned before the null check.
        /// </summary>
        private ParametersExplorerModel ToolModel;

        public void Execute(ParametersExplorerModel parameters, bool isSaveAs = false)
        {
            // Records that the container came from a file-backed model; it is passed to SaveFile
            // and decides whether the file name and info text are updated after saving.
            bool isFromFile = false;
            ToolModel = parameters;
            if (ToolModel == null)
            {
                return;
            }
            GMASParametersContainerWrraper gmasParametersContainerW = null;
            // A file model is used only when it is flagged as a GMAS target; otherwise the
            // selected model must be a GmasParametersModel, or nothing is saved.
            FileParametersModel fileModel = ToolModel.SelectedModel as FileParametersModel;
            if (fileModel != null && fileModel.IsGmasTarget)
            {
                isFromFile = true;
                gmasParametersContainerW = fileModel.GMASParametersContainerW;
            }
            else
            {
                GmasParametersModel parametersModel = ToolModel.SelectedModel as GmasParametersModel;
                if (parametersModel == null)
                {
                    return;
                }
                gmasParametersContainerW = parametersModel.GMASParametersContainerW;
            }
            // Either source can still lack a container, and then no document is built or written.
            if(gmasParametersContainerW == null)
            {
                return;
            }
            XmlDocument document = new XmlDocument();
            // The document is passed as both owner and parent, so the GMAS nodes sit at the top
            // level of the document itself.
            DriveParametersFileAction.CreatGmasNodes(gmasParametersContainerW, document, document);
            string path = string.Empty;
            // LoadSavePath may hold a folder or a full file path from an earlier save. A folder is
            // used as it is, and a file yields its directory, e.g. dir\a.mprm gives dir. Any other
            // value leaves path empty.
            if (Directory.Exists(ToolModel.SettingsModel.LoadSavePath))
            {
                path = ToolModel.SettingsModel.LoadSavePath;
            }
            else if (File.Exists(ToolModel.SettingsModel.LoadSavePath))
            {
                // Any exception from GetDirectoryName is swallowed, leaving path empty.
                try
                {
                    path = Path.GetDirectoryName(ToolModel.SettingsModel.LoadSavePath);
                }
                catch
                {}
            }

            string strPath = DriveParametersFileAction.SaveFile(document, isSaveAs, isFromFile, ToolModel, "mprm", path);
            // A null result means nothing was saved, so no model or settings state changes.
            if (strPath != null)
            {
                // The full saved file path is stored, which the folder-or-file check above handles
                // on the next save.
                ToolModel.SettingsModel.LoadSavePath = strPath;
                if (isFromFile)
                {
                    (ToolModel.SelectedModel as FileParametersModel).FileName = strPath;
                    // The info text is the resource label, a colon and the text after the last
                    // backslash; with no backslash LastIndexOf gives -1, so the whole path is
                    // shown.
                    ToolModel.ExtraInfo = SyreLio.Tools.Action.Properties.Resource.ParametersExplorerMode_File + ":" + strPath.Substring(strPath.LastIndexOf('\\') + 1);
                    ToolModel.ExtraInfoTooltip = strPath;
                }
            }
        }

        public void Execute()
        {
        }
    }
}
