using System.Windows.Forms;
using SyreLio.Controller.Command;
using SyreLio.GmasIEC61131Programming.Model;
using ICommand = System.Windows.Input.ICommand;

namespace SyreLio.GmasIEC61131Programming.View.TabContainer
{
    /// <summary>
    /// The project keys every editor shares with the projects tree: build, compile, attach, detach,
    /// run, stop, pause and stepping. Each runs its command on the programming model.
    /// </summary>
    public static class CmdKeyProcessor
    {
        /// <summary>
        /// Runs the command of the key, if it is one of the project keys. Returns true when the
        /// key was one of them (whether or not its command could run then).
        /// </summary>
        public static bool DefaultKeyProcess(ProgrammingModel programmingModel, PreviewKeyDownEventArgs e)
        {
            if (programmingModel == null || e == null)
            {
                return false;
            }

            var commandId = GetCommandId(e.KeyCode, e.Modifiers);
            if (commandId == null)
            {
                return false;
            }

            ICommand command = CommandRepository.Instance.GetCommand(commandId);
            object[] parameters = { programmingModel };
            if (command != null && command.CanExecute(parameters))
            {
                command.Execute(parameters);
            }
            return true;
        }

        private static string GetCommandId(Keys key, Keys modifiers)
        {
            switch (key)
            {
                case Keys.Pause:
                    return modifiers == (Keys.Control | Keys.Alt) ? "PauseDebuggingProjectIECCommand" : null;
                case Keys.B:
                    return modifiers == (Keys.Control | Keys.Shift) ? "BuildProjectTaskCommand" : null;
                case Keys.C:
                    return modifiers == (Keys.Control | Keys.Shift) ? "CompileProjectIECCommand" : null;
                case Keys.A:
                    return modifiers == (Keys.Control | Keys.Shift) ? "AttachToProjectTaskCommand" : null;
                case Keys.D:
                    return modifiers == (Keys.Control | Keys.Shift) ? "DetachFromProjectIECCommand" : null;
                case Keys.F5:
                    return modifiers == Keys.Shift
                               ? "StopProjectTaskCommand"
                               : modifiers == Keys.Control ? "StartProjectTaskCommand" : "StartDebuggingProjectTaskCommand";
                case Keys.F10:
                    return modifiers == Keys.Control ? "SingleCycleProjectTaskCommand" : "StepOverProjectTaskCommand";
                case Keys.F11:
                    return modifiers == Keys.Shift ? "StepOutProjectTaskCommand" : "StepIntoProjectTaskCommand";
            }
            return null;
        }
    }
}
