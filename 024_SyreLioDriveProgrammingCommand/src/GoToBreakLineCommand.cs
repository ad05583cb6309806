/*
 * Moves the active editor's caret to the debugger's break line, at column 0. This happens only
 * while the debugger is running and an editor is active.
 */
namespace SyreLio.DriveProgramming.Command
{
    using SyreLio.Core.UI.WPF;
    using SyreLio.DriveProgramming.Model;

    public class GoToBreakLineCommand : CommandImpl
    {
        public override void Execute(object parameter)
        {
            if (!this.CanExecute(parameter))
            {
                return;
            }

            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;
            // The caret is set in whichever editor is active; this code does not check that it
            // shows the file being debugged.
            driveModel.ActiveEditorModel.SetCaret(driveModel.DebugModel.Debugger.BreakLine, 0);
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel driveModel = parameter as DriveUPtoolModel;
            if (driveModel == null)
            {
                return false;
            }

            // Needs a debug model with a running debugger and an active editor; otherwise Execute
            // would have nowhere to take the caret.
            if (driveModel.DebugModel == null || driveModel.DebugModel.Debugger == null || !driveModel.DebugModel.Debugger.IsRunning || driveModel.ActiveEditorModel == null)
            {
                return false;
            }

            return true;
        }
    }
}
