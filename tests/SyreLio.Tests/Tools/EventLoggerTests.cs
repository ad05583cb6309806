using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using SyreLio.Activity.Model;
using SyreLio.Controller.Action;
using SyreLio.GMASEventLogger.Model;
using SyreLio.GMASEventLogger.Model.Data;
using SyreLio.GMASEventLogger.ViewModel;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using Xunit;
using BufferMode = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.Tests.Tools
{
    /// <summary>
    /// The event logger's receiver, the one its tool model holds, on the controller stand-in. The
    /// tool model fills its table on WPF's dispatcher, which Mono lacks, so the tests read what is
    /// logged from the receiver; the filter dialog's view model is WPF and can't be made under
    /// Mono: the dialog's Save is followed as it is written.
    /// </summary>
    public class EventLoggerTests
    {
        [Fact]
        public void TheControllerToolsOfferTheEventLoggerWhoseTabStartsLogging()
        {
            Definitions.Load();
            var toolset = ActivityModelRepository.Instance[typeof(GmasSetupAndMotionActivityModel)].GetToolsets().First(t => t.Name == "GmasMultiAxesMotion");
            Assert.Contains("MaestroEventLoggerToolModel", toolset.AvailableTools);
            string folder = StandInController.Folder("events");
            var tool = (MaestroEventLoggerToolModel)ToolModelFactory.Instance.GetToolModel("MaestroEventLoggerToolModel");
            var ribbon = (MaestroEventLoggerRibbonVM)RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).Single();
            // The settings trace the events (their default, so Activate asks nothing), here into the test's folder.
            var settings = (MaestroEventLoggerToolSettingsModel)tool.SettingsModel;
            settings.IsTraceMaestroEvents = true;
            settings.TraceFilePath = Path.Combine(folder, "Maestro Events.mev");
            MaestroEventLoggerToolModel opened = null;
            try
            {
                var controller = StandInController.Add(folder);

                // As the ribbon container hands the tab its tool; then the tab's Activate button.
                ((IToolRibbonTab)ribbon).ToolModel = tool;
                Assert.True(ribbon.ActivateCommand.CanExecute(null));
                ribbon.ActivateCommand.Execute(null);
                Assert.True(tool.LogActivate);
                StandInController.Connect(controller);

                // The controller's connection (event 51) is logged.
                Assert.Contains(MaestroEventLoggerToolModel.EventReceiver.EventList, e => e.EventId == 51 && e.GmasName == controller.Name);

                // A tool opened now shows the log so far; its tab's search back with no row
                // selected goes round from the end and finds the row.
                opened = (MaestroEventLoggerToolModel)ToolModelFactory.Instance.GetToolModel("MaestroEventLoggerToolModel");
                var openedRibbon = (MaestroEventLoggerRibbonVM)RibbonExRepository.Instance.GetRibbonsByToolID(opened.ID).Single();
                ((IToolRibbonTab)openedRibbon).ToolModel = opened;
                opened.SelectedIndex = -1;
                openedRibbon.SearchText = controller.Name;
                openedRibbon.PrevCommand.Execute(null);
                Assert.Equal(controller.Name, opened.TableEventLoggerLineCollectionView.Cast<MaestroEventData>().ElementAt(opened.SelectedIndex).GmasName);
            }
            finally
            {
                ribbon.DeactivateCommand.Execute(null);
                tool.Deactivate();
                opened?.Deactivate();
                settings.TraceFilePath = null;
                StandInController.Clear(folder);
            }
        }

        [Fact]
        public void ControllerEventsReachTheLoggerFilteredAsTheFilterDialogSetsThem()
        {
            Definitions.Load();
            string folder = StandInController.Folder("events");
            // The logger starts from its default filters, with none saved.
            string saved = Path.Combine(Path.GetDirectoryName(ProgramDataFolder.Personalities), "EventLogger.xml");
            File.Delete(saved);
            var receiver = new MaestroEventReceiver();
            var settings = (MaestroEventLoggerToolSettingsModel)receiver.SettingsModel;
            try
            {
                GMASNetworkTargetModel drive;
                var controller = StandInController.Add(folder, out drive);

                settings.IsTraceMaestroEvents = false;
                var handedOn = new List<int>();
                receiver.EventReceivedEvent += (s, e) => { lock (handedOn) handedOn.Add(((MaestroEventDataEventArgs)e).Data.EventId); };
                receiver.LogActivate = true;
                StandInController.Connect(controller);

                // The settings ask the controller for motion ended (6) and home ended (11) events;
                // the logger's own filters start with motion ended hidden.
                foreach (var line in settings.EventFiltersLineList.Where(l => l.NumberEvent == 6 || l.NumberEvent == 11))
                    line.SelectEvent = true;
                settings.OnSettingsSaved();
                drive.Axis.PowerOn(BufferMode.MC_ABORTING_MODE);
                drive.Axis.HomeDS402();
                drive.Axis.MoveAbsolute(100, BufferMode.MC_ABORTING_MODE);
                Assert.Equal(new[] { 51, 11 }, receiver.EventList.Select(e => e.EventId));

                // Motion ended shown, as the filter dialog's Save hands its edited copy over.
                var filters = (EventFiltersModel)receiver.EventFiltersModel.Clone();
                filters.EventFilters[6].SelectEvent = true;
                receiver.EventFiltersModel = filters;
                receiver.SaveEventLoggerList();
                drive.Axis.MoveAbsolute(200, BufferMode.MC_ABORTING_MODE);
                drive.Axis.PowerOff(BufferMode.MC_ABORTING_MODE);

                var events = receiver.EventList;
                Assert.Equal(new[] { 51, 11, 6 }, events.Select(e => e.EventId));
                Assert.Equal(new[] { controller.Name }, events.Select(e => e.GmasName).Distinct());
                Assert.Equal(drive.Name, events[2].AxisName);
                Assert.True(SpinWait.SpinUntil(() => { lock (handedOn) return handedOn.Count == 3; }, TimeSpan.FromSeconds(5)));
                Assert.Equal(new[] { 51, 11, 6 }, handedOn);
                // The dialog's filters were saved: a logger started later reads them.
                Assert.True(new MaestroEventReceiver().EventFiltersModel.EventFilters[6].SelectEvent);
            }
            finally
            {
                receiver.LogActivate = false;
                settings.CreateEventFilters();
                File.Delete(saved);
                StandInController.Clear(folder);
            }
        }

        /// <summary>
        /// The tab's colours button asks the tool's view to open the colours dialog, a WPF window:
        /// the test makes the dialog's model as the view does.
        /// </summary>
        [Fact]
        public void ACategorysColourChangedInTheColoursDialogIsTheLoggersAndIsKept()
        {
            Definitions.Load();
            string saved = Path.Combine(Path.GetDirectoryName(ProgramDataFolder.Personalities), "EventLogger.xml");
            File.Delete(saved);
            var tool = (MaestroEventLoggerToolModel)ToolModelFactory.Instance.GetToolModel("MaestroEventLoggerToolModel");
            var ribbon = (MaestroEventLoggerRibbonVM)RibbonExRepository.Instance.GetRibbonsByToolID(tool.ID).Single();
            ((IToolRibbonTab)ribbon).ToolModel = tool;
            ColorDialogViewModel dialog = null;
            tool.ConfigureColorsDialogEvent += (sender, e) => dialog = new ColorDialogViewModel();
            var colours = MaestroEventLoggerToolModel.EventReceiver.ColorsModel;
            try
            {
                ribbon.ConfigureColorsCommand.Execute(null);

                // The log is coloured by category; the dialog edits a copy until it is saved.
                Assert.True(dialog.SetCategoryColor);
                dialog.ColorTree.Children.Single().Single(c => c.Name == "Motion").Value = "#FF102030";
                Assert.Equal("#FF8593CA", colours.GetColor(null, "Motion"));
                dialog.SaveCommand.Execute(null);

                Assert.Equal("#FF102030", MaestroEventLoggerToolModel.EventReceiver.ColorsModel.GetColor(null, "Motion"));
                Assert.Equal("#FF102030", new MaestroEventReceiver().ColorsModel.GetColor(null, "Motion"));
            }
            finally
            {
                MaestroEventLoggerToolModel.EventReceiver.ColorsModel = colours;
                tool.Deactivate();
                File.Delete(saved);
            }
        }
    }
}
