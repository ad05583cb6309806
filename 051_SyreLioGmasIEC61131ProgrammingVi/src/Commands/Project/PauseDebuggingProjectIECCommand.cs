/*
 * Pauses the active project's running application and reports the result as a runtime message.
 * Execute wraps the pause between FireAccessDenied and FireAccessAllowed and pumps the message
 * queue after each, so the UI reacts before and after the call. On success it also fires project
 * stepping. CanExecute allows the command in debug mode only when the application is neither at a
 * breakpoint nor suspended. Outside debug mode it allows the command only while the application is
 * running and not suspended.
 */
using System.Windows.Forms;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    /// <summary>
    /// Execute pause debugging
    /// </summary>
    public class PauseDebuggingProjectIECCommand : BaseCommandEx
    {
        /// <summary>
        /// Executes the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        public override void Execute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null) return;

            var projectModel = programmingModel.ActiveProject;
            if (projectModel == null) return;

            programmingModel.FireAccessDenied();
            // DoEvents processes pending messages so the access change is handled before the pause
            // call runs.
            Application.DoEvents();

            IsOk = projectModel.PauseApplicationThreadSafe(programmingModel);

            // Access is allowed again whatever the pause returned.
            programmingModel.FireAccessAllowed();
            Application.DoEvents();

            if (IsOk)
            {
                // Stepping is fired only after a successful pause.
                programmingModel.FireProjectStepping();
                PrintRuntimeMessage(programmingModel, Resources.PauseDebuggingProjectIECCommand_Execute_Application_paused);
            }
            else
            {
                PrintRuntimeMessage(programmingModel, Resources.PauseDebuggingProjectIECCommand_Execute_Application_can_not_be_paused);
            }
        }

        /// <summary>
        /// Determines whether this instance can execute the specified parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>
        ///   <c>true</c> if this instance can execute the specified parameter; otherwise, <c>false</c>.
        /// </returns>
        public override bool CanExecute(object parameter)
        {
            var programmingModel = GetProgrammingModel(parameter);
            if (programmingModel == null)
                return false;

            var projectModel = programmingModel.ActiveProject;
            if (projectModel == null)
                return false;

            if (projectModel.IsProjectApplicationRunDebug)
            {
                // In debug mode, being at a breakpoint disables the command, and
                // IsProjectApplicationRun is not checked in this branch.
                if (!projectModel.IsProjectApplicationInBreakpoint && !projectModel.IsProjectApplicationSuspended)
                    return true;
            }
            else 
            {
                if (projectModel.IsProjectApplicationRun && !projectModel.IsProjectApplicationSuspended)
                    return true;
            }

            return false;
        }
    }
}
