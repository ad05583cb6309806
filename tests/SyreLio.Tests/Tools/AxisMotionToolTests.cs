using System;
using System.IO;
using System.Linq;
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
using SyreLio.Workspace.Action;
using Xunit;

namespace SyreLio.Tests.Tools
{
    public class AxisMotionToolTests
    {
        [Fact]
        public void AnAxisOfTheControllerIsSwitchedOnAndMovedByTheMotionToolsCommands()
        {
            Definitions.Load();
            string folder = Path.Combine(Path.GetTempPath(), "motion-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                var workspace = MainModel.Instance.Workspace;
                workspace.RemoveAllTargets();
                workspace.Path = Path.Combine(folder, "New.GallerexWS");
                ActionsRepository.Instance.GetIAction(typeof(CreateGmasEtherCATTargetAction)).Execute();
                var controller = (MaestroTargetModel)workspace.Targets.Single();
                ((IActionBaseExt<string>)ActionsRepository.Instance.GetIAction(typeof(CreateGoldDriveMaestroNetworkTargetAction))).Execute(controller.Name);
                var drive = workspace.Targets.OfType<GMASNetworkTargetModel>().Single();
                controller.Parameters.ResID = "0";
                controller.CommunicationInfo = CommunicationInfo.CreateGmasTCPCommunication(string.Empty, SenderTypes.IPMulti, "127.0.0.1", "127.0.0.1", 5001);
                ((IActionBaseExt<TargetModel>)ActionsRepository.Instance.GetIAction(typeof(ConnectAnyTargetAction))).Execute(controller);
                var comm = (IGMASCommunication)controller.Communication;
                var error = new GMAS_ERROR();
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, comm.ChangeToOperationMode(ref error));
                // The in-memory controller lasts the whole run: an earlier test may have left the axis on.
                drive.Axis.PowerOff(DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM.MC_ABORTING_MODE);

                // The tool's axis panel on the drive, as the motion view sets it up.
                var tool = (GmasMultiAxesMotionToolModel)ToolModelFactory.Instance.GetToolModel("GmasMultiAxesMotionToolModel");
                tool.SelectedTarget = controller;
                tool.AddAxisMotionTool();
                var panel = tool.DesignList.OfType<GmasAxisMotionToolModel>().Last();
                panel.StatusToolModel.SelectedTarget = drive;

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
            }
            finally
            {
                foreach (var target in MainModel.Instance.Workspace.Targets.ToList()) target.Disconnect();
                MainModel.Instance.Workspace.RemoveAllTargets();
                Directory.Delete(folder, true);
            }
        }
    }
}
