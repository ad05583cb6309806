/*
 * Dispatches a function-key press stored in DriveUPtoolModel.PressedFunctionalKey to the matching
 * debug or build command. Execute logs the key and reads modifiers both from the stored event and
 * from the live WPF keyboard state. It picks a command from CommandRepository by KeyValue and
 * modifiers, and runs it only if that command's CanExecute accepts the workspace model. The stored
 * key is cleared afterwards, which makes CanExecute false until the next key is recorded, so each
 * press is handled once.
 */
#pragma warning disable 1591
namespace SyreLio.DriveProgramming.Command
{
    using System.Windows.Forms;
    using System.Windows.Input;
    using global::Common.Logging;
    using SyreLio.Controller.Command;
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;
    using System.Text;

    public class ProceedKeyDownCommand : CommandImpl
    {
        /// <summary>
        /// The log
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(ProceedKeyDownCommand));

        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }

            var workspaceModel = parameter as DriveUPtoolModel;
            if (workspaceModel == null)
            {
                return;
            }

            string keyToString = KeyEventArgsToString(workspaceModel.PressedFunctionalKey);
            log.Debug(keyToString);

            // Live keyboard state supplements the flags captured in the event, so a Shift or Ctrl
            // held now also counts; only the 0x74 and 0x75 cases consult it.
            var isShift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
            var isCtrl = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);

            ICommand command = null;
            // Key values other than the five listed leave command null, so nothing runs, but the
            // key is still cleared.
            switch (workspaceModel.PressedFunctionalKey.KeyValue)
            {
                // Shift is checked first, so Ctrl+Shift also selects StopDebugCommand. With no
                // modifier, StartDebugCommand is chosen when debugging is not running and
                // GoCommand when it is; nothing is chosen when DebugModel is null. Ctrl alone
                // selects StartProgramCommand.
                case 0x74:

                    // Stop Debug / Start Debug / Go
                    
                    if (workspaceModel.PressedFunctionalKey.Shift || isShift)
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(StopDebugCommand));
                    }
                    else if (!workspaceModel.PressedFunctionalKey.Control && !workspaceModel.PressedFunctionalKey.Shift && !isShift && !isCtrl)
                    {
                        if (workspaceModel.DebugModel != null && !workspaceModel.DebugModel.IsRunning())
                        {
                            command = CommandRepository.Instance.GetCommand(typeof(StartDebugCommand));
                        }
                        else if (workspaceModel.DebugModel != null && workspaceModel.DebugModel.IsRunning())
                        {
                            command = CommandRepository.Instance.GetCommand(typeof(GoCommand));
                        }
                    }
                    else if (workspaceModel.PressedFunctionalKey.Control || isCtrl)
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(StartProgramCommand));
                    }
                    break;
                // Ctrl from either source selects BuildCommand; any other combination selects
                // CompileCommand.
                case 0x75:
                    // Compile
                    if (workspaceModel.PressedFunctionalKey.Control || isCtrl)
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(BuildCommand));
                    }
                    else
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(CompileCommand));
                    }
                    break;
                // Only the event's own Shift and Control flags count here. Without both, the
                // choice toggles the breakpoint on the active editor's current line, and no
                // command is chosen when the editor maps to no project.
                case 0x78:
                    // Remove All Bpts / Toggle Bpt
                    if (workspaceModel.PressedFunctionalKey.Shift && workspaceModel.PressedFunctionalKey.Control)
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(RemoveAllBreakpointsCommand));
                    }
                    else
                    {
                        var project = workspaceModel.GetProjectModel(workspaceModel.ActiveEditorModel);
                        if (project != null)
                        {
                            if (project.IsBreakpointOnLine(workspaceModel.ActiveEditorModel.CurrentLine))
                            {
                                command = CommandRepository.Instance.GetCommand(typeof(RemoveBreakpointCommand));
                            }
                            else
                            {
                                command = CommandRepository.Instance.GetCommand(typeof(AddBreakpointCommand));
                            }
                        }
                    }

                    break;
                // The event's Control flag selects RunToCursorCommand; otherwise StepOverCommand
                // is chosen.
                case 0x79:
                    if (workspaceModel.PressedFunctionalKey.Control)
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(RunToCursorCommand));
                    }
                    else
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(StepOverCommand));
                    }

                    break;
                // The event's Shift flag selects StepOutCommand; otherwise StepInCommand is
                // chosen.
                case 0x7A:
                    if (!workspaceModel.PressedFunctionalKey.Shift)
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(StepInCommand));
                    }
                    else
                    {
                        command = CommandRepository.Instance.GetCommand(typeof(StepOutCommand));
                    }

                    break;
            }

            if (command != null)
            {
                // A command that refuses to run is logged as a warning instead of being executed.
                if (command.CanExecute(workspaceModel))
                {
                    command.Execute(workspaceModel);
                }
                else
                {
                    log.Warn(string.Format("Can not perform {0}", command));
                }
            }

            // The key is cleared on every path that passed CanExecute, including when no command
            // matched.
            workspaceModel.PressedFunctionalKey = null;
        }

        /// <summary>
        /// Builds the debug log line from a fixed prefix, then tags for set flags in the order
        /// Control, Alt, Shift, then " - " and the KeyCode name. For example, Ctrl+Shift gives
        /// "ProceedKeyDownCommand &lt;Control&gt;&lt;Shift&gt; - " followed by the key name.
        /// </summary>
        private static string KeyEventArgsToString(System.Windows.Forms.KeyEventArgs pressedKey)
        {
            var command = new StringBuilder();

            command.Append("ProceedKeyDownCommand ");
            if (pressedKey.Control)
            {
                command.Append("<Control>");
            }

            if (pressedKey.Alt)
            {
                command.Append("<Alt>");
            }

            if (pressedKey.Shift)
            {
                command.Append("<Shift>");
            }

            command.AppendFormat(" - {0}", pressedKey.KeyCode);

            return command.ToString();
        }

        /// <summary>
        /// Determines whether this instance [can execute] the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        /// 	<c>true</c> if this instance [can execute] the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            var workspaceModel = parameter as DriveUPtoolModel;
            // The command needs both a workspace model and a recorded key.
            if (workspaceModel == null || workspaceModel.PressedFunctionalKey == null)
            {
                return false;
            }

            return true;
        }
    }
}
