/*
 * Picks the template for a tree-grid cell: data-unit rows get one resource and every other tree
 * node the header resource, looked up from the container.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Tools.Model;

namespace SyreLio.View.Tools
{
    public class NameDataTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            FrameworkElement frameworkElement = container as FrameworkElement;
           
            if (frameworkElement != null && item != null && item is TreeNode)
            {
                 var treeNode = item as TreeNode;
                 // Any other Tag, null included, takes the header template; FindResource throws if
                 // the key cannot be found.
                 if (treeNode.Tag is IDataUnit)
                        return frameworkElement.FindResource("dataunitTemplate") as DataTemplate;
                 else
                     return frameworkElement.FindResource("headerTemplate") as DataTemplate;
            }
            return null;
        }
    }
}
