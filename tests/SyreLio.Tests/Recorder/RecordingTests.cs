using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using DraleLix.Common.EASComponents.Recording;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Action.RecorderToolAction;
using SyreLio.Recorder.Action.RecordingAction;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Recorder.ViewModel;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tests.Tools;
using SyreLio.Tools.Model;
using Xunit;
using BufferMode = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.Tests.Recorder
{
    /// <summary>
    /// The recorder on the controller stand-in, driven as its view model (071) drives it. The file
    /// is saved and loaded as the save action does after its file dialog (SaveScopeAction opens a
    /// WinForms dialog first) and as a recording is opened by its path.
    /// </summary>
    public class RecordingTests
    {
        [Fact]
        public void TwoSignalsOfAnAxisAreRecordedWhileItMovesThenSavedAndLoadedBack()
        {
            Definitions.Load();
            string folder = StandInController.Folder("recording");
            RecorderToolModel tool = null;
            try
            {
                GMASNetworkTargetModel drive;
                tool = RecorderOnTheController(folder, out drive);
                var signals = tool.GmasAxes[drive].SignalSetups;

                // The signals editor: chart 1 shows the axis's actual and target positions.
                var editor = new SignalsSetupEditorModel(tool);
                Action<IActionBaseExt<SignalsSetupEditorBaseModel>>(typeof(InitializeSignalsSetupEditorAction)).Execute(editor);
                editor.SignalsSetupList[0] = signals.Cast<SignalSetupBase>().ToList();
                // Chart 2 shows the actual position too: it is recorded and saved once.
                editor.SignalsSetupList[1] = new[] { (SignalSetupBase)signals.First() }.ToList();
                Action<IActionBaseExt<SignalsSetupEditorModel>>(typeof(SaveSignalsSetupAction)).Execute(editor);
                tool.CurrentRecordingSetup.RecorderGapIndex = 1; // the tab's resolution: 2 ms on a cycle of 1000 µs
                Assert.DoesNotContain(0.0, tool.CurrentRecordingSetup.AvailableDurationsList);
                tool.CurrentRecordingSetup.RecordingLength = 400;

                int progress = 0;
                ((GmasRecorderBL)tool.RecorderBL).UpdateEvent += (step, total, current) => progress = current;
                var tab = RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).OfType<RecordingRibbonViewModel>().Single();
                ((IToolRibbonTab)tab).ToolModel = tool;
                tab.StartRecordCommand.Execute(null);
                Assert.True(tool.IsInRecording);

                // Once the first samples are in, the axis moves 100 further.
                var error = new GMAS_ERROR();
                double start;
                Assert.Equal(COMMAND_RESULT.COMMAND_OK, ((IGMASCommunication)tool.SelectedTarget.Communication).ReadParameterFromAxis(drive.Name, MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION, 0, out start, ref error));
                Assert.True(SpinWait.SpinUntil(() => progress > 0, TimeSpan.FromSeconds(5)));
                drive.Axis.PowerOn(BufferMode.MC_ABORTING_MODE);
                drive.Axis.MoveAbsolute(start + 100, BufferMode.MC_ABORTING_MODE);
                drive.Axis.PowerOff(BufferMode.MC_ABORTING_MODE);
                Assert.True(SpinWait.SpinUntil(() => !tool.SelectedTarget.IsInRecordingMode, TimeSpan.FromSeconds(10)));
                Assert.True(tab.StartRecordCommand.CanExecute(null));

                var shown = tool.DispData.ChartDataList[0].SignalDisplayDataList;
                Assert.Equal(signals.Select(s => s.Name), shown.Select(s => s.Name));
                var actual = shown[0].SignalData.DataCollection.GetYList();
                var target = shown[1].SignalData.DataCollection.GetYList();
                Assert.Equal(400, actual.Count);
                Assert.Equal(400, target.Count);
                Assert.Equal(start, actual.First());
                Assert.Equal(start + 100, actual.Last());
                Assert.Equal(start + 100, target.Last());
                var time = shown[0].SignalData.DataCollection.GetXList();
                Assert.Equal(tool.SelectedTarget.Parameters.CycleTime * 1e-6 * tool.CurrentRecordingSetup.TimeResolution, time[1] - time[0], 9);

                string file = Path.Combine(folder, "x.edv");
                Action<IActionBaseExt<RecorderToolModel>>(typeof(PrepareSaveScopeDataForEdvAction)).Execute(tool);
                var saved = tool.RecordingDataModelQueue.Dequeue();
                Assert.Single(saved.SignalsNameList.Values, name => name == shown[0].Name);
                Assert.True(new SaveRecording().Save(saved, file));
                var loaded = (RecorderToolModel)ToolModelFactory.Instance.GetToolModel("RecorderToolModel");
                new LoadScopeActionEx { ToolModel = loaded }.Execute(file);

                var read = loaded.DispData.ChartDataList[0].SignalDisplayDataList;
                Assert.Equal(shown.Select(s => s.Name), read.Select(s => s.Name));
                for (int i = 0; i < shown.Count; i++)
                    Assert.Equal(shown[i].SignalData.DataCollection.GetYList(), read[i].SignalData.DataCollection.GetYList());
                Assert.Equal(actual, loaded.DispData.ChartDataList[1].SignalDisplayDataList.Single().SignalData.DataCollection.GetYList());
            }
            finally
            {
                tool?.Deactivate();
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// The controller's recording set-up (its signals, resolution and length) saved as the
        /// recorder keeps it for its target and loaded back as it loads it for the current target:
        /// the signals are the target's again.
        /// </summary>
        [Fact]
        public void ASetupSavedForTheControllerIsLoadedBackWithItsSignals()
        {
            Definitions.Load();
            string folder = StandInController.Folder("recording");
            RecorderToolModel tool = null;
            try
            {
                GMASNetworkTargetModel drive;
                tool = RecorderOnTheController(folder, out drive);
                var editor = new SignalsSetupEditorModel(tool);
                Action<IActionBaseExt<SignalsSetupEditorBaseModel>>(typeof(InitializeSignalsSetupEditorAction)).Execute(editor);
                editor.SignalsSetupList[0] = tool.GmasAxes[drive].SignalSetups.Cast<SignalSetupBase>().ToList();
                Action<IActionBaseExt<SignalsSetupEditorModel>>(typeof(SaveSignalsSetupAction)).Execute(editor);
                tool.CurrentRecordingSetup.RecorderGapIndex = 1;
                tool.CurrentRecordingSetup.RecordingLength = 400;
                var signals = tool.CurrentRecordingSetup.SignalData.SelectMany(chart => chart.Value).Select(s => s.Name).ToList();
                Assert.Equal(2, signals.Count);

                Action<IActionBaseExt<RecordingSetup>>(typeof(SaveRecordingSetupForCurrentTarget)).Execute(tool.CurrentRecordingSetup);
                Action<IActionBaseExt<RecorderToolModel>>(typeof(LoadRecordingSetupForCurrentTarget)).Execute(tool);

                Assert.Equal(400, tool.CurrentRecordingSetup.RecordingLength);
                Assert.Equal(signals, tool.CurrentRecordingSetup.SignalData.SelectMany(chart => chart.Value).Select(s => s.Name));
            }
            finally
            {
                tool?.Deactivate();
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// With no signal chosen the recording does not start and the action hands the code
        /// "recordingEmptySignalList" to the error service, whose message window is WPF: under Mono
        /// it fails there, before it opens.
        /// </summary>
        [Fact]
        public void StartingWithNoSignalChosenShowsTheEmptySignalListMessage()
        {
            Definitions.Load();
            string folder = StandInController.Folder("recording");
            RecorderToolModel tool = null;
            try
            {
                GMASNetworkTargetModel drive;
                tool = RecorderOnTheController(folder, out drive);

                var refused = Record.Exception(() => Action<IActionBaseExt<IRecorderBL>>(typeof(StartRecordingAction)).Execute(tool.RecorderBL));

                Assert.Matches(@"ErrorDispatchingService\.ShowErrorMessage[^\n]*codeID[^\n]*\n[^\n]*StartRecordingAction\.Execute", refused.StackTrace);
                Assert.False(tool.SelectedTarget.IsInRecordingMode);
                Assert.False(tool.IsInRecording);
            }
            finally
            {
                tool?.Deactivate();
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// An X axis signal dropped on a chart that shows no signal of its own: the other chart's
        /// signal is recorded and the recording ends without an error.
        /// </summary>
        [Fact]
        public void AnXAxisSignalOnAChartWithoutSignalsLetsTheRecordingEndWell()
        {
            Definitions.Load();
            string folder = StandInController.Folder("recording");
            RecorderToolModel tool = null;
            try
            {
                GMASNetworkTargetModel drive;
                tool = RecorderOnTheController(folder, out drive);
                var signals = tool.GmasAxes[drive].SignalSetups;
                var editor = new SignalsSetupEditorModel(tool);
                Action<IActionBaseExt<SignalsSetupEditorBaseModel>>(typeof(InitializeSignalsSetupEditorAction)).Execute(editor);
                editor.SignalsSetupList[0] = new[] { (SignalSetupBase)signals.First() }.ToList();
                editor.XAxisSignals[1] = signals.Last();
                Action<IActionBaseExt<SignalsSetupEditorModel>>(typeof(SaveSignalsSetupAction)).Execute(editor);
                tool.CurrentRecordingSetup.RecorderGapIndex = 1;
                tool.CurrentRecordingSetup.RecordingLength = 400;

                var steps = new List<MaestroRecordStep>();
                ((GmasRecorderBL)tool.RecorderBL).UpdateEvent += (step, total, current) => { lock (steps) steps.Add(step); };
                var tab = RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).OfType<RecordingRibbonViewModel>().Single();
                ((IToolRibbonTab)tab).ToolModel = tool;
                tab.StartRecordCommand.Execute(null);
                Assert.True(SpinWait.SpinUntil(() => !tool.SelectedTarget.IsInRecordingMode, TimeSpan.FromSeconds(10)));

                lock (steps) Assert.DoesNotContain(MaestroRecordStep.MAESTRO_RECORD_ERROR, steps);
                Assert.Equal(400, tool.DispData.ChartDataList[0].SignalDisplayDataList.Single().SignalData.DataCollection.GetYList().Count);
            }
            finally
            {
                tool?.Deactivate();
                StandInController.Clear(folder);
            }
        }

        static T Action<T>(Type type) where T : class
        {
            return (T)ActionsRepository.Instance.GetIAction(type);
        }

        /// <summary>
        /// A connected controller with one axis, selected in the recorder tool from the definitions,
        /// shown and active, whose view model (made as its view makes it) sets it up for the
        /// controller.
        /// </summary>
        static RecorderToolModel RecorderOnTheController(string folder, out GMASNetworkTargetModel drive)
        {
            var controller = StandInController.Add(folder, out drive);
            controller.Parameters.CycleTime = 1000; // as the System Configuration properties panel gives an EtherCAT controller
            StandInController.Connect(controller);
            StandInController.ToOperationMode(controller);

            var tool = (RecorderToolModel)ToolModelFactory.Instance.GetToolModel("RecorderToolModel");
            new RecorderViewModel().ToolModel = tool;
            tool.Visible = true;
            tool.Activate();
            tool.SelectedTarget = controller;
            Assert.IsType<GmasRecorderBL>(tool.RecorderBL);
            return tool;
        }
    }
}
