/*
 * Moves keyboard focus to the next element downward when Enter is released, so the current element
 * loses focus. On a ComboBox, releasing any key also closes its drop-down.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.Recorder.View.Behaviors
{
    /// <summary>
    /// When Enter buttone is pressed for itemsControl with EditableTextBlock items it's focus is lost.
    /// </summary>
    public class LoseFocusOnEnterKeyPressBehavior : Behavior<UIElement>
    {
        protected override void OnAttached()
        {
            AssociatedObject.KeyUp += AssociatedObject_KeyUp;
            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.KeyUp -= AssociatedObject_KeyUp;
            base.OnDetaching();
        }

        void AssociatedObject_KeyUp(object sender, KeyEventArgs e)
        {
            // This check runs for every key, not only Enter, so any key release on a ComboBox
            // closes its list.
            if (sender is ComboBox)
            {
                (sender as ComboBox).IsDropDownOpen = false;
            }

            if (e.Key == Key.Return)
            {
                // Down traversal asks WPF for the next focusable element below this one.
                TraversalRequest tRequest = new TraversalRequest(FocusNavigationDirection.Down);
                AssociatedObject.MoveFocus(tRequest);
            }

        }
    }
}
