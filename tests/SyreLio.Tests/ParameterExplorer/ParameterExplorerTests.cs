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
using Xunit;

namespace SyreLio.Tests.ParameterExplorer
{
    /// <summary>
    /// The parameter explorer on a drive of the stand-in, connected as the program's connect does it
    /// (Tools/StandInDrive, then the connect worker's version check), with the command and the
    /// action that the explorer's tab runs for "go to target" and "upload snapshot" (the tab itself
    /// answers communication events on the WPF dispatcher, which Mono lacks).
    /// </summary>
    public class ParameterExplorerTests
    {
        [Fact]
        public void TheDrivesSnapshotBuildsATreeOfItsParametersWithTheirValues()
        {
            Definitions.Load();
            // The drive set-up activity is current, as the start makes the one its settings name
            // (the settings step gives it its first toolset).
            var activity = ActivityModelRepository.Instance[typeof(DriveSetupAndMotionActivityModel)];
            if (activity.CurrentToolset == null)
                activity.CurrentToolset = activity.GetToolsets()[0];
            ActionsRepository.Instance.GetIAction(typeof(DriveSetupAndMotionActivitySelectionAction)).Execute();
            using (var listener = new DriveListener(0, "1"))
            {
                SingleAxisTargetModel drive = null;
                try
                {
                    drive = StandInDrive.Connect("D1", listener);
                    drive.CheckCommunicationVersion();
                    string response, error;
                    Assert.True(drive.SendCommandCheckErr("AC=1234", out response, out error, 1000));

                    var tool = (ParametersExplorerModel)ToolModelFactory.Instance.GetToolModel("ParametersExplorerModel");
                    tool.SelectedTarget = drive;
                    CommandRepository.Instance.GetCommand(typeof(ChangeToSelectedTargetCommand)).Execute(tool);
                    var model = (DriveParametersModel)tool.SelectedModel;
                    Assert.Empty(model.Data);
                    ((IActionBaseExt<ParametersExplorerModel>)ActionsRepository.Instance.GetIAction(typeof(LoadDriveDataAction))).Execute(tool);

                    // The grid shows the tree it is given when the load completes.
                    Assert.True(SpinWait.SpinUntil(() => model.Model != null, TimeSpan.FromSeconds(30)));
                    var rows = Rows((IList)model.Model.GetChildren(null)).Where(r => !r.IsInfo).ToList();
                    Assert.Equal(1234, Convert.ToInt32(rows.Single(r => r.Name == "AC").Value));
                    Assert.All(rows, r => Assert.Equal(StandInDrive.ReadNumber(drive, r.Name), Convert.ToDouble(r.Value)));
                }
                finally
                {
                    if (drive != null) drive.Disconnect();
                }
            }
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
