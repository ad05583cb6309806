using System.Linq;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Model.Drive;
using Xunit;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The drive multi-axes motion tool on two drives of the stand-in in the workspace, connected as
    /// the program's connect does it (Tools/StandInDrive). Its view (Drive/DriveMultiAxesMotionPanel)
    /// is WPF: the test makes the view's model as the view does and hands it the tool, which the
    /// drive toolset activates with the two drives selected in its main tool. Activated, the tool
    /// lays out a column per axis; a column given its drive refreshes its drive modes on the WPF
    /// dispatcher (Application.Current.Dispatcher.Invoke(Action), which Mono lacks), so under Mono
    /// the run stops there, and the columns' move commands are followed through the code.
    /// </summary>
    public class DriveMultiAxesMotionTests
    {
        [Fact]
        public void TheSelectedDrivesBecomeTheToolsAxesAndActivationLaysOutItsColumns()
        {
            StandInDrive.InWorkspace((toolset, drives) =>
            {
                var main = toolset.MainTool;
                TargetModel target = main.SelectedTarget;
                var targets = main.SelectedTargets;
                try
                {
                    // The two drives selected in the workspace tree of the toolset's main tool.
                    main.SelectedTarget = drives[0];
                    main.SelectedTargets = new TargetModelsCollection { drives[0], drives[1] };
                    var tool = (DriveMultiAxesMotionToolModel)ToolModelFactory.Instance.GetToolModel("DriveMultiAxesMotionToolModel");
                    var view = new DriveMultiAxesMotionToolViewModel { ToolModel = tool };

                    var activated = Record.Exception(() => toolset.ActivateTool(tool));

                    Assert.Equal(new[] { "Axis1", "Axis2" }, tool.AxesList.Skip(1).Select(a => a.Name));
                    // The first column, given the first drive, asks for the WPF application's dispatcher.
                    Assert.Contains("System.Windows.Application", activated.Message);
                    Assert.Matches(@"InitDriveAvailableValues(.|\n)*AddAxisMotionTool(.|\n)*ResetNumOfAxisAction(.|\n)*DriveMultiAxesMotionToolViewModel\.driveTool_ActiveChanged", activated.StackTrace);
                }
                finally
                {
                    main.SelectedTarget = target;
                    main.SelectedTargets = targets;
                }
            }, "Axis1", "Axis2");
        }
    }
}
