/*
 * Adds a batch of numbered script variables chosen in a modal dialog, then refreshes the variable
 * properties of every command in the script. The dialog is owned by the main window through its
 * Win32 handle, and variables are added only when the dialog returns true.
 */
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.UI;
using SyreLio.GmasScriptManager.Model.Commands;
#pragma warning disable 618
using Microsoft.Practices.Prism.Commands;
#pragma warning restore 618
using System;
using System.Windows.Interop;
using System.Windows.Input;

namespace SyreLio.GmasScriptManager.Command
{
    public class AddScriptVariablesCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            var toolModel = parameter as GmasScriptManager.Model.GmasScriptManagerToolModel;
            if (toolModel != null)
            {
                AddScriptVariables addScriptVariablesView = new AddScriptVariables();
                // The main window is reached through MainWindowHolder, and its handle becomes the
                // dialog's Win32 owner so the dialog stays tied to the main window.
                var handle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
                new WindowInteropHelper(addScriptVariablesView).Owner = handle;
                var result = addScriptVariablesView.ShowDialog();
                if (result == true)
                {
                    var countScriptVar = toolModel.ScriptModel.ScriptContext.Count;
                    // Numbering continues from the existing variable count. With 3 variables and a
                    // Quantity of 2, the loop runs for i = 4 and 5, giving NamePattern_4 and
                    // NamePattern_5. A Quantity of zero adds nothing.
                    for (int i = countScriptVar + 1; i <= addScriptVariablesView.Model.Quantity + countScriptVar; i++)
                    {
                        toolModel.ScriptModel.ScriptContext.Add(new ScriptVariable()
                        {
                            VariableType = addScriptVariablesView.Model.VariableType,
                            VariableName = addScriptVariablesView.Model.NamePattern + "_" + i
                        });
                    }

                    // This runs after the additions, so each command's property list is updated
                    // against the enlarged script context.
                    foreach (var command in toolModel.ScriptModel.CommandList)
                    {
                        Model.Commands.ScriptCommandFactory.SetVariableProperty(toolModel.ScriptModel, command.PropertyList);
                    }
                }
            }
        }
    }
}
