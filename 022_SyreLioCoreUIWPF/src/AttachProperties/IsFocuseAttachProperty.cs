/*
 * Lets a bool attached property move keyboard focus from XAML or a binding. When the value turns
 * true, the change callback focuses the element itself or, if it can't take focus, the first
 * focusable element beneath it. A single static field remembers the last element set to true and
 * is shared by every element using the property. Setting the value to false clears that field.
 */
using System.Windows;
using System.Windows.Media;

namespace SyreLio.Core.UI.WPF.AttachProperties
{
    public class IsFocuseAttachProperty
    {
        public static readonly DependencyProperty IsFocusedProperty =
            DependencyProperty.RegisterAttached(
                "IsFocused",
                typeof(bool),
                typeof(IsFocuseAttachProperty),
                new UIPropertyMetadata(false, IsFocuseChanged));

        public static bool GetIsFocused(DependencyObject obj)
        {
            return (bool)obj.GetValue(IsFocusedProperty);
        }

        public static void SetIsFocused(DependencyObject obj, bool value)
        {
            obj.SetValue(IsFocusedProperty, value);
        }

        /// <summary>
        /// Last element whose value turned true; a focusable element equal to it is not focused
        /// again.
        /// </summary>
        private static UIElement el;
        private static void IsFocuseChanged(
            DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callback runs only when the value changes, so focusing again needs false and
            // then true.
            if ((bool)e.NewValue)
            {
                var uiElement = d as UIElement;
                if (uiElement.Focusable)
                {
                    if(uiElement != el)
                    {
                        uiElement.Focus();
                    }
                }
                else
                {
                    UIElement firstFocusableChild = GetFocusableChild(d);
                    if (firstFocusableChild != null)
                    {
                        firstFocusableChild.Focus();
                    }
                }
                el = uiElement;
            }
            else
            {
                el = null;
            }
        }

        /// <summary>
        /// Depth-first, pre-order search: a focusable child wins over its own descendants, and
        /// earlier children over later ones; returns null when nothing matches.
        /// </summary>
        private static UIElement GetFocusableChild(DependencyObject parent)
        {
            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);
            for (int i = 0; i < childrenCount; i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(parent, i);
                if (child != null)
                {
                    UIElement uiChild = child as UIElement;
                    if (uiChild != null && uiChild.Focusable)
                    {
                        return uiChild;
                    }
                    uiChild = GetFocusableChild(child);
                    if (uiChild != null)
                        return uiChild;
                }
            }
            return null;
        }
    }
}
