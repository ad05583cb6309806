/*
 * Trigger action for a Window that carries a bindable DialogResult flag. The flag is registered as
 * a dependency property with false as its default, so XAML can set or bind it.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace SyreLio.Tuner.View.Actions
{
    public class DialogResultAction : TriggerAction<Window>
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool), typeof(DialogResultAction), new UIPropertyMetadata(false));

        public bool DialogResult
        {
            get
            {
                return (bool)GetValue(DialogResultProperty);
            }
            set
            {
                SetValue(DialogResultProperty, value);
            }
        }

        protected override void Invoke(object parameter)
        {
        }
    }
}
