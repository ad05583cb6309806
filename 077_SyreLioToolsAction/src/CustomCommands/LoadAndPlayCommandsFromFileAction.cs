using SyreLio.Controller.Action;
using SyreLio.Core.UI.WPF.LoadScriptDialog;
using SyreLio.Main.Model;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model;
using System.IO;
using System.Windows.Forms;

namespace SyreLio.Tools.Action.CustomCommands
{
    public class LoadAndPlayCommandsFromFileAction : IActionBase
    {
        /// <summary>
        /// One dialog instance is kept per action, so it keeps its state between runs.
        /// </summary>
        private OpenFileDialog fileDialog = new OpenFileDialog();

        /// <summary>
        /// Does nothing unless the current ribbon tool is a smart terminal.
        /// </summary>
        public void Execute()
        {
            SmartTerminalToolModel tool = MainModel.Instance.CurrentActivity.CurrentToolset.RibbonToolModel.CurrentTool as SmartTerminalToolModel;
            if (tool != null)
            {
                string directory = tool.SettingsModel.LoadSavePath;
                fileDialog.InitialDirectory = directory;
                // The action is always LoadCmdPath, so the Cancel branch below is never taken and
                // every confirmed file is played.
                LoadScriptDialogAction action = LoadScriptDialogAction.LoadCmdPath;
                fileDialog.Filter = Resource.FileFilter;
                DialogResult dialogResult = fileDialog.ShowDialog();
                if (dialogResult == DialogResult.OK)
                {
                    // The chosen file's folder is stored as the next starting directory before the
                    // script is played.
                    tool.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
                    string path = fileDialog.FileName;
                    if (action == LoadScriptDialogAction.Cancel)
                    {
                        return;
                    }
                    else if (action == LoadScriptDialogAction.LoadCmdPath)
                    {
                        tool.LoadAndPlayTerminalFile(path);
                    }
                }
            }
        }
    }
}
