using System;
using System.IO;
using System.Linq;
using System.Threading;
using DriveStandIn;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel;
using SyreLio.Controller.Command;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Workspace.Model.WorkspaceTree;
using Xunit;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tests.AutomatedIdentification
{
    /// <summary>
    /// A fast identification configured in the automated identification tool on a drive of the
    /// stand-in, run by the tool's single experiment button; its plant reaches the experiment's model.
    /// </summary>
    public class AutomatedIdentificationTests
    {
        [Fact]
        public void AFastIdentificationRunOnTheDriveAddsItsPlantToTheExperiment()
        {
            Definitions.Load();
            // The tool reads its axes' positions on a background worker that runs as long as the
            // program; xUnit's context would wait for it to end, as WPF's does not.
            var context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            string folder = Path.Combine(Path.GetTempPath(), "ai-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            var workspace = MainModel.Instance.Workspace;
            using (var listener = new DriveListener(0, "1"))
            {
                workspace.RemoveAllTargets();
                workspace.Path = Path.Combine(folder, "New.GallerexWS");
                var drive = StandInDrive.Connect("Identified", listener);
                drive.CheckCommunicationVersion();
                workspace.AddTarget(drive, false);
                // The fast identification jogs the axis at its point-to-point speed.
                drive.PTPProfilerSpeed = 5000;
                var settings = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.VelocityLoopFastIdSettings;
                int decimation = settings.FastVelocityDesimation;
                settings.FastVelocityDesimation = 20;
                try
                {
                    var tool = (AutomatedIdentificationToolViewModel)ToolModelFactory.Instance.GetToolModel("AutomatedIdentificationToolModel");
                    tool.SelectedTarget = drive;
                    Assert.Same(drive, tool.SelectedDrive);
                    tool.TreeList.OfType<WorkspaceTreeNodeModel>().Single(node => node.Target == drive).IsChecked = true;
                    Assert.Same(drive, Assert.Single(tool.Model.ExperimentSettings.BaseTargets));
                    tool.AddExpStepCommand.Execute(null);
                    tool.AutomatedIdentificationSettings.ExperimentType = ExperimentType.FastIdentification;

                    var process = (AutomatedIdentificationExperimentProcessModel)tool.Model.ExperimentProcess;
                    var completed = new ManualResetEventSlim();
                    process.VelocityGeneralData.ExperimentCompletedEvent += (s, e) => completed.Set();
                    var run = (ICommandWithToolModel)CommandRepository.Instance.GetCommand("AutomatedIdentificationSingleExperimentRunCommand");
                    run.ToolModel = tool;
                    Assert.True(run.CanExecute(null));
                    run.Execute(null);

                    Assert.True(completed.Wait(TimeSpan.FromSeconds(60)));
                    var plant = Assert.Single(process.VelocityGeneralData.VelocityPlantIdents);
                    Assert.Equal(1000, plant.Data.Gain, 6);
                }
                finally
                {
                    settings.FastVelocityDesimation = decimation;
                    drive.Disconnect();
                    workspace.RemoveAllTargets();
                    Directory.Delete(folder, true);
                    SynchronizationContext.SetSynchronizationContext(context);
                }
            }
        }
    }
}
