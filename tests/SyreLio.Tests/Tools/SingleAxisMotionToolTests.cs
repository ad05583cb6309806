using System;
using System.Linq;
using System.Threading;
using SyreLio.Activity.Action.Toolset;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.View.Model.Drive;
using SyreLio.Workspace.ViewModel;
using Xunit;
using Texts = SyreLio.Tools.Model.Properties.Resources;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The drive activity's Motion toolset (the single-axis motion tool in its first panel, the
    /// recorder in the second) on a drive of the stand-in picked in its workspace tree. The tool's
    /// view (Drive/SingleAxisMotionView) is WPF: the test makes its view model as the view does and
    /// shows the tool as the toolset's view does. Picked, the tool reads the drive, its sine
    /// excitation SE among it, and then lists the drive's modes on WPF's dispatcher
    /// (Application.Current.Dispatcher.Invoke(Action)): Mono's WindowsBase has no Invoke(Action),
    /// which in-memory types can't add, so under Mono the pick stops there, before the view model's
    /// reading and the recorder are handed the drive; the tool shown again reads it.
    /// </summary>
    public class SingleAxisMotionToolTests
    {
        [Fact]
        public void APickedDriveIsMovedByTheToolsCommandsAndTheToolFollowsItsPositionAndStatus()
        {
            InADomainOfItsOwn(PickMoveAndFollow);
        }

        static void PickMoveAndFollow()
        {
            OnThePickedDrive((tool, view, drive) =>
            {
                view.DriveOnOffCommand.Execute(tool);
                Assert.True(SpinWait.SpinUntil(() => tool.DriveStatus == AxisState.Enable && tool.StatusTxt == Texts.DriveMotionStatus_TargetReached, TimeSpan.FromSeconds(5)));
                tool.Speed = 2500;
                tool.AbsolutePosition1 = 12500;
                view.DriveMoveAbsolute1.Execute(tool);
                Assert.True(SpinWait.SpinUntil(() => tool.StatusTxt == Texts.InMotion_Text && tool.Velocity == 2500, TimeSpan.FromSeconds(5)));
                // The other drive picked and this one again while it moves (under Mono each pick stops
                // as in OnThePickedDrive, before this node is unselected): the tool reads the velocity
                // its reading reads; shown again, it reads on.
                var tree = (WorkspaceTreeModel)MainModel.Instance.CurrentActivity.CurrentToolset.TreeModels[0];
                Record.Exception(() => tree.GetTreeNode(MainModel.Instance.Workspace.Targets.OfType<SingleAxisTargetModel>().Single(d => d != drive)).Selected = true);
                tree.GetTreeNode(drive).Selected = false;
                Record.Exception(() => tree.GetTreeNode(drive).Selected = true);
                Assert.Equal(2500, tool.Velocity);
                tool.Visible = false;
                tool.Visible = true;
                Assert.True(SpinWait.SpinUntil(() => tool.Position == 12500 && tool.StatusTxt == Texts.DriveMotionStatus_TargetReached, TimeSpan.FromSeconds(15)));
                view.DriveOnOffCommand.Execute(tool);
                Assert.True(SpinWait.SpinUntil(() => tool.DriveStatus == AxisState.Disabled && tool.StatusTxt == Texts.DriveMotionStatus_Disabled, TimeSpan.FromSeconds(5)));
            });
        }

        [Fact]
        public void AnOutputSetOnThePickedDriveIsShownByTheToolsReading()
        {
            InADomainOfItsOwn(PickAndReadOutputs);
        }

        static void PickAndReadOutputs()
        {
            OnThePickedDrive((tool, view, drive) =>
            {
                Assert.Equal(0, tool.OB3);
                // Output 3 (bit 2 of OP) switched on at the drive (OB[3]=1): the tool's reading shows it.
                StandInDrive.Read(drive, "OB[3]=1");
                Assert.True(SpinWait.SpinUntil(() => tool.OB3 != 0, TimeSpan.FromSeconds(15)));
            });
        }

        /// <summary>The tool's see-error button, with no drive picked in the tool, shows nothing.</summary>
        [Fact]
        public void SeeErrorWithNoDrivePickedShowsNothing()
        {
            Definitions.Load();
            var tool = (SingleAxisMotionToolModel)ToolModelFactory.Instance.GetToolModel("SingleAxisMotionToolModel");
            var view = new SingleAxisMotionViewModel { ToolModel = tool };

            view.DriveSeeErrorCommand.Execute(tool);

            Assert.Null(tool.SelectedTarget);
        }

        /// <summary>The toolset made current changes what the ribbons follow: a domain of its own.</summary>
        static void InADomainOfItsOwn(CrossAppDomainDelegate test)
        {
            var domain = AppDomain.CreateDomain("SingleAxisMotion", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(test);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        /// <summary>
        /// The Motion toolset made current, its tool shown with its view model, a drive of the
        /// stand-in picked in its workspace tree (under Mono the tool shown again reads it), and
        /// the tool's reading showing the drive disabled.
        /// </summary>
        static void OnThePickedDrive(Action<SingleAxisMotionToolModel, SingleAxisMotionViewModel, SingleAxisTargetModel> test)
        {
            Definitions.Load();
            string folder = StandInController.Folder("single-axis-motion");
            try
            {
                StandInController.Open(folder);
                StandInDrive.InWorkspace((first, drives) =>
                {
                    var toolset = MainModel.Instance.CurrentActivity.GetToolsets().Single(t => t.Name == "Motion");
                    ((IActionBaseExt<IToolsetModel>)ActionsRepository.Instance.GetIAction(typeof(ChangeToolsetAction))).Execute(toolset);
                    var tool = (SingleAxisMotionToolModel)toolset.MainTool;
                    var view = new SingleAxisMotionViewModel { ToolModel = tool };
                    tool.Visible = true;

                    var picked = Record.Exception(() => ((WorkspaceTreeModel)toolset.TreeModels[0]).GetTreeNode(drives[0]).Selected = true);
                    Assert.Contains("System.Windows.Application", picked.Message);
                    Assert.Contains("InitDriveAvailableValues", picked.StackTrace);
                    Assert.Same(drives[0], tool.SelectedTarget);
                    tool.Visible = false;
                    tool.Visible = true;

                    Assert.True(SpinWait.SpinUntil(() => tool.DriveStatus == AxisState.Disabled && tool.StatusTxt == Texts.DriveMotionStatus_Disabled, TimeSpan.FromSeconds(15)));
                    test(tool, view, drives[0]);
                }, "Drive01", "Drive02");
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }
    }
}
