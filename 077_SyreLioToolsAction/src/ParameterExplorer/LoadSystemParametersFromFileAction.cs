/*
 * Runs the load-from-file flow. It opens the dialog in the folder of the last saved workspace
 * path, and on confirmation stores the chosen file back into the settings and makes the dialog's
 * model the selected model. It then reads the XML again and, for each system node, hands the node
 * over through CurrentDocumentForTranslate and runs either the GMAS or the drive fill action. Each
 * fill action is fetched from ActionsRepository at most once and reused for later nodes.
 */
using System.Windows.Interop;
using System.IO;
using System.Windows;
using System.Xml;
using SyreLio.Controller.Action;
using SyreLio.Core.UI;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class LoadSystemParametersFromFileAction : IActionBaseExt<ParametersExplorerModel>
    {
        #region Public Methods

        public void Execute(ParametersExplorerModel param)
        {
            var dlg = new LoadSystemParameterrsDialog();
            // SettingsModel must be a ParametersExplorerToolSettingModel; otherwise the as-cast
            // gives null and this line throws.
            dlg.LoadParametersModel.FileName=(param.SettingsModel as ParametersExplorerToolSettingModel).LoadWorkspaceSavePath;
            if(File.Exists(dlg.LoadParametersModel.FileName))
            {
                // When the saved path names an existing file, only its folder is kept, so the
                // dialog starts in that folder rather than on the file itself.
                dlg.LoadParametersModel.FileName = new FileInfo(dlg.LoadParametersModel.FileName).Directory.FullName;
            }
            // Setting the main window as the native owner keeps the modal dialog tied to and above
            // that window.
            var owner = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            var ownerWindow = new WindowInteropHelper(dlg);
            ownerWindow.Owner = owner;
            if (dlg.ShowDialog() == true)
            {
                var loadFileParametersModel = dlg.LoadParametersModel;
                (param.SettingsModel as ParametersExplorerToolSettingModel).LoadWorkspaceSavePath = loadFileParametersModel.FileName;
                FillGmasSystemValuesFromFileAction fillGmasSystemValuesFromFileAction = null;
                FillSystemDriveValuesFromFileAction fillSystemDriveValuesFromFileAction = null;

                var xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // Reads the file named in the dialog again and walks the same Parameters-file
                // children, so nodes reach the fill actions in document order.
                xmlDoc.Load(loadFileParametersModel.FileName);
                param.SelectedModel = loadFileParametersModel;
                foreach (XmlNode networkNode in xmlDoc.GetElementsByTagName("Parameters-file")[0].ChildNodes)
                {
                    if(networkNode.Attributes["Type"].InnerText == "GMAS")
                    {
                        // The node is handed over through the shared model, so it must be set
                        // before each Execute call.
                        param.CurrentDocumentForTranslate = networkNode;
                        if (fillGmasSystemValuesFromFileAction == null)
                        {
                            fillGmasSystemValuesFromFileAction = ActionsRepository.Instance.GetIAction(typeof(FillGmasSystemValuesFromFileAction)) as FillGmasSystemValuesFromFileAction;

                        }
                        fillGmasSystemValuesFromFileAction.Execute( param);
                    }
                    else
                    {
                        param.CurrentDocumentForTranslate = networkNode;
                        if (fillSystemDriveValuesFromFileAction == null)
                        {
                            fillSystemDriveValuesFromFileAction = ActionsRepository.Instance.GetIAction(typeof(FillSystemDriveValuesFromFileAction)) as FillSystemDriveValuesFromFileAction;
                            
                        }
                        fillSystemDriveValuesFromFileAction.Execute(param);
                    }
                }
            }
        }

        /// <summary>
        /// The parameterless overload does nothing; only the model overload performs the load.
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
