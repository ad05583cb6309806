/*
 * Lets a WPF trigger set the DialogResult of the window it is attached to, using a bindable value
 * that defaults to false. Setting DialogResult on a window opened with ShowDialog closes that
 * window.
 */
using System.Windows;
using System.Windows.Interactivity;
namespace SyreLio.Core.Controls.Workspace.WPF.Actions
{
    public class DialogResultAction : TriggerAction<Window>
    {
        public static readonly DependencyProperty DialogResultProperty =
            DependencyProperty.Register("DialogResult", typeof(bool), typeof(DialogResultAction), 
            new UIPropertyMetadata(false));

        public bool DialogResult
        {
            get { return (bool)GetValue(DialogResultProperty); }
            set { SetValue(DialogResultProperty, value); }
        }

        protected override void Invoke(object parameter)
        {
            AssociatedObject.DialogResult = DialogResult;
        }
    }
}
