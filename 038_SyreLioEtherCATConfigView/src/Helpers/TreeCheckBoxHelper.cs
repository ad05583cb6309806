using System;
using System.Windows;
using System.Windows.Controls;


using SyreLio.EtherCATConfig.Model;
using SyreLio.EtherCATConfig.ViewModel;
using SyreLio.EtherCATConfig.ViewModel.EtherCATTree;
using SyreLio.Controls.ViewModel;

namespace SyreLio.EtherCATConfig.View.Helpers
{
    /// <summary>
    /// Attached to each CheckBox in the tree so that a leaf's own check change can push a combined
    /// state up to its parent node.
    /// </summary>
    public static class TreeCheckBoxHelper
    {
        public static readonly DependencyProperty IsCheckedProperty = DependencyProperty.RegisterAttached("IsChecked", typeof(System.Nullable<bool>), typeof(TreeCheckBoxHelper),
            new UIPropertyMetadata(null,
                new PropertyChangedCallback(OnIsCheckedChanged)));

        public static System.Nullable<bool> GetIsChecked(DependencyObject obj)
        {
            return (System.Nullable<bool>)obj.GetValue(IsCheckedProperty);
        }

        public static void SetIsChecked(DependencyObject obj, System.Nullable<bool> value)
        {
            obj.SetValue(IsCheckedProperty, value);
        }


        private static void OnIsCheckedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The node is read from the CheckBox's DataContext, so the property must sit on a
            // CheckBox bound to a quick-settings node.
            EtherCATQuickSettingsTreeNodeModel node = (d as CheckBox).DataContext as EtherCATQuickSettingsTreeNodeModel;

            // if this node is not changed by its parent check if need to update the parent's to be the same as this one.
            if (!node.IsChangedByParent)
            {
                // if this node doesn't have children
                if (node.Children == null || node.Children.Count == 0)
                {
                    // The parent gets the state shared by all its children,
                    // or the indeterminate state (null) if the children differ.
                    EtherCATQuickSettingsTreeNodeModel parent = node.Parent as EtherCATQuickSettingsTreeNodeModel;
                    // Stays false only if the parent has no children; otherwise the first child
                    // overwrites it.
                    System.Nullable<bool> st = false;

                    for (int i = 0; i < parent.Children.Count; i++)
                    {
                        System.Nullable<bool> chk = (parent.Children[i] as EtherCATQuickSettingsTreeNodeModel).IsChecked;

                        // The first child seeds the shared state; every later child is compared
                        // against it.
                        if (i == 0)
                        {
                            st = chk;
                            continue;
                        }

                        // Nullable comparison: an indeterminate (null) child differs from true or
                        // false, so it also makes the parent indeterminate.
                        if (st != chk)
                        {
                            // Any mismatch settles the answer, so the remaining children need not
                            // be read.
                            st = null;
                            break;
                        }
                    }
                    parent.IsChecked = st;
                }
            }

        }
    }
}
