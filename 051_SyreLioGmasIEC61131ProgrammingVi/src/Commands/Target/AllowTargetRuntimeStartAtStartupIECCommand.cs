/*
 * Allows a Maestro target's runtime to start at target startup, then mirrors the new setting in
 * the target's parameters and prints the outcome to the programming model's output.
 */
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.Target.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class AllowTargetRuntimeStartAtStartupIECCommand : BaseCommandEx
    {
        public override void Execute(object parameter)
        {
            var programming = GetProgrammingModel(parameter);
            if (programming == null)
            {
                return;
            }

            var target = GetTargetModel(parameter);
            if (target == null)
            {
                return;
            }

            // The target is changed first. StartRuntimeAtTargetStartup is set to 1 only when
            // MaestroHelper reports success, so a failure leaves the local value unchanged and
            // prints the failure message instead.
            IsOk = MaestroHelper.StartRuntimeAtTargetStartup(target, true);
            if (IsOk)
            {
                target.Parameters.StartRuntimeAtTargetStartup = 1;
                PrintMessage(programming, string.Format(Resources.AllowTargetRuntimeStartAtStartupIECCommand_Execute_Allow_start_Runtime_at_Maestro_Startup, "#Maestro", target.Name));
            }
            else
            {
                PrintMessage(programming, string.Format(Resources.AllowTargetRuntimeStartAtStartupIECCommand_Execute_Cannot_allow_start_Runtime_at_Maestro_Startup, "#Maestro", target.Name));
            }
        }

        /// <summary>
        /// Disabled while the target is disconnected, when there is no programming model, or while
        /// the active project is connected to this same target. That last check compares
        /// TargetAddress ordinally with the target's connection string. Otherwise the command is
        /// enabled only when startup start is not yet allowed, the opposite of the deny command.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            var target = GetTargetModel(parameter);
            if (target.IsGmasDisconnected())
            {
                return false;
            }

            var programming = GetProgrammingModel(parameter);
            if (programming == null)
            {
                return false;
            }

            if (programming.ActiveProject != null
                && programming.ActiveProject.IsProjectConnected
                && string.CompareOrdinal(programming.ActiveProject.TargetAddress, programming.GetConnectionString(target)) == 0)
            {
                return false;
            }

            return !target.IsStartRuntimeAtTargetStartupAllowed();
        }
    }
}
