using System;
using System.Collections.Generic;
using SyreLio.Activity.Action;
using SyreLio.Activity.Model;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using Xunit;

namespace SyreLio.Tests.Start
{
    /// <summary>
    /// The main window's activity buttons run each activity's selection action (001) from the
    /// actions repository, as the start runs the one the settings name.
    /// </summary>
    public class ActivitySelectionTests
    {
        /// <summary>
        /// The start's map of activity to selection action (SyreLio/App.xaml.cs, a WPF application
        /// that can't load under Mono).
        /// </summary>
        private static readonly Dictionary<Type, Type> SelectionActions = new Dictionary<Type, Type>
        {
            { typeof(SystemConfigActivityModel), typeof(SystemConfigurationActivitySelectionAction) },
            { typeof(DriveSetupAndMotionActivityModel), typeof(DriveSetupAndMotionActivitySelectionAction) },
            { typeof(DriveProgrammingActivityModel), typeof(DriveProgrammingSelectionAction) },
            { typeof(GmasSetupAndMotionActivityModel), typeof(GmasSetupAndMotionActivitySelectionAction) },
            { typeof(GmasProgrammingActivityModel), typeof(GmasProgrammingActivitySelectionAction) }
        };

        [Fact]
        public void EachActivitysSelectionActionMakesItCurrentWithItsToolsets()
        {
            Definitions.Load();
            // The start's settings step gives each activity its current toolset, the first where
            // the settings name none.
            foreach (var activityType in ActivityModelRepository.Instance.ActivitiesTypes)
            {
                var activity = ActivityModelRepository.Instance[activityType];
                if (activity.CurrentToolset == null)
                    activity.CurrentToolset = activity.GetToolsets()[0];
            }

            IActivityModel previous = null;
            foreach (var activityType in ActivityModelRepository.Instance.ActivitiesTypes)
            {
                ActionsRepository.Instance.GetIAction(SelectionActions[activityType]).Execute();

                IActivityModel current = MainModel.Instance.CurrentActivity;
                Assert.IsType(activityType, current);
                Assert.Same(ActivityModelRepository.Instance[activityType], current);
                Assert.NotEmpty(current.GetToolsets());
                Assert.Contains(current.CurrentToolset, current.GetToolsets());
                Assert.True(current.CurrentToolset.IsActive);
                if (previous != null)
                    Assert.False(previous.CurrentToolset.IsActive);
                Assert.Equal(activityType.Name, EASApplicationContext.Instance.CurrentSettingsModel.ActivityType);
                previous = current;
            }
        }
    }
}
