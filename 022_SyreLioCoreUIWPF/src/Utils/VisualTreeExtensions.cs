using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SyreLio.Core.UI.WPF.Utils;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// The visual tree searches of VisualHelper and VisualUtils as extension methods.
    /// </summary>
    public static class VisualTreeExtensions
    {
        /// <summary>
        /// The element itself or its nearest visual ancestor of type T; null when none.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject dependencyObject) where T : UIElement
        {
            return VisualHelper.FindVisualParent<T>(dependencyObject);
        }

        /// <summary>
        /// Every visual descendant of type T, depth first.
        /// </summary>
        public static List<T> GetChildOfType<T>(this DependencyObject dependencyObject) where T : DependencyObject
        {
            return VisualHelper.GetChildOfType<T>(dependencyObject);
        }

        /// <summary>
        /// The first visual descendant of type T, depth first; null when none.
        /// </summary>
        public static T GetVisualChild<T>(this DependencyObject referenceVisual) where T : Visual
        {
            return VisualUtils.GetVisualChild<T>(referenceVisual);
        }
    }
}
