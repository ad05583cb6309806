using System;
using System.Windows.Input;
using SyreLio.Workspace.Model;
using SyreLio.GmasScriptManager.Model;

namespace SyreLio.GmasScriptManager.Command.FileCommands
{
    /// <summary>
    /// Command that creates a new script file
    /// </summary>
    public class NewScriptFileCommand : ICommand
    {
        public bool CanExecute(Object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(Object parameter)
        {
            // The cast yields null for any other parameter type, and that null is passed straight
            // on to Model.CommonFunctions.NewScriptFile.
            GmasScriptManagerToolModel gmasScriptManagerToolModel = parameter as GmasScriptManagerToolModel;
            Model.CommonFunctions.NewScriptFile(gmasScriptManagerToolModel);
        }
    }
}
