/*
 * Brings the parameter selected in a ProgramParametersViewModel into view in the control's
 * ParametersTree. Invoke finds the tree node whose Tag is that parameter and sets it as
 * SelectedItem, then queues a scroll, using FindVisualChild to reach the tree's ScrollViewer.
 */
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.GmasIEC61131Programming.Model;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System.Windows.Interactivity;

namespace SyreLio.GmasIEC61131Programming.ViewModel.Commands.Project
{
    public class ProgramParameterSelectAction : TriggerAction<ProgramParametersControl>
    {
        protected override void Invoke(object parameter)
        {
            var viewModel = AssociatedObject.ParametersTree.DataContext as ProgramParametersViewModel;
            if (viewModel == null || viewModel.SelectedParameter == null)
                return;

            // Searches the tree's item source for a TreeNode tagged with the selected parameter;
            // without a match the action stops and SelectedItem is left unchanged.
            var item = AssociatedObject.ParametersTree.Items.SourceCollection.OfType<TreeNode>().
                FirstOrDefault(n => n != null && n.Tag is ProgramParameter && (ProgramParameter)n.Tag == viewModel.SelectedParameter);
            if (item == null)
                return;

            viewModel.SelectedItem = item;

            //让grid滚动到相应的参数中  
            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Render, (Action)(() =>
            {
                // Deferred through the dispatcher at Render priority instead of running inside
                // Invoke; the node's index in Items is passed as the vertical offset.
                var scrollviewer = FindVisualChild<ScrollViewer>(this.AssociatedObject.ParametersTree);
                scrollviewer.ScrollToVerticalOffset(AssociatedObject.ParametersTree.Items.IndexOf(viewModel.SelectedItem));
            }));
        }

        public static T FindVisualChild<T>(DependencyObject depObj) where T : DependencyObject
        {
            if (depObj != null)
            {
                // Depth-first: each child is tested and then searched before its next sibling is
                // tried; null comes back when depObj is null or no descendant is a T.
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    DependencyObject child = VisualTreeHelper.GetChild(depObj, i);
                    if (child is T)
                    {
                        return (T)child;
                    }
                    T childOfChild = FindVisualChild<T>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }
    }
}
