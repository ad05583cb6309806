/*
 * Saves the tool model's current script to the file built from ScriptFilePath, ScriptFileName and
 * the script suffix. If that file does not exist yet, the save dialog supplies the name instead.
 * Only a save that went through the dialog updates the default path and the workspace paths. A
 * save over the existing file leaves them as they are.
 */
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Properties;
using System;
using System.IO;
using System.Windows.Input;

namespace SyreLio.GmasScriptManager.Command.FileCommands
{
    /// <summary>
    /// Command that saves the current script file
    /// </summary>
    public class SaveScriptFileCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;
            if (gmasScriptManagerToolModel != null && !String.IsNullOrEmpty(gmasScriptManagerToolModel.ScriptFileName))
            {
                #region Get file name and path

                // For example, path C:\Scripts and name Demo give C:\Scripts\Demo followed by the
                // suffix from Resources.
                string ScriptFullFileName = Path.Combine(gmasScriptManagerToolModel.ScriptFilePath, gmasScriptManagerToolModel.ScriptFileName + Resources.ScriptFilesSuffix);
                bool IsSaveAs = false;
                if (!File.Exists(ScriptFullFileName))
                {
                    // The dialog result may be empty; the check below then skips the save, and the
                    // IsSaveAs flag set here has no effect.
                    ScriptFullFileName = Model.CommonFunctions.OpenSaveScriptFileDialog(gmasScriptManagerToolModel);
                    IsSaveAs = true;
                }

                #endregion

                if (!String.IsNullOrEmpty(ScriptFullFileName))
                {
                    Model.CommonFunctions.SaveScriptModelToFile(ScriptFullFileName, gmasScriptManagerToolModel.ScriptModel);
                    if (IsSaveAs)
                    {
                        gmasScriptManagerToolModel.SetDefualtPathAfterSaveOrLoad(true);
                        gmasScriptManagerToolModel.SavePathsAtWorkspace();
                    }
                }
            }
        }
    }
}
