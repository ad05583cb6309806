using System;
using System.IO;
using System.Linq;
using System.Threading;
using DriveStandIn;
using SyreLio.AutomatedIdentification.Model;
using SyreLio.AutomatedIdentification.ViewModel;
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using SyreLio.View.Tools.ViewModel;
using SyreLio.Workspace.Model.WorkspaceTree;
using Xunit;

namespace SyreLio.Tests.AutomatedIdentification
{
    /// <summary>
    /// A fast identification configured in the automated identification tool on a drive of the
    /// stand-in and run by the single experiment button of the tool's toolbar.
    /// </summary>
    public class AutomatedIdentificationTests
    {
        /// <summary>
        /// Runs <paramref name="test"/> with the tool open on a connected drive of the workspace,
        /// the drive checked as the experiment's target and a fast identification step added. The
        /// tool's toolbar (its view model from the definitions) is given the tool model as the
        /// toolset gives its slot's, while the tool has no drive yet; <paramref name="test"/> gets
        /// the single run's button.
        /// </summary>
        static void WithFastIdentification(Action<AutomatedIdentificationToolViewModel, SingleAxisTargetModel, Action> test)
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
                var tool = (AutomatedIdentificationToolViewModel)ToolModelFactory.Instance.GetToolModel("AutomatedIdentificationToolModel");
                var toolbar = (VmToolWithToolbar)ClassFactory.Instance.GetObject("AutomatedIdentificationToolbar");
                toolbar.ChangeToolModel(tool);
                var single = toolbar.ExtraItems.OfType<StartSingleExperimentVMCommand>().Single();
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
                    tool.SelectedTarget = drive;
                    Assert.Same(drive, tool.SelectedDrive);
                    tool.TreeList.OfType<WorkspaceTreeNodeModel>().Single(node => node.Target == drive).IsChecked = true;
                    Assert.Same(drive, Assert.Single(tool.Model.ExperimentSettings.BaseTargets));
                    tool.AddExpStepCommand.Execute(null);
                    tool.AutomatedIdentificationSettings.ExperimentType = ExperimentType.FastIdentification;
                    // The button's own setup follows the tool's model to its experiment type.
                    Assert.Equal("AutomatedIdentification_Identify", single.ToolTip);
                    Assert.True(single.Command.CanExecute(toolbar.ToolModel));
                    test(tool, drive, () => single.Command.Execute(toolbar.ToolModel));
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

        [Fact]
        public void AFastIdentificationRunOnTheDriveAddsItsPlantToTheExperiment()
        {
            WithFastIdentification((tool, drive, run) =>
            {
                var process = (AutomatedIdentificationExperimentProcessModel)tool.Model.ExperimentProcess;
                var completed = new ManualResetEventSlim();
                process.VelocityGeneralData.ExperimentCompletedEvent += (s, e) => completed.Set();

                run();

                Assert.True(completed.Wait(TimeSpan.FromSeconds(60)));
                // The stand-in's motor turns 1000 counts/s for each unit of current command.
                var plant = Assert.Single(process.VelocityGeneralData.VelocityPlantIdents);
                Assert.Equal(1000, plant.Data.Gain, 6);
            });
        }

        /// <summary>
        /// A drive that is no longer connected is refused before anything runs: the command hands
        /// "DeviceIsNotConnected" to the error service (whose window is WPF: under Mono it fails
        /// there, before it opens) and the experiment gets no plant.
        /// </summary>
        [Fact]
        public void ARunOnADisconnectedDriveIsRefused()
        {
            WithFastIdentification((tool, drive, run) =>
            {
                drive.Disconnect();

                var refused = Record.Exception(() => run());

                Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*\n[^\n]*ValidateDrive", refused.StackTrace);
                var process = (AutomatedIdentificationExperimentProcessModel)tool.Model.ExperimentProcess;
                Assert.False(process.SingleExperimentRunning);
                Assert.Empty(process.VelocityGeneralData.VelocityPlantIdents);
            });
        }
    }
}
