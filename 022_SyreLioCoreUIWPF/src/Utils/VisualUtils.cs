/*
 * Visual-tree search helpers built on VisualTreeHelper. The child searches go depth-first in
 * pre-order, testing each child before its descendants and stopping at the first hit, except
 * FindVisualChildren, which lazily yields every match. FindParent walks upward instead. None of
 * them test the starting element itself.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreLio.Core.UI.WPF.Utils
{
    public static class VisualUtils
    {
        /// <summary>
        /// depth-first search for a visual child by name
        /// </summary>
        public static T FindVisualChildByName<T>(DependencyObject parent, string name) where T : DependencyObject
        {
            for (var i = 0; i < VisualTreeHelper.GetChildrenCount(parent); i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                var controlName = child.GetValue(FrameworkElement.NameProperty) as string;
                // A name match returns at once, and if that element is not a T the result is null:
                // a caller one level up then carries on with its next child, but at the top level
                // the whole call returns null.
                if (controlName == name)
                {
                    return child as T;
                }

                var result = FindVisualChildByName<T>(child, name);
                if (result != null)
                {
                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// depth-first search for a visual child of the given type
        /// </summary>
        public static T GetVisualChild<T>(DependencyObject referenceVisual) where T : Visual
        {
            // child keeps the last element examined and ends as null whenever no match is found,
            // because each recursive call returns either a T or null.
            Visual child = null;
            for (int childrenCount = VisualTreeHelper.GetChildrenCount(referenceVisual), i = 0; i < childrenCount; ++i)
            {
                child = VisualTreeHelper.GetChild(referenceVisual, i) as Visual;
                if (child != null && child is T)
                    break;
                else if (child != null)
                {
                    child = GetVisualChild<T>(child); // note recursive 
                    if (child != null && child is T)
                        break;
                }
            }

            return child as T;
        }

        /// <summary>
        /// finds all children of the given type, including indirect children
        /// </summary>
        public static IEnumerable<T> FindVisualChildren<T>(this DependencyObject depObj) where T : DependencyObject
        {
            // A null start yields nothing. Matching elements are still searched below, so nested
            // matches are yielded too, parent before child; the tree is read only as the sequence
            // is enumerated.
            if (depObj != null)
            {
                for (int i = 0; i < VisualTreeHelper.GetChildrenCount(depObj); i++)
                {
                    var child = VisualTreeHelper.GetChild(depObj, i);
                    if (child != null && child is T)
                    {
                        yield return (T) child;
                    }

                    foreach (T childOfChild in FindVisualChildren<T>(child))
                    {
                        yield return childOfChild;
                    }
                }
            }
        }

        /// <summary>
        /// Starts at the direct parent, so child itself is never returned even if it is a T;
        /// reaching the root returns null.
        /// </summary>
        public static T FindParent<T>(this DependencyObject child) where T : DependencyObject
        {
            //get parent item
            DependencyObject parentObject = VisualTreeHelper.GetParent(child);

            //we've reached the end of the tree
            if (parentObject == null)
                return null;

            //check if the parent matches the type we're looking for
            T parent = parentObject as T;
            if (parent != null)
                return parent;
            else
                return FindParent<T>(parentObject);
        }

        /// <summary>
        /// Depth-first search for visual child in parent
        /// </summary>
        public static T FindVisualChild<T>(DependencyObject obj) where T : DependencyObject
        {
            // Same search as GetVisualChild but for any DependencyObject T, returning the first
            // match in pre-order.
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                if (child != null && child is T)
                {
                    return (T)child;
                }

                T childOfChild = FindVisualChild<T>(child);
                if (childOfChild != null)
                {
                    return childOfChild;
                }
            }

            return null;
        }
    }
}
