/*
 * Extends the MVVM Light event-to-command trigger so that after the command runs it can also close
 * a bound window. Closing happens only when CloseWindow is true, its default, and Element is set.
 */
using System.Windows;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Core.UI.WPF
{
    public class CloseWindowAction : EventToCommand
    {
        public static readonly DependencyProperty ElementProperty = DependencyProperty.Register(
            "Element", typeof(Window), typeof(CloseWindowAction), new UIPropertyMetadata(null));

        public static readonly DependencyProperty CloseWindowProperty = DependencyProperty.Register(
            "CloseWindow", typeof(bool), typeof(CloseWindowAction), new UIPropertyMetadata(true));

        public Window Element
        {
            set { SetValue(ElementProperty, value); }
            get { return (Window)GetValue(ElementProperty); }
        }

        public bool CloseWindow
        {
            set { SetValue(CloseWindowProperty, value); }
            get { return (bool)GetValue(CloseWindowProperty); }
        }

        protected override void Invoke(object parameter)
        {
            // The base command runs before the window is closed, so it still sees the open window
            // and the original parameter.
            base.Invoke(parameter);
            if (CloseWindow && Element != null)
            {
                Element.Close();
            }
        }
    }
}
