using System;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Activity.Model;
using SyreLio.Controller.Action;
using SyreLio.Core.Model.Properties;
using SyreLio.Ribbons.ViewModel;
using SyreLio.View.Toolset;

namespace SyreLio
{
    /// <summary>
    /// The main window: a button for each activity, the ribbon, and the toolset view of the current
    /// activity. F1 anywhere in it opens the help of the focused tool.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Built after the object definitions, the factories and the settings are loaded: the ribbon's
        /// view model and the toolset view read them as they are made.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            // In the order the activities are offered, each named by its status text; a click runs
            // the activity's selection action.
            foreach (Type activityType in ActivityModelRepository.Instance.ActivitiesTypes)
            {
                Type selection = App.ActivitySelectionActions[activityType.Name];
                var button = new Button { Content = StatusModelResources.ResourceManager.GetString(activityType.Name) };
                button.Click += (sender, e) => ActionsRepository.Instance.GetIAction(selection).Execute();
                activities.Children.Add(button);
            }
            ribbon.DataContext = new MainRibbonContainerVM();
            // The toolset view sets its own data context.
            toolset.Content = new ToolsetView(null);
        }
    }
}
