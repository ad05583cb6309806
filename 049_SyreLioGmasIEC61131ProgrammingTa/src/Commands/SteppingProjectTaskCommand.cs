/*
 * Shares one availability rule among four stepping tasks, which differ only in the task name
 * looked up in TasksRepository. Stepping needs an open, connectable, connected project in a
 * non-Release configuration whose application is at a breakpoint or suspended. Unlike the start
 * commands, these commands do not inspect the selected target.
 */
using SyreLio.GmasIEC61131Programming.Tasks.Tasks;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Main.Model;
using SyreLio.Tools.Model;
using SyreLio.GmasIEC61131Programming.Helper.Com;
using SyreLio.GmasIEC61131Programming.Model;

namespace SyreLio.GmasIEC61131Programming.Tasks.Commands
{
    public abstract class SteppingProjectTaskCommand : OngoingTaskCommand
    {
        public override bool CanExecute(OngoingTaskContext context)
        {           
            if (context == null || context.HasInvalidArgs) return false;
            if (!context.Project.IsProjectOpened) return false;
            if (!context.Project.IsProjectCanBeConnected) return false;
            if (context.Project.ProjectConfiguration == Model.ProjectConfiguration.Release) return false;
            if (context.Project.IsProjectNotConnected) return false;
                        
            // Only a halted application can be stepped, so a running one disables all four
            // commands.
            return (context.Project.IsProjectApplicationInBreakpoint
                    || context.Project.IsProjectApplicationSuspended);
        }
    }

    /// <summary>
    /// The subclasses add no logic and keep the default Executing, so stepping never shows a
    /// prompt.
    /// </summary>
    public class SingleCycleProjectTaskCommand : SteppingProjectTaskCommand
    {
        public override string TaskName
        {
            get { return "SingleCycleProjectTask"; }
        }
    }

    public class StepOverProjectTaskCommand : SteppingProjectTaskCommand
    {
        public override string TaskName
        {
            get { return "StepOverProjectTask"; }
        }
    }

    public class StepIntoProjectTaskCommand : SteppingProjectTaskCommand
    {
        public override string TaskName
        {
            get { return "StepIntoProjectTask"; }
        }
    }

    public class StepOutProjectTaskCommand : SteppingProjectTaskCommand
    {
        public override string TaskName
        {
            get { return "StepOutProjectTask"; }
        }
    }
}
