using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Activity.Action;
using SyreLio.Activity.Model;
using SyreLio.Controller.Action;
using SyreLio.Main.Model;
using SyreLio.Core.Base;
using SyreLio.Ribbons.ViewModel;
using SyreLio.Ribbons.ViewModel.RibbonTabs;
using SyreLio.View.Main.Actions;
using Xunit;

namespace SyreLio.Tests.Start
{
    /// <summary>
    /// The main window's ribbon (SyreLio/MainWindow.xaml.cs makes MainRibbonContainerVM after the
    /// start's steps) follows each activity its button makes current.
    /// </summary>
    public class MainRibbonTests
    {
        [Fact]
        public void EachActivityMadeCurrentShowsItsToolsTabsWithAtMostOneViewsTab()
        {
            // The container follows the current activity for as long as the program runs: it is
            // made in a domain of its own, so that the other tests' activity switches don't reach it.
            var domain = AppDomain.CreateDomain("MainWindow", null, AppDomain.CurrentDomain.SetupInformation);
            try
            {
                domain.DoCallBack(MakeEachActivityCurrentWithTheMainRibbon);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void MakeEachActivityCurrentWithTheMainRibbon()
        {
            // The start's steps (SyreLio/App.xaml.cs) before the main window. Its settings step
            // reads the screen through WPF, which Mono lacks: it gives each activity its current
            // toolset, the first where the settings name none.
            Definitions.Load();
            foreach (Type activityType in ActivityModelRepository.Instance.ActivitiesTypes)
            {
                var activity = ActivityModelRepository.Instance[activityType];
                if (activity.CurrentToolset == null)
                    activity.CurrentToolset = activity.GetToolsets()[0];
            }
            ActionsRepository.Instance.GetIAction(typeof(LoadTerminalCommands)).Execute();
            var container = new MainRibbonContainerVM();

            foreach (Type selection in new[] { typeof(GmasSetupAndMotionActivitySelectionAction), typeof(SystemConfigurationActivitySelectionAction) })
            {
                ActionsRepository.Instance.GetIAction(selection).Execute();

                // The Views tab is shown once where the toolset offers tools to show.
                var toolset = MainModel.Instance.CurrentActivity.CurrentToolset;
                Assert.Equal(toolset.AvailableTools.Count > 0 ? 1 : 0, container.VisibleRibbons.OfType<ViewsRibbonViewModel>().Count());
                var ribbonTypesByToolID = (IDictionary<string, List<Type>>)ClassFactory.Instance.GetObject("RibbonTypesByToolID");
                List<Type> ribbonTypes;
                foreach (var tool in toolset.Tools)
                    if (ribbonTypesByToolID.TryGetValue(tool.ID, out ribbonTypes))
                        foreach (var ribbonType in ribbonTypes)
                            Assert.Contains(container.VisibleRibbons, shown => shown.GetType() == ribbonType);
            }
        }
    }
}
