using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Input;
using DraleLix.Common.EASComponents.Recording;
using DriveStandIn;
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

namespace SyreLio.Tests.Recorder
{
    /// <summary>
    /// The recorder on a drive of the stand-in, from its recording tab: its trigger, edited in the
    /// trigger dialog's model, and its resolution. The tab's trigger button opens the dialog, a
    /// WPF window: the tests make its model as the button and the dialog do.
    /// </summary>
    public class DriveRecordingTests
    {
        [Fact]
        public void ARecordingStartsWhenThePositionRisesToTheLevelSavedInTheTriggerDialog()
        {
            OnTheDrive((drive, tool, tab) =>
            {
                // The position, rising to 500, with a quarter of the recording before it.
                var dialog = SaveTrigger(tool, 500, "25");
                Assert.True(dialog.IsCloseDialog);

                tab.StartRecordCommand.Execute(null);
                Assert.True(tool.IsInRecording);
                Thread.Sleep(100);
                Assert.True(tool.SelectedTarget.IsInRecordingMode);
                MoveTo1000(drive);
                Assert.True(SpinWait.SpinUntil(() => !tool.SelectedTarget.IsInRecordingMode, TimeSpan.FromSeconds(10)));
                Assert.True(tab.StartRecordCommand.CanExecute(null));

                var position = tool.DispData.ChartDataList[0].SignalDisplayDataList.Single().SignalData.DataCollection.GetYList();
                Assert.Equal(400, position.Count);
                Assert.Equal(100, position.FindIndex(p => p >= 500));
                Assert.True(position[0] > 0);
            });
        }

        /// <summary>
        /// Under regional settings with a decimal comma the level still reaches the drive with a
        /// point, and the recording starts where it is crossed.
        /// </summary>
        [Fact]
        public void ALevelWithDecimalsStartsTheRecordingUnderACommaCulture()
        {
            var culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                OnTheDrive((drive, tool, tab) =>
                {
                    SaveTrigger(tool, 499.5, "25");
                    tab.StartRecordCommand.Execute(null);
                    Thread.Sleep(100);
                    MoveTo1000(drive);
                    Assert.True(SpinWait.SpinUntil(() => !tool.SelectedTarget.IsInRecordingMode, TimeSpan.FromSeconds(10)));

                    var position = tool.DispData.ChartDataList[0].SignalDisplayDataList.Single().SignalData.DataCollection.GetYList();
                    Assert.Equal(100, position.FindIndex(p => p >= 499.5));
                });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        /// <summary>
        /// Nothing checks a level against its signal: one past what a position can hold is saved
        /// and sent as it is, the drive waits for it, and the tab's stop ends the recording with
        /// nothing recorded.
        /// </summary>
        [Fact]
        public void ALevelBeyondItsSignalIsKeptAndTheRecordingWaitsForItUntilStopped()
        {
            OnTheDrive((drive, tool, tab) =>
            {
                SaveTrigger(tool, 1e10, "0");
                Assert.Equal(1e10, tool.CurrentRecordingSetup.TriggerSetup.High);

                tab.StartRecordCommand.Execute(null);
                MoveTo1000(drive);
                Assert.True(SpinWait.SpinUntil(() => StandInDrive.ReadNumber(drive, "PX") == 1000, TimeSpan.FromSeconds(5)));
                Thread.Sleep(100);
                Assert.True(tool.SelectedTarget.IsInRecordingMode);

                tab.StopRecordCommand.Execute(null);
                Assert.False(tool.SelectedTarget.IsInRecordingMode);
                Assert.Equal(0, (int)StandInDrive.ReadNumber(drive, "SR") >> 16 & 3);
                Assert.Empty(tool.DispData.RecordingData.SignalDataList.Single().DataCollection.GetYList());
            });
        }

        /// <summary>
        /// The tab's resolution list selects the setup's gap (1, 2, 4, ... samples apart); its
        /// selection change adjusts the durations offered.
        /// </summary>
        [Fact]
        public void TheResolutionChosenOnTheTabSetsTheDurationsOffered()
        {
            OnTheDrive((drive, tool, tab) =>
            {
                var setup = tool.CurrentRecordingSetup;
                var durations = setup.AvailableDurationsList.ToList();
                Assert.Equal(0, setup.RecorderGapIndex);
                double duration = setup.RecordingDuration;

                setup.RecorderGapIndex = 2;
                // The same 400 samples, 4 times as far apart, last 4 times as long.
                Assert.Equal(duration * 4, setup.RecordingDuration, 9);

                // The command is typed by WPF's selection change, which the tests don't
                // reference: it is taken by its name, as the view's binding takes it.
                ((ICommand)tab.GetType().GetProperty("AdjustRecordTimeListCommand").GetValue(tab)).Execute(null);
                Assert.Equal(durations.Select(d => d * 4), setup.AvailableDurationsList);
            });
        }

        static T Action<T>(Type type) where T : class
        {
            return (T)ActionsRepository.Instance.GetIAction(type);
        }

        /// <summary>
        /// A drive of the stand-in selected in the recorder tool from the definitions, shown and
        /// active, whose view model (made as its view makes it) sets it up for the drive, and its
        /// recording tab, recording the position in chart 1 over 400 samples. The tool keeps the
        /// drive's setup beside the open workspace, a new one in the test's folder.
        /// </summary>
        static void OnTheDrive(Action<SingleAxisTargetModel, RecorderToolModel, RecordingRibbonViewModel> test)
        {
            Definitions.Load();
            string folder = StandInController.Folder("recording");
            StandInController.Open(folder);
            using (var listener = new DriveListener(0, "1"))
            {
                var drive = StandInDrive.Connect("Recorded", listener);
                var tool = (RecorderToolModel)ToolModelFactory.Instance.GetToolModel("RecorderToolModel");
                try
                {
                    new RecorderViewModel().ToolModel = tool;
                    tool.Visible = true;
                    tool.Activate();
                    tool.SelectedTarget = drive;
                    Assert.IsType<NGRecorderBL>(tool.RecorderBL);
                    var tab = RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).OfType<RecordingRibbonViewModel>().Single();
                    ((IToolRibbonTab)tab).ToolModel = tool;

                    var editor = new SignalsSetupEditorModel(tool);
                    Action<IActionBaseExt<SignalsSetupEditorBaseModel>>(typeof(InitializeSignalsSetupEditorAction)).Execute(editor);
                    editor.SignalsSetupList[0] = new List<SignalSetupBase> { editor.SignalMetaDataList.Values.Single(s => s.Name == "Position") };
                    Action<IActionBaseExt<SignalsSetupEditorModel>>(typeof(SaveSignalsSetupAction)).Execute(editor);
                    tool.CurrentRecordingSetup.RecordingLength = 400;
                    test(drive, tool, tab);
                }
                finally
                {
                    tool.Deactivate();
                    drive.Disconnect();
                    StandInController.Clear(folder);
                }
            }
        }

        /// <summary>
        /// The trigger dialog's model as the tab's trigger button makes it: the position chosen in
        /// its tree, rising to the level, the delay typed, saved.
        /// </summary>
        static TriggerEditViewModel SaveTrigger(RecorderToolModel tool, double level, string delay)
        {
            var model = new SignalsSetupEditorBaseModel(tool);
            Action<IActionBaseExt<SignalsSetupEditorBaseModel>>(typeof(InitializeSignalsSetupEditorAction)).Execute(model);
            var dialog = new TriggerEditViewModel(model);
            dialog.SignalMetaDataSelected = dialog.SignalMetaDataList.SelectMany(g => g.ChildrenCollectionView.Cast<object>()).OfType<SignalSetup>().Single(s => s.Name == "Position");
            dialog.SetSlopeTypeCommand.Execute(TriggerSlope.HIGH);
            dialog.SlopeLevel = level;
            dialog.Delay = delay;
            dialog.SaveTriggersCommand.Execute(null);
            return dialog;
        }

        static void MoveTo1000(SingleAxisTargetModel drive)
        {
            foreach (var command in new[] { "MO=1", "PA=1000", "BG" })
                StandInDrive.Read(drive, command);
        }
    }
}
