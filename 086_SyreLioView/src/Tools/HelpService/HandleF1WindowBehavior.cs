/*
 * Attaches to a WPF element and sends each F1 key press on it to HelpUtil.HandleF1Key, which finds
 * a help key and opens the help dialog.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.View.Tools.HelpService
{
    public class HandleF1WindowBehavior : Behavior<System.Windows.FrameworkElement>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            // The handler is removed again in OnDetaching, so a detached behavior stops reacting
            // to keys.
            this.AssociatedObject.KeyDown += new KeyEventHandler(AssociatedObject_KeyDown);
        }

        protected override void OnDetaching()
        {
            this.AssociatedObject.KeyDown -= new KeyEventHandler(AssociatedObject_KeyDown);
            base.OnDetaching();
        }

        void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.F1)
            {
                HelpUtil.HandleF1Key();
            }
        }
    }
}
