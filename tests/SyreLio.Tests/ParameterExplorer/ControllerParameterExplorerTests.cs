using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Action.GmasParameterExplorer;
using SyreLio.Tools.Command.ParameterExplorer;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using Xunit;
using Writes = SyreLio.Tools.Command.ParamaterExplorer.CommonFunctions;

namespace SyreLio.Tests.ParameterExplorer
{
    /// <summary>
    /// The parameter explorer on the controller stand-in, connected as the program connects it (its
    /// personality uploaded by the program). The explorer's tab loads with LoadGmasDataAction, whose
    /// worker ends on the WPF dispatcher: the test runs the worker's steps, the snapshot upload and
    /// then the tree's build. Edits are written as the view's committed edits write them.
    /// </summary>
    public class ControllerParameterExplorerTests
    {
        const uint IecRuntime = 153, LowLimit = 20, HighLimit = 21;

        [Fact]
        public void TheSnapshotShowsTheControllersValuesAndAnEditedRowIsWrittenWhileARefusedOneGoesBack()
        {
            Definitions.Load();
            string folder = StandInController.Folder("explorer");
            GMASNetworkTargetModel axis;
            var controller = StandInController.Add(folder, out axis);
            GMASCommunicationTCP communication = null;
            var error = new GMAS_ERROR();
            uint runtime = 0;
            double low = 0, high = 0;
            try
            {
                StandInController.Connect(controller);
                // The personality's upload finishes on the library's thread, after the connect has returned.
                Assert.True(SpinWait.SpinUntil(() => controller.GetErrorText("-4").Contains("out of range"), TimeSpan.FromSeconds(5)));
                communication = (GMASCommunicationTCP)controller.Communication;
                communication.ReadGlobalBoolParameter((DraleLix.GMAS.MMCLibDotNET.MMC_BOOLEAN_PARAMETER_LIST_ENUM)IecRuntime, 0, out runtime, ref error);
                communication.ReadParameterFromAxis(axis.Name, LowLimit, 0, out low, ref error);
                communication.ReadParameterFromAxis(axis.Name, HighLimit, 0, out high, ref error);
                communication.WriteGlobalBoolParameterBase(1, IecRuntime, 0, 1);
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, communication.WriteParameterToAxis(axis.Name, HighLimit, 0, 4321.5, ref error));

                var tool = Explorer(controller);
                var rows = Rows(tool.SelectedModel.Data).ToList();
                var iec = rows.Single(r => r.ParentName == "Global" && r.Name == "IEC_RT_TYPE_REQ");
                Assert.Equal(1, Convert.ToInt32(iec.Value));
                Assert.Equal(4321.5, Convert.ToDouble(rows.Single(r => r.ParentName == axis.Name && r.Name == "SW_LIM_HIGH").Value));

                var lowRow = rows.Single(r => r.ParentName == axis.Name && r.Name == "SW_LIM_LOW");
                lowRow.Value = "-1234.5";
                Writes.UpdateParameters(tool, new List<IChildrenContainer> { lowRow });
                double value;
                communication.ReadParameterFromAxis(axis.Name, LowLimit, 0, out value, ref error);
                Assert.Equal(-1234.5, value);

                // The IEC runtime is 0 or 1: the controller refuses 2, the row goes back to the
                // uploaded value, and the error goes to the error service (whose window is WPF: under
                // Mono it fails there).
                iec.Value = "2";
                var refused = Record.Exception(() => Writes.UpdateParameters(tool, new List<IChildrenContainer> { iec }));
                Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*\n[^\n]*CommonFunctions\.UpdateParameters", refused.StackTrace);
                Assert.Equal(1, Convert.ToInt32(iec.Value));
                uint kept;
                communication.ReadGlobalBoolParameter((DraleLix.GMAS.MMCLibDotNET.MMC_BOOLEAN_PARAMETER_LIST_ENUM)IecRuntime, 0, out kept, ref error);
                Assert.Equal(1u, kept);

                // The refused row written with an accepted one after it: the accepted one is
                // written, and the refused one's error still reaches the error service.
                iec.Value = "2";
                lowRow.Value = "-99.5";
                refused = Record.Exception(() => Writes.UpdateParameters(tool, new List<IChildrenContainer> { iec, lowRow }));
                Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*\n[^\n]*CommonFunctions\.UpdateParameters", refused.StackTrace);
                Assert.Equal(1, Convert.ToInt32(iec.Value));
                communication.ReadParameterFromAxis(axis.Name, LowLimit, 0, out value, ref error);
                Assert.Equal(-99.5, value);
            }
            finally
            {
                if (communication != null)
                {
                    communication.WriteGlobalBoolParameterBase(runtime, IecRuntime, 0, 1);
                    communication.WriteParameterToAxis(axis.Name, LowLimit, 0, low, ref error);
                    communication.WriteParameterToAxis(axis.Name, HighLimit, 0, high, ref error);
                }
                StandInController.Clear(folder);
            }
        }

        /// <summary>The explorer on the controller, as its tab goes to the target and loads it.</summary>
        static ParametersExplorerModel Explorer(MaestroTargetModel controller)
        {
            var tool = (ParametersExplorerModel)ToolModelFactory.Instance.GetToolModel("ParametersExplorerModel");
            tool.SelectedTarget = controller;
            CommandRepository.Instance.GetCommand(typeof(ChangeToSelectedTargetCommand)).Execute(tool);
            var upload = (LoadGmasParametersFromFileAction)ActionsRepository.Instance.GetIAction(typeof(LoadGmasParametersFromFileAction));
            upload.ResetEvent = new ManualResetEvent(false);
            upload.Execute(tool);
            Assert.True(upload.ResetEvent.WaitOne(10000));
            Assert.True(upload.IsSucceeded);
            ((IActionBaseExt<ParametersExplorerModel>)ActionsRepository.Instance.GetIAction(typeof(CreateGMASGridTreeAction))).Execute(tool);
            return tool;
        }

        static IEnumerable<GmasRow> Rows(IEnumerable children)
        {
            foreach (IChildrenContainer item in children)
            {
                if (item is GmasRow) yield return (GmasRow)item;
                else if (item.Children != null) foreach (var row in Rows(item.Children)) yield return row;
            }
        }
    }
}
