/*
 * Opens a floating viewer window for the tool model passed as the command parameter. It flags the
 * model as a floating replication. It then builds a new FloatingToolModel and view model under a
 * "_Viewer" id, borrows a tool view for that id, links the window back onto the tool model, marks
 * the tool visible and shows the window. CanExecute always returns true.
 */
using System;
using System.Windows;
using System.Windows.Input;
using SyreLio.Controller.Action;
using SyreLio.Ribbons.ViewModel.FloatingTools;
using SyreLio.Settings.Model;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Properties;
using SyreLio.View.Tools;

namespace SyreLio.Ribbons.View.FloatingTools.Commands
{
    internal class CreateFloatingReplicationWindowCommand : ICommand
    {
        public static string CreateTargetGroupId = "CreateTargetGroup";
        private event EventHandler m_CanExecuteChanged;
        public IActionBase Action { get; set; }

        public bool CanExecute(object parameter)
        {
            return true;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as IToolModel;

            // A tool id of "X" gives "X_Viewer", so the view model and the borrowed view are keyed
            // apart from the tool's own id.
            string floatingId = toolModel.ID + "_Viewer";
            toolModel.IsFloatingReplication = true;

            FloatingToolModel floatingModel = new FloatingToolModel(toolModel.ID);
            var vm = new FloatingToolVM(floatingId, toolModel, floatingModel);
            FloatingToolWindow floatingWindow = new FloatingToolWindow()
            {
                DataContext = vm
            };

            // The title comes from the resource entry named "<ID>_Name".
            floatingWindow.Title = Resources.ResourceManager.GetString(toolModel.ID + "_Name");

            if (floatingModel.WindowState == WindowState.Maximized)
            {
                floatingWindow.WindowState = WindowState.Maximized;
            }

            floatingWindow.ToolView = ToolViewFactory.Instance.BorrowToolView(floatingId);
            // CreateFloatingWindowCommand.GetParentWindow later finds the window through
            // ToolModel.FloatingToolWindow.
            vm.ToolModel.FloatingToolWindow = floatingWindow;
            toolModel.Visible = true;
            floatingWindow.Show();
        }

        public event EventHandler CanExecuteChanged
        {
            add { m_CanExecuteChanged += value; }
            remove { m_CanExecuteChanged -= value; }
        }
    }
}
