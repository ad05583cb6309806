using System.ComponentModel;
using System.Windows;

namespace SyreLio.Core.Controls.ModalWindow
{
    /// <summary>
    /// Window that hosts a modal dialog's content. A close attempt by the user is raised as
    /// RequestClose, so the owner of the dialog decides whether it really closes.
    /// </summary>
    public class PopupWindow : Window
    {
        public static readonly RoutedEvent RequestCloseEvent = EventManager.RegisterRoutedEvent(
            "RequestClose", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PopupWindow));

        public event RoutedEventHandler RequestClose
        {
            add { AddHandler(RequestCloseEvent, value); }
            remove { RemoveHandler(RequestCloseEvent, value); }
        }

        /// <summary>
        /// Raises RequestClose before the Closing handlers run; they may still cancel the close.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            RaiseEvent(new RoutedEventArgs(RequestCloseEvent, this));
            base.OnClosing(e);
        }
    }
}
