/*
 * Sends the symbol under the editor cursor, or else the selected text, to the spy list through the
 * programming model. FindEditor takes an editor from the parameter or from the program's editor
 * context. GetVariable reads the editor's symbol name, splits off a member part after the first
 * dot, and looks up the base name as a local of the program, then as a global, then as a retain
 * variable. Execute formats a found variable's name and raises FireSendToSpylist, falling back to
 * a non-blank selection; CanExecute applies the same two tests.
 */
using System;
using SyreLio.Core.WPF;
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Wrappers.W5;
using SyreLio.GmasIEC61131Programming.ViewModel;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Program
{
    public class SendToSpylistIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null || program.Project == null)
                return;

            Edit editor = FindEditor(parameter);
            if (editor == null)
                return;
            string subSymbol;
            VariableModel variable = GetVariable(editor, program, out subSymbol);
            if (variable != null)
            {
                // A local variable is qualified by its group: variable Motor in group Main becomes
                // "Main/Motor", and a member part Speed then gives "Main/Motor.Speed".
                var variableName = variable.IsLocalVariable
                    ? String.Format("{0}/{1}", variable.GroupName, variable.Name)
                    : variable.Name;
                if (!string.IsNullOrEmpty(subSymbol))
                    variableName = String.Format("{0}.{1}", variableName,subSymbol);
                programming.FireSendToSpylist(variableName);
                return;
            }
            // This is reached only when the symbol under the cursor resolves to no variable.
            if (program.EditorContext != null && program.EditorContext.HasSelection &&
                !String.IsNullOrWhiteSpace(program.EditorContext.Selection))
                programming.FireSendToSpylist(program.EditorContext.Selection);
            
        }

        public override bool CanExecute(object parameter)
        {
            ProgrammingModel programming = GetProgrammingModel(parameter);
            if (programming == null)
                return false;

            ProgramModel program = GetProgramModelEx(parameter);
            if (program == null || program.Project == null)
                return false;

            Edit editor = FindEditor(parameter);
            if (editor == null)
                return false;

            string subSymbol;
            VariableModel variable = GetVariable(editor, program, out subSymbol);
            if (variable != null)
                return true;
            return program.EditorContext != null && program.EditorContext.HasSelection &&
                !String.IsNullOrWhiteSpace(program.EditorContext.Selection);
        }

        public Edit FindEditor(object parameter)
        {
            Edit editor = GetEditor(parameter);
            if (editor != null)
                return editor;
            ProgramModel program = GetProgramModelEx(parameter);
            if (program != null)
            {
                return program.EditorContext == null ? null : program.EditorContext.Editor;
            }
            return null;
        }

        public VariableModel GetVariable(Edit editor, ProgramModel program, out string subSymbol)
        {
            string symbolName = editor.GetSymbolName();
            if (string.IsNullOrEmpty(symbolName))
            {
                subSymbol = string.Empty;
                return null;
            }
            // Only a dot with text on both sides splits the name. "Motor.Speed" gives dotPos 5,
            // base "Motor" and member "Speed", and "a.b.c" gives base "a" and member "b.c". By
            // contrast, ".x" (dotPos 0), "abc." (dotPos 3 of length 4) and names without a dot
            // (-1) are looked up whole.
            int dotPos = symbolName.IndexOf('.');
            if (dotPos < 1 || dotPos >= symbolName.Length - 1)
                subSymbol = string.Empty;
            else
            {
                subSymbol = symbolName.Substring(dotPos+1);
                symbolName = symbolName.Substring(0, dotPos);
            }
            // A nonzero id means the program declares the name, and the new model's group is the
            // program name. program.Project must not be null; both callers check this first.
            uint id = program.Project.FindVariable(symbolName, program.Name);
            if (id != 0)
            {
                return new VariableModel(symbolName, program.Name,program.Project);
            }
            // Globals and retain variables get the group names "(Global)" and "(Retain)", and are
            // checked in that order.
            if (program.Project.IsGlobalVariable(symbolName))
            {
                return new VariableModel(symbolName, "(Global)",program.Project);
            }
            if (program.Project.IsRetainVariable(symbolName))
            {
                return new VariableModel(symbolName, "(Retain)", program.Project);
            }
            return null;
        }
    }
}
