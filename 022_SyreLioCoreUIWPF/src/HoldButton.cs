using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Hold button
    /// </summary>
    public class HoldButton : Button
    {
        /// <summary>
        /// MouseDown with additional sender parameter
        /// </summary>
        public event MouseButtonEventHandler CustomMouseDown;

        /// <summary>
        /// Constructor
        /// </summary>
        public HoldButton()
        {
            // Passing true keeps this handler called even after Button marks MouseDown handled,
            // which it does for the left button, so holding can be detected.
            AddHandler(UIElement.MouseDownEvent, new MouseButtonEventHandler(Button_MouseDown), true);
        }

        /// <summary>
        /// Mouse down event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void Button_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (CustomMouseDown != null)
            {
                // Raised with the original sender and args, so subscribers see which element got
                // the press.
                CustomMouseDown(sender, e);
            }
        }
    }
}
