using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DriveStandIn;
using SyreLio.Activity.Action;
using SyreLio.Activity.Model;
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Command.ParameterExplorer;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Workspace.Action;
using Xunit;
using Writes = SyreLio.Tools.Command.ParamaterExplorer.CommonFunctions;

namespace SyreLio.Tests.ParameterExplorer
{
    /// <summary>
    /// The parameter explorer on a drive of the stand-in, connected as the program's connect does it
    /// (Tools/StandInDrive, then the connect worker's version check), with the command and the
    /// action that the explorer's tab runs for "go to target" and "upload snapshot" (the tab itself
    /// answers communication events on the WPF dispatcher, which Mono lacks), and the write that
    /// its view's committed edits run.
    /// </summary>
    public class ParameterExplorerTests
    {
        [Fact]
        public void TheDrivesSnapshotBuildsATreeOfItsParametersWithTheirValues()
        {
            Run(drive =>
            {
                string response, error;
                Assert.True(drive.SendCommandCheckErr("AC=1234", out response, out error, 1000));

                var rows = Rows(Explorer(drive)).Where(r => !r.IsInfo).ToList();
                Assert.Equal(1234, Convert.ToInt32(rows.Single(r => r.Name == "AC").Value));
                Assert.All(rows, r => Assert.Equal(StandInDrive.ReadNumber(drive, r.Name), Convert.ToDouble(r.Value)));
            });
        }

        /// <summary>
        /// Values edited in the grid are written as UpdateParameterCommand hands on the rows of the
        /// grid's selected nodes (the grid and its nodes are WPF): the drive takes them.
        /// </summary>
        [Fact]
        public void EditedRowsAreWrittenToTheDrive()
        {
            Run(drive =>
            {
                var tool = Explorer(drive);
                var dc = Rows(tool).Single(r => r.Name == "DC");
                var sp = Rows(tool).Single(r => r.Name == "SP");
                dc.Value = "39000";
                sp.Value = "4321";

                Writes.UpdateParameters(tool, new List<IChildrenContainer> { dc, sp });

                Assert.Equal(39000, StandInDrive.ReadNumber(drive, "DC"));
                Assert.Equal(4321, StandInDrive.ReadNumber(drive, "SP"));
            });
        }

        /// <summary>
        /// A value out of the drive's range is refused: the row goes back to the drive's value, the
        /// next row is still written, and the error goes to the error service (whose window is WPF:
        /// under Mono it fails there).
        /// </summary>
        [Fact]
        public void AValueTheDriveRefusesIsNotKept()
        {
            Run(drive =>
            {
                string response, error;
                Assert.True(drive.SendCommandCheckErr("DC=61750", out response, out error, 1000));
                var tool = Explorer(drive);
                var dc = Rows(tool).Single(r => r.Name == "DC");
                var sp = Rows(tool).Single(r => r.Name == "SP");
                dc.Value = "-39000";
                sp.Value = "4321";

                var refused = Record.Exception(() => Writes.UpdateParameters(tool, new List<IChildrenContainer> { dc, sp }));

                Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*\n[^\n]*CommonFunctions\.UpdateDrive", refused.StackTrace);
                Assert.Equal(61750, Convert.ToInt32(dc.Value));
                Assert.Equal(61750, StandInDrive.ReadNumber(drive, "DC"));
                Assert.Equal(4321, StandInDrive.ReadNumber(drive, "SP"));
            });
        }

        /// <summary>The tab's copy from file, run before a target is chosen in the explorer, changes nothing.</summary>
        [Fact]
        public void CopyFromFileWithNoTargetChosenDoesNothing()
        {
            Definitions.Load();
            var tool = (ParametersExplorerModel)ToolModelFactory.Instance.GetToolModel("ParametersExplorerModel");

            CommandRepository.Instance.GetCommand(typeof(CopyValueFromFileCommand)).Execute(tool);

            Assert.Null(tool.SelectedModel);
        }

        /// <summary>The explorer's reset to defaults (RS): the drive's factory values come back, not those saved in its flash.</summary>
        [Fact]
        public void ResetToDefaultsBringsBackTheFactoryValues()
        {
            Run(drive =>
            {
                string response, error;
                Assert.True(drive.SendCommandCheckErr("SP=4321", out response, out error, 1000));
                Assert.True(drive.SendCommandCheckErr("AC=1234", out response, out error, 1000));
                Assert.True(drive.SendCommandCheckErr("SV", out response, out error, 1000));
                var tool = (ParametersExplorerModel)ToolModelFactory.Instance.GetToolModel("ParametersExplorerModel");
                tool.SelectedTarget = drive;
                CommandRepository.Instance.GetCommand(typeof(ChangeToSelectedTargetCommand)).Execute(tool);

                var reset = CommandRepository.Instance.GetCommand(typeof(ResetToDefaultCommand));
                Assert.True(reset.CanExecute(tool));
                reset.Execute(tool);

                Assert.Equal(10000, StandInDrive.ReadNumber(drive, "SP"));
                Assert.Equal(0, StandInDrive.ReadNumber(drive, "AC"));
            });
        }

        /// <summary>
        /// Save as on the drive, as its tab's action runs once its dialog gives the path: the file
        /// holds the drive's parameters, read from the personality of the drive's own kind.
        /// </summary>
        [Fact]
        public void SaveAsWritesTheDrivesParametersToTheFile()
        {
            Run(drive =>
            {
                string response, error, path = System.IO.Path.GetTempFileName();
                Assert.True(drive.SendCommandCheckErr("XM[1]=-4321", out response, out error, 1000));
                var tool = Explorer(drive);
                var saved = new ManualResetEventSlim();
                var prop = new UploadSingleAxisParametersProperties { TargetModel = tool.SelectedTarget, Path = path };
                prop.OnFinished += (s, e) => saved.Set();
                ((WriteDriveCommandsToFileAction)ActionsRepository.Instance.GetIAction(typeof(WriteDriveCommandsToFileAction))).Execute(prop);
                Assert.True(saved.Wait(TimeSpan.FromSeconds(30)));
                Assert.Contains("XM[1]=-4321", System.IO.File.ReadAllLines(path));
                System.IO.File.Delete(path);
            });
        }

        /// <summary>
        /// The test on a drive of the stand-in, connected, in the drive set-up activity (current, as
        /// the start makes the one its settings name; the settings step gives it its first toolset).
        /// </summary>
        static void Run(Action<SingleAxisTargetModel> test)
        {
            Definitions.Load();
            var activity = ActivityModelRepository.Instance[typeof(DriveSetupAndMotionActivityModel)];
            if (activity.CurrentToolset == null)
                activity.CurrentToolset = activity.GetToolsets()[0];
            ActionsRepository.Instance.GetIAction(typeof(DriveSetupAndMotionActivitySelectionAction)).Execute();
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("D1", listener);
                try
                {
                    drive.CheckCommunicationVersion();
                    test(drive);
                }
                finally
                {
                    drive.Disconnect();
                }
            }
        }

        /// <summary>
        /// The explorer on the drive, as its tab goes to the target and uploads its snapshot; the
        /// grid is given the tree when the load completes.
        /// </summary>
        static ParametersExplorerModel Explorer(SingleAxisTargetModel drive)
        {
            var tool = (ParametersExplorerModel)ToolModelFactory.Instance.GetToolModel("ParametersExplorerModel");
            tool.SelectedTarget = drive;
            CommandRepository.Instance.GetCommand(typeof(ChangeToSelectedTargetCommand)).Execute(tool);
            var model = (DriveParametersModel)tool.SelectedModel;
            Assert.Empty(model.Data);
            ((IActionBaseExt<ParametersExplorerModel>)ActionsRepository.Instance.GetIAction(typeof(LoadDriveDataAction))).Execute(tool);
            Assert.True(SpinWait.SpinUntil(() => model.Model != null, TimeSpan.FromSeconds(30)));
            return tool;
        }

        /// <summary>The rows of the tree that the grid shows.</summary>
        static List<TargetRow> Rows(ParametersExplorerModel tool)
        {
            return Rows((IList)tool.SelectedModel.Model.GetChildren(null)).ToList();
        }

        static IEnumerable<TargetRow> Rows(IList children)
        {
            foreach (IChildrenContainer item in children)
            {
                if (item is TargetRow) yield return (TargetRow)item;
                else foreach (var row in Rows(item.Children)) yield return row;
            }
        }
    }
}
