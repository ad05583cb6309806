using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows;
using SyreLio.Activity.Action;
using SyreLio.Activity.Model;
using SyreLio.ClassRepository;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Tools.Model;
using SyreLio.View.Main.Actions;
using SyreLio.View.Tools;
using SyreLio.Workspace.Action.ErrorHandling;

namespace SyreLio
{
    /// <summary>
    /// The program's start: loads the object definitions that ship beside it, the settings, and the
    /// main window, and closes through the closing actions.
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// The action that makes each activity current, by the activity's class name (the name the
        /// settings keep): the start runs the one the settings name, the main window's activity
        /// buttons run the others.
        /// </summary>
        internal static readonly Dictionary<string, Type> ActivitySelectionActions = new Dictionary<string, Type>
        {
            { typeof(SystemConfigActivityModel).Name, typeof(SystemConfigurationActivitySelectionAction) },
            { typeof(DriveSetupAndMotionActivityModel).Name, typeof(DriveSetupAndMotionActivitySelectionAction) },
            { typeof(DriveProgrammingActivityModel).Name, typeof(DriveProgrammingSelectionAction) },
            { typeof(GmasSetupAndMotionActivityModel).Name, typeof(GmasSetupAndMotionActivitySelectionAction) },
            { typeof(GmasProgrammingActivityModel).Name, typeof(GmasProgrammingActivitySelectionAction) }
        };

        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);

            ApplicationRepository.Init("services.xml");
            ToolModelFactory.Initialize(ApplicationRepository.ApplicationContext);
            ToolViewFactory.Initialize(ApplicationRepository.ApplicationContext);

            // Each activity and its toolsets exist before the settings load, since a toolset takes
            // its saved perspective from settings set after it is made.
            foreach (Type activityType in ActivityModelRepository.Instance.ActivitiesTypes)
            {
                IActivityModel activity = ActivityModelRepository.Instance[activityType];
            }
            ActionsRepository.Instance.GetIAction(typeof(DeserilizeSettingsModelAction)).Execute();
            ActionsRepository.Instance.GetIAction(typeof(LoadTerminalCommands)).Execute();
            // The connected drives' status registers are read while the settings enable it.
            SRReading.GetInstance();

            var window = new MainWindow();
            MainWindowHolder.Instance.MainWindow = window;
            MainWindow = window;
            window.Closing += MainWindow_Closing;
            window.Closed += MainWindow_Closed;

            // The activity the settings name (the last one used, else the default) becomes current.
            Type selection;
            if (ActivitySelectionActions.TryGetValue(EASApplicationContext.Instance.CurrentSettingsModel.ActivityType, out selection))
            {
                ActionsRepository.Instance.GetIAction(selection).Execute();
            }

            window.Show();
        }

        /// <summary>
        /// The closing action may cancel the close (unsaved files, a tool that can't stop); it saves
        /// the workspace and the settings.
        /// </summary>
        private void MainWindow_Closing(object sender, CancelEventArgs e)
        {
            var closing = (IActionBaseExt<Tuple<CancelEventArgs>>)ActionsRepository.Instance.GetIAction(typeof(EASAppClosingAction));
            closing.Execute(Tuple.Create(e));
        }

        private void MainWindow_Closed(object sender, EventArgs e)
        {
            ActionsRepository.Instance.GetIAction(typeof(EASAppFinalCloseAction)).Execute();
        }
    }
}
