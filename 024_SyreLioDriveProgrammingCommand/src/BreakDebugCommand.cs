/*
 * Pauses a running debug session by moving the debug state machine to BreakDebuger and sending
 * BREAK_COMMAND to the debugger. CanExecute enables it only while the session runs on the active,
 * connected target for the active project, in a status other than error, aborted, none, user
 * request or break.
 */
using System;
using SyreLio.Core.UI.WPF;
using SyreLio.DriveProgramming.Model;
using SyreLio.DriveProgramming.Debugger;

namespace SyreLio.DriveProgramming.Command
{
    public class BreakDebugCommand : CommandImpl
    {

        public override void Execute(object parameter)
        {
            if (!CanExecute(parameter))
            {
                return;
            }
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel != null)
            {
                toolModel.DebugSM.ChangeState(DebugStates.BreakDebuger);
                toolModel.DebugModel.Debugger.SendDebugCommand(DebugCommandID.BREAK_COMMAND, null);

            }
        }

        public override bool CanExecute(object parameter)
        {
            DriveUPtoolModel toolModel = parameter as DriveUPtoolModel;
            if (toolModel != null)
            {
                DebugModel debugModel = toolModel.DebugModel;
                // canBreak is true when any listed condition holds, and each one refuses the
                // break.
                bool canBreak = toolModel == null
                || toolModel.ActiveTarget == null
                || !toolModel.SelectedIsActive()
                || !toolModel.ActiveTarget.Connected
                || toolModel.ActiveProject == null
                || String.IsNullOrEmpty(toolModel.ActiveProject.ActiveProgramPath)
                || debugModel == null
                || debugModel.Debugger == null
                || debugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.IN_ERROR
                || debugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.ABORTED
                || debugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.NONE
                || debugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.USER_REQUEST
                || debugModel.DebuggerStatus == Core.Programs.DebuggerStatuses.BREAK;

                if (canBreak)
                {
                    return false;
                }

                Target.Model.TargetDevices.SingleAxisTargetModel target = debugModel.SingleAxisTarget;
                // The session must be bound to the same target object as the active target; a
                // session on another drive disables the command.
                if (toolModel.ActiveTarget != target)
                {
                    return false;
                }
                if (target != null && target.DataLoadOn)
                {
                    return false;
                }

                if (debugModel != null && !debugModel.IsRunning())
                {
                    return false;
                }
                // Breaking is also refused when the session belongs to a different project than
                // the active one.
                if (!toolModel.IsDebugModelProjectSameAsActiveProject)
                {
                    return false;
                }

                return true;

            }
            return false;

        }
    }
}
