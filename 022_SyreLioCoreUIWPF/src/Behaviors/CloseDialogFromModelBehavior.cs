/*
 * Lets a view model close a window through a bound bool: when CloseTrigger changes to true, the
 * attached Window is closed, and a change to false does nothing.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
    public class CloseDialogFromModelBehavior : Behavior<Window>
    {
        public static readonly DependencyProperty CloseTriggerProperty = DependencyProperty.Register(
             "CloseTrigger", typeof(bool), typeof(CloseDialogFromModelBehavior), new PropertyMetadata(false,
                                                                                                           OnCloseTriggerChanged));

        public bool CloseTrigger
        {
            get { return (bool)GetValue(CloseTriggerProperty); }
            set { SetValue(CloseTriggerProperty, value); }
        }

        /// <summary>
        /// The callback runs only on an actual change, so setting true twice in a row reaches Close
        /// once; the value must return to false before another true counts.
        /// </summary>
        private static void OnCloseTriggerChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CloseDialogFromModelBehavior behavior = d as CloseDialogFromModelBehavior;
            if (behavior != null)
                behavior.OnCloseTriggerChanged();
        }

        void OnCloseTriggerChanged()
        {
            if (CloseTrigger)
                AssociatedObject.Close();
        }
    }
}
