/*
 * Controls the plain, non-debug start of a project. Unlike the debug start, it accepts the Release
 * configuration. CanExecute allows a fresh start on an unconnected project, or resuming a
 * suspended application that is not in debug run. Before the base class starts the task, Executing
 * may show the same start-options dialog, driven by the PromptBeforeRunning flag. It then stores
 * the user's choices on the project.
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
    public class StartProjectTaskCommand : OngoingTaskCommand
    {
        public override string TaskName
        {
            get { return "StartProjectTask"; }
        }

        public override bool CanExecute(OngoingTaskContext context)
        {
            if (context == null || context.HasInvalidArgs) return false;
            if (!context.Project.IsProjectOpened) return false;
            if (!context.Project.IsProjectCanBeConnected) return false;

            var toolModel = context.EventPublisher as IToolModel;
            if (toolModel == null || toolModel.SelectedTarget == null
                || MaestroHelper.IsGmasDisconnected(toolModel.SelectedTarget)) return false;

            if (MaestroTargetHelper.IsEnhancedIECRuntimeSupported(toolModel.SelectedTarget)
                && MaestroTargetHelper.GetCurrentlyRunningIECRuntimeType(toolModel.SelectedTarget, false) != IECRuntimeType.Straton)
                return false;

            // A connected project can only be resumed when it is suspended. A suspended debug run
            // is left to StartDebuggingProjectTaskCommand, which accepts exactly that case.
            if (context.Project.IsProjectConnected)
            {
                if (context.Project.IsProjectApplicationRunDebug) return false;                

                return context.Project.IsProjectApplicationSuspended;
            }

            return true;
        }

        override public bool Executing(OngoingTaskContext context)
        {
            if (context == null || context.Project == null) return false;

            // Show gui-dialog of start debug mode parameters  
            if (context.Project.IsProjectApplicationCanBeContinued) return true;
         
            // The dialog appears only for a fresh start and only when the flag reads ON, YES or
            // TRUE. Otherwise the task starts with the project's existing options.
            if (!GetGuiFileParam("[DisplayOptions]", "PromptBeforeRunning=")) return true;

            string lrvStr = Resources.TaskCommand_Load_Retain_Variables;
            string cssStr = Resources.TaskCommand_Start_in_Cycle_Stepping_Mode;

            // Each checkbox is keyed by its localized label and preset from the project's current
            // value.
            var groupParams = new CheckedStringCollection
                                  {
                                      new CheckedString(lrvStr, context.Project.LoadRetainVariables),
                                      new CheckedString(cssStr, context.Project.CycleSteppingMode)
                                  };

            bool showNextTime = true;           

            // Returning false on cancel makes the base Execute skip fetching and starting the
            // task.
            if (!InputListPanelEx.ShowModal(groupParams, Resources.TaskCommand_Start_Mode
                   , Resources.TaskCommand_Show_this_box_window_next_time, ref showNextTime, 260, 180))
            {
                return false;
            }

            context.Project.LoadRetainVariables = groupParams.IsChecked(lrvStr);
            context.Project.CycleSteppingMode = groupParams.IsChecked(cssStr);

            // Saves the show-next-time choice, so unticking it suppresses the prompt for later
            // starts of either start command, since both read the same flag.
            SetGuiFileParam("[DisplayOptions]", "PromptBeforeRunning=", showNextTime);

            return true;
        }
    }
}
