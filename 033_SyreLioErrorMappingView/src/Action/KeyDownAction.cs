/*
 * Maps key presses in an EditItems window to its edit view model: Return runs ApplyCommand, Escape
 * runs CancelCommand, and other keys are ignored. The parameter must be KeyEventArgs.
 */
using SyreLio.ErrorMapping.View.Editing;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.ErrorMapping.View.Action
{
    public class KeyDownAction : TriggerAction<EditItems>
    {
        protected override void Invoke(object parameter)
        {
            KeyEventArgs args = parameter as KeyEventArgs;
            if (args.Key == Key.Return)
            {
                AssociatedObject.edit.ApplyCommand.Execute(null);
            }
            else if (args.Key == Key.Escape)
            {
                AssociatedObject.edit.CancelCommand.Execute(null);
            }
        }
    }
}
