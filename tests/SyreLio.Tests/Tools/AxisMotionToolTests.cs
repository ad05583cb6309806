using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Command.GMAS;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.MultiAxesMotion;
using SyreLio.View.Model.GMAS;
using SyreLio.Workspace.Action;
using SyreLio.Workspace.Action.ErrorHandling;
using Xunit;

namespace SyreLio.Tests.Tools
{
    public class AxisMotionToolTests
    {
        [Fact]
        public void AnAxisOfTheControllerIsSwitchedOnAndMovedByTheMotionToolsCommands()
        {
            Run((tool, controller, drive) =>
            {
                // The tool's axis panel on the drive, as the motion view sets it up.
                tool.AddAxisMotionTool();
                var panel = tool.DesignList.OfType<GmasAxisMotionToolModel>().Last();
                panel.StatusToolModel.SelectedTarget = drive;
                var comm = (IGMASCommunication)controller.Communication;
                var error = new GMAS_ERROR();
                var onOff = CommandRepository.Instance.GetCommand(typeof(AxisOnOffCommand));
                var moveRight = CommandRepository.Instance.GetCommand(typeof(AxisMoveRelativeRightCommand));
                drive.RefreshLastErrorMessage();
                onOff.Execute(panel);
                drive.RefreshLastErrorMessage();
                Assert.Equal(0x40000080u, drive.AxisStatus);

                double start, position;
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.ReadParameterFromAxis(drive.Name, MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0, out start, ref error));
                ((GmasAxisMotionModel)drive.MotionParameters).RelativePosition = 100;
                drive.MotionParameters.Speed = 1000;
                moveRight.Execute(panel);
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.ReadParameterFromAxis(drive.Name, MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0, out position, ref error));
                Assert.Equal(start + 100, position);

                // Switched off, the controller refuses the move; the command hands its error to the
                // panel's HandlerError, whose message window is WPF and can't open under Mono.
                onOff.Execute(panel);
                drive.RefreshLastErrorMessage();
                Assert.Equal(0x40000200u, drive.AxisStatus);
                var refused = Record.Exception(() => moveRight.Execute(panel));
                if (Type.GetType("Mono.Runtime") != null)
                    Assert.Contains("HandlerError", refused.StackTrace);
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.ReadParameterFromAxis(drive.Name, MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0, out position, ref error));
                Assert.Equal(start + 100, position);
            });
        }

        /// <summary>
        /// The tool shown with its view model (made as the motion view makes it) joins the
        /// controller's bulk reading, which alone brings each axis's position and state to its
        /// panel: one axis moved right, the other to a negative position.
        /// Once the controller is disconnected, the reading drops it: the axis moving on (through
        /// another connection to the controller) no longer reaches the panel.
        /// </summary>
        [Fact]
        public void TheBulkReadingBringsTheMovedAxisToTheToolsPanel()
        {
            Run((tool, controller, drive) =>
            {
                var view = new GmasMultiAxesMotionToolViewModel { ToolModel = tool };
                tool.Visible = true;
                try
                {
                    // Shown, the tool lays out a panel for each axis of the controller.
                    var panel = tool.DesignList.OfType<GmasAxisMotionToolModel>().Single(p => p.StatusToolModel.SelectedTarget == drive);
                    var second = MainModel.Instance.Workspace.Targets.OfType<GMASNetworkTargetModel>().Single(d => d != drive);
                    var secondPanel = tool.DesignList.OfType<GmasAxisMotionToolModel>().Single(p => p.StatusToolModel.SelectedTarget == second);
                    var error = new GMAS_ERROR();
                    double start;
                    Assert.Equal(COMMAND_RESULT.COMMAND_OK, ((IGMASCommunication)controller.Communication).ReadParameterFromAxis(drive.Name, MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0, out start, ref error));
                    var status = panel.StatusToolModel;
                    var secondStatus = secondPanel.StatusToolModel;
                    Assert.True(SpinWait.SpinUntil(() => status.AxisStatus == AxisState.Disabled && secondStatus.AxisStatus == AxisState.Disabled, TimeSpan.FromSeconds(5)));
                    view.AxisOnOffCommand.Execute(panel);
                    view.AxisOnOffCommand.Execute(secondPanel);
                    ((GmasAxisMotionModel)drive.MotionParameters).RelativePosition = 100;
                    drive.MotionParameters.Speed = 1000;
                    view.AxisMoveRelativeRightCommand.Execute(panel);
                    ((GmasAxisMotionModel)second.MotionParameters).AbsolutePosition2 = -1208;
                    second.MotionParameters.Speed = 1000;
                    view.AxisMoveAbsolute2Command.Execute(secondPanel);

                    Assert.True(SpinWait.SpinUntil(() => status.Position == start + 100 && status.AxisStatus == AxisState.Enable
                        && secondStatus.Position == -1208 && secondStatus.AxisStatus == AxisState.Enable, TimeSpan.FromSeconds(5)));

                    ((IActionBaseExt<TargetModel>)ActionsRepository.Instance.GetIAction(typeof(DisconnectAnyTargetAction))).Execute(controller);
                    int handle;
                    MMCConnection.ConnectRPC(IPAddress.Loopback, IPAddress.Loopback, 5001, out handle);
                    try
                    {
                        var axis = new MMCSingleAxis(drive.Name, handle);
                        axis.MoveRelative(100, DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE);
                        Assert.Equal(start + 200, axis.GetParameter(MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0));
                        int passes = 0;
                        MaestroBulkReadingThread.ReadingChangeEventHandler counted = () => Interlocked.Increment(ref passes);
                        MaestroBulkReadingThread.Instance.ReadingChangeEvent += counted;
                        Assert.True(SpinWait.SpinUntil(() => passes >= 2, TimeSpan.FromSeconds(5)));
                        MaestroBulkReadingThread.Instance.ReadingChangeEvent -= counted;
                        Assert.Equal(start + 100, status.Position);
                    }
                    finally { MMCConnection.CloseConnection(handle); }
                }
                finally { tool.Visible = false; }
            });
        }

        /// <summary>
        /// The tool's parameters, kept in the workspace when the tool is closed, are loaded back
        /// with the workspace where a comma is the decimal separator: the decimal values come
        /// back as kept.
        /// </summary>
        [Fact]
        public void KeptMotionParametersLoadBackAsKeptWhereACommaIsTheDecimalSeparator()
        {
            Run((tool, controller, drive) =>
            {
                var view = new GmasMultiAxesMotionToolViewModel { ToolModel = tool };
                tool.Visible = true;
                // The controller chosen again, now that the view is there, as a user chooses it.
                tool.SelectedTarget = null;
                tool.SelectedTarget = controller;
                var motion = (GmasAxisMotionModel)drive.MotionParameters;
                motion.Speed = 1.5f;
                motion.RelativePosition = 2.25;
                tool.Visible = false;
                motion.Speed = 1000;
                motion.RelativePosition = 100;

                var culture = Thread.CurrentThread.CurrentCulture;
                Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                try { ActionsRepository.Instance.GetIAction(typeof(LoadAllMaestroMotionParametersAction)).Execute(); }
                finally { Thread.CurrentThread.CurrentCulture = culture; }
                Assert.Equal(1.5f, motion.Speed);
                Assert.Equal(2.25, motion.RelativePosition);
            });
        }

        /// <summary>
        /// A connected, operational controller of the stand-in with two drives in the open workspace,
        /// and the motion tool on the controller.
        /// </summary>
        static void Run(Action<GmasMultiAxesMotionToolModel, MaestroTargetModel, GMASNetworkTargetModel> test)
        {
            Definitions.Load();
            string folder = StandInController.Folder("motion");
            try
            {
                StandInController.Open(folder);
                // Add finds the opened workspace empty and in the folder already.
                GMASNetworkTargetModel drive;
                var controller = StandInController.Add(folder, out drive);
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
                // The added drive gave the controller a new resource ID; Reach gives it the stand-in's again.
                StandInController.Reach(controller);
                StandInController.Connect(controller);
                StandInController.ToOperationMode(controller);
                // The bulk reading brings the operational mode, which the tool's panels wait for.
                Assert.True(SpinWait.SpinUntil(() => controller.IsOperationalMode, TimeSpan.FromSeconds(10)));
                // The in-memory controller lasts the whole run: an earlier test may have left the axes on.
                foreach (var axis in MainModel.Instance.Workspace.Targets.OfType<GMASNetworkTargetModel>())
                    axis.Axis.PowerOff(DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE);

                var tool = (GmasMultiAxesMotionToolModel)ToolModelFactory.Instance.GetToolModel("GmasMultiAxesMotionToolModel");
                tool.SelectedTarget = controller;
                test(tool, controller, drive);
            }
            finally
            {
                StandInController.Clear(folder);
            }
        }
    }
}
