/*
 * Saves the current script to a file name chosen in the save dialog, then updates the default path
 * and stores the paths in the workspace. Nothing happens unless the parameter is a
 * GmasScriptManagerToolModel with a non-empty ScriptFilePath.
 */
using SyreLio.GmasScriptManager.Model;
using SyreLio.Workspace.Model;
using System;
using System.Windows.Input;

namespace SyreLio.GmasScriptManager.Command.FileCommands
{
    public class SaveAsScriptFileCommand : ICommand
    {
        public bool CanExecute(Object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(Object parameter)
        {
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;
            if (gmasScriptManagerToolModel != null && !String.IsNullOrEmpty(gmasScriptManagerToolModel.ScriptFilePath))
            {
                // A null or empty result from the dialog skips the save and both path updates.
                String ScriptFullFileName = Model.CommonFunctions.OpenSaveScriptFileDialog(gmasScriptManagerToolModel);
                if (!String.IsNullOrEmpty(ScriptFullFileName))
                {
                    Model.CommonFunctions.SaveScriptModelToFile(ScriptFullFileName, gmasScriptManagerToolModel.ScriptModel);
                    gmasScriptManagerToolModel.SetDefualtPathAfterSaveOrLoad(true);
                    gmasScriptManagerToolModel.SavePathsAtWorkspace();
                }
            }
        }
    }
}
