/*
 * Renames a variable taken either from the command parameter or from the symbol under the cursor
 * in a program editor. Execute resolves the variable and asks for a new name in a modal dialog;
 * the dialog's OK button is enabled only while ValidateVariableName accepts the text. It then
 * checks the name again and renames the variable. After a three-second pause in database events,
 * it raises a rename event for the variable. The validation reaches the variable through the wrVar
 * weak reference that GetNewVariableName sets.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Variable
{
    public class RenameVariablePropertiesIECCommand : BaseCommandEx
    {
        /// <summary>
        /// GetNewVariableName sets this for each dialog and ValidateVariableName reads it; because
        /// it is weak, it does not keep the variable alive.
        /// </summary>
        WeakReference wrVar;

        public override void Execute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);
            if (pm == null)
                return;

            var variable = GetVariableModelEx(parameter);
            // Fallback chain: the program model from the parameter, else the program of a program
            // container, then the current symbol in that program's editor.
            if (variable == null)
            {
                var program = GetProgramModel(parameter);

                if (program == null)
                {
                    var pc = GetProgramContainer(parameter);
                    if (pc != null)
                        program = pc.Program;
                }

                variable = GetVariableFromProgramEditor(program);
            }

            if (variable == null)
                return;

            // An empty result means the dialog was not confirmed with OK.
            var newName = GetNewVariableName(variable);
            if (String.IsNullOrEmpty(newName))
                return;

            // The name is checked again here, before any state changes; a rejected name leaves
            // database events unpaused.
            if (!variable.CanRenameVariable(newName))
                return;

            pm.PauseDBEvents = true;
            variable.RenameVariable(newName);

            // As in the edit command, database events stay suppressed for 3000 ms on a pool
            // thread, after which a single UPD_PROG_DB_NAME_VAR event is fired for the variable.
            Task.Factory.StartNew(() => { Thread.Sleep(3000); pm.PauseDBEvents = false; pm.FireProgramsEventCrossThread((uint)ItemDBA.UPD_PROG_DB_NAME_VAR, variable.VariableID); });
        }

        #region ICommand implementation
        public override bool CanExecute(object parameter)
        {
            var pm = GetProgrammingModel(parameter);
            if (pm == null)
                return false;

            var variable = GetVariableModelEx(parameter);

            // The variable is resolved the same way as in Execute, so the command is also enabled
            // for a symbol under the editor cursor.
            if (variable == null)
            {
                var program = GetProgramModel(parameter);

                if (program == null)
                {
                    var pc = GetProgramContainer(parameter);
                    if (pc != null)
                        program = pc.Program;
                }

                variable = GetVariableFromProgramEditor(program);
            }

            if (variable == null || variable.Project == null || variable.Project.ReadOnly)
                return false;

            return variable.Project.IsProjectNotConnected;
        }
        #endregion

        /// <summary>
        /// Builds a new VariableModel for the symbol at the editor cursor and checks scopes in
        /// order: the program itself (FindVariable returns non-zero), then global, then retain. A
        /// name that is both program-local and global therefore yields the program-scoped model.
        /// Returns null when the program, its project, its editor context or its editor is missing,
        /// when the symbol name is empty, or when no scope matches.
        /// </summary>
        public static VariableModel GetVariableFromProgramEditor(ProgramModel program)
        {
            if (program == null || program.Project == null || program.EditorContext == null || program.EditorContext.Editor == null)
                return null;

            var symbolName = program.EditorContext.Editor.GetSymbolName();
            
            if (String.IsNullOrEmpty(symbolName))
                return null;

            if (program.Project.FindVariable(symbolName, program.Name) != 0)
                return new VariableModel(symbolName, program.Name, program.Project);
            else if (program.Project.IsGlobalVariable(symbolName))
                return new VariableModel(symbolName, "(Global)", program.Project);
            else if (program.Project.IsRetainVariable(symbolName))
                return new VariableModel(symbolName, "(Retain)", program.Project);

            return null;
        }

        /// <summary>
        /// Shows the modal rename dialog prefilled with the current name; it returns the edited
        /// text on OK and String.Empty on any other result.
        /// </summary>
        public string GetNewVariableName(VariableModel var)
        {
            wrVar = new WeakReference(var);

            string curName = var.Name;

            InputTextPanel textPanel = new InputTextPanel(curName);

            ControlHostWindow controlHost = new ControlHostWindow(textPanel, MessageResult.Cancel);
            controlHost.Title = Resources.RenameVariablePropertiesIECCommand_GetNewVariableName_Rename_Variable;
            controlHost.Result = MessageResult.OK;
            controlHost.ResizeMode = System.Windows.ResizeMode.NoResize;
            controlHost.DefineButtons(Resources.ShowModal_Cancel, Resources.ShowModal_OK, String.Empty);

            // The lambda captures controlHost so validation can toggle that dialog's OK button and
            // Enter key.
            textPanel.ValidateText += (value, errorProvider) => ValidateVariableName(value, errorProvider, controlHost);

            textPanel.Text = curName;

            curName = controlHost.ShowMessageDialog() == MessageResult.OK ? textPanel.Text : String.Empty;

            return curName;
        }

        /// <summary>
        /// Enables button 2, which DefineButtons labels OK, and the Enter shortcut; CloseEnter
        /// disables both.
        /// </summary>
        static void OpenEnter(ControlHostWindow controlHost)
        {
            controlHost.IsButton2Enabled = true;
            controlHost.IsEnterCommandEnabled = true;
        }

        static void CloseEnter(ControlHostWindow controlHost)
        {
            controlHost.IsButton2Enabled = false;
            controlHost.IsEnterCommandEnabled = false;
        }

        /// <summary>
        /// If the weak reference is missing or its variable has been collected, OK and Enter are
        /// disabled without an error message. Otherwise an empty error enables them, while a
        /// non-empty error disables them and shows the text through the error provider.
        /// </summary>
        void ValidateVariableName(string value, IDataErrorProvider errorProvider, ControlHostWindow controlHost)
        {
            if (wrVar == null || !wrVar.IsAlive)
            {
                CloseEnter(controlHost);
                return;
            }

            string error = VerifyName(value, wrVar.Target as VariableModel);

            if (String.IsNullOrEmpty(error))
            {
                OpenEnter(controlHost);
            }
            else
            {
                CloseEnter(controlHost);
                errorProvider.Error = error;
            }
        }

        /// <summary>
        /// The checks run in order and the first failure wins: null variable, blank name, bad first
        /// character, forbidden character, name already in the project, then the model's own rename
        /// rule. For example, "2abc" fails the first-character test, "a.b" fails the
        /// forbidden-character test, and "_x" passes both. The blank check comes first, so value[0]
        /// is never read on an empty string.
        /// </summary>
        static string VerifyName(string value, VariableModel var)
        {
            if (var == null)
                return "Invalid variable!";
            if (String.IsNullOrWhiteSpace(value))
                return "Variable name is empty!";
            if(!Char.IsLetter(value[0]) && value[0] != '_')
                return String.Format("Variable name {0} must to start from letter!", value);
            if (value.IndexOfAny(new char[] { ' ', '\t', '-', '+', '*', '/', '\\', '\'', '"', '&', '~', '^', '<', '>', '[', ']', '(', ')', '!', '?', '.', ',', ':', ';' }) != -1)
                return String.Format("Variable name {0} have invalid symbol!", value);

            if (VariableModel.FindVariable(value, var.Project) != null)
                return String.Format("Variable with name {0} already exist!", value);

            if (!var.CanRenameVariable(value))
                return String.Format("Invalid variable name '{0}'!", value);

            // An empty string signals a valid name to ValidateVariableName.
            return String.Empty;
        }
    }
}
