/*
 * Controls starting a project in debug mode and can ask the user for start options first.
 * CanExecute allows a fresh start on an unconnected project. On a connected project, it allows
 * only resuming an application already in debug run that is at a breakpoint or suspended.
 * Executing decides whether to prompt from the PromptBeforeRunning flag in the GUI options file.
 * It writes the chosen options back onto the project before the base class starts the task.
 */
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.Tasks.Properties;
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.Tools.Model;

namespace SyreLio.GmasIEC61131Programming.Tasks.Commands
{
    public class StartDebuggingProjectTaskCommand : OngoingTaskCommand
    {
        public override string TaskName
        {
            get { return "StartDebuggingProjectTask"; }
        }

        public override bool CanExecute(OngoingTaskContext context)
        {
            if (context == null || context.HasInvalidArgs) return false;
            if (!context.Project.IsProjectOpened) return false;
            if (!context.Project.IsProjectCanBeConnected) return false;
            // Debugging is not offered for the Release configuration.
            if (context.Project.ProjectConfiguration == Model.ProjectConfiguration.Release) return false;

            var toolModel = context.EventPublisher as IToolModel;
            if (toolModel == null || toolModel.SelectedTarget == null || MaestroHelper.IsGmasDisconnected(toolModel.SelectedTarget)) return false;

            if (MaestroTargetHelper.IsEnhancedIECRuntimeSupported(toolModel.SelectedTarget)
                && MaestroTargetHelper.GetCurrentlyRunningIECRuntimeType(toolModel.SelectedTarget, false) != IECRuntimeType.Straton)
                return false;

            // When connected, the command can only continue a halted debug run. An application
            // that is running, or that is not in debug run, disables it.
            if (context.Project.IsProjectConnected)
            {
                return (context.Project.IsProjectApplicationRunDebug
                        && (context.Project.IsProjectApplicationInBreakpoint || context.Project.IsProjectApplicationSuspended));
            }

            return true;
        }

        override public bool Executing(OngoingTaskContext context)
        {
            if (context == null || context.Project == null) return false;

            // Show gui-dialog of start debug mode parameters  
            if (context.Project.IsProjectApplicationCanBeContinued) return true;

            // A missing or off flag skips the dialog. The start then uses the project's current
            // LoadRetainVariables and CycleSteppingMode unchanged.
            if (!GetGuiFileParam("[DisplayOptions]", "PromptBeforeRunning=")) return true;

            string lrvStr = Resources.TaskCommand_Load_Retain_Variables;
            string cssStr = Resources.TaskCommand_Start_in_Cycle_Stepping_Mode;

            // The checkboxes start from the project's current options and are keyed by their
            // localized labels, which IsChecked uses below to read them back.
            var groupParams = new CheckedStringCollection
                                  {
                                      new CheckedString(lrvStr, context.Project.LoadRetainVariables),
                                      new CheckedString(cssStr, context.Project.CycleSteppingMode)
                                  };

            bool showNextTime = true;

            // Cancelling the modal dialog returns false, which stops the base Execute before the
            // task is fetched. The project options and the prompt flag then stay as they were.
            if (!InputListPanelEx.ShowModal(groupParams, Resources.TaskCommand_Start_Mode
                   , Resources.TaskCommand_Show_this_box_window_next_time, ref showNextTime, 260, 180))
            {
                return false;
            }

            // Only reached after the user confirms, so the project options change only on
            // confirmation.
            context.Project.LoadRetainVariables = groupParams.IsChecked(lrvStr);
            context.Project.CycleSteppingMode = groupParams.IsChecked(cssStr);

            // Unticking the show-next-time box writes OFF, so later starts skip the dialog until
            // the flag is set back to ON.
            SetGuiFileParam("[DisplayOptions]", "PromptBeforeRunning=", showNextTime);

            return true;
        }
    }
}
