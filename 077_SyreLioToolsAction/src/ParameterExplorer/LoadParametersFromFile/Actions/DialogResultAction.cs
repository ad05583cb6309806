/*
 * Trigger action for a WPF Window that, when the trigger fires, sets the window's DialogResult to
 * its own bindable DialogResult value, which defaults to false.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile.Actions
{
    public class DialogResultAction : TriggerAction<Window>
    {
        public static readonly DependencyProperty DialogResultProperty;

        static DialogResultAction()
        {
            DialogResultProperty = DependencyProperty.Register("DialogResult", typeof(bool), typeof(DialogResultAction), new UIPropertyMetadata(false));
        }

        public bool DialogResult
        {
            get { return (bool)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            // Setting Window.DialogResult closes a window that was opened with ShowDialog.
            AssociatedObject.DialogResult = DialogResult;
        }
    }
}
