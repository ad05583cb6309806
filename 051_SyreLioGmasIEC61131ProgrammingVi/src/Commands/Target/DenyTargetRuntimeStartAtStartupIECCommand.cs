/*
 * Stops a Maestro target's runtime from starting at target startup and, on success, records 0 in
 * the target's StartRuntimeAtTargetStartup parameter; success and failure are each printed to the
 * programming model's output.
 */
using SyreLio.Core.Base;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.Target.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Properties;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Target
{
    public class DenyTargetRuntimeStartAtStartupIECCommand : BaseCommandEx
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

            // MaestroHelper is called with false, and the local parameter is written only when it
            // returns true, keeping it in step with the target.
            IsOk = MaestroHelper.StartRuntimeAtTargetStartup(target, false);
            if (IsOk)
            {
                target.Parameters.StartRuntimeAtTargetStartup = 0;
                PrintMessage(programming, string.Format(Resources.DenyTargetRuntimeStartAtStartupIECCommand_Execute_Deny_start_Runtime_at_Maestro_Startup, "#Maestro", target.Name));
            }
            else
            {
                PrintMessage(programming, string.Format(Resources.DenyTargetRuntimeStartAtStartupIECCommand_Execute_Cannot_deny_start_Runtime_at_Maestro_Startup, "#Maestro", target.Name));
            }
        }

        /// <summary>
        /// Returns false for a disconnected target, a missing programming model, or an active
        /// project connected to this very target, matched by ordinal comparison of TargetAddress
        /// with the connection string. Otherwise it returns true only while startup start is
        /// allowed. When the earlier checks pass, exactly one of this command and the allow command
        /// is enabled.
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

            return target.IsStartRuntimeAtTargetStartupAllowed();
        }
    }
}
