/*
 * Shows a PopupWindow as a modal dialog when IsOpen becomes true and closes it when IsOpen becomes
 * false, for behaviors attached to ParametersExplorerToolView. The window's content, title, size,
 * data context and window style are bound live to this behavior's dependency properties, and so is
 * its style when one is given, so consumers drive the dialog entirely through bindings. While the
 * dialog is open, any close attempt is cancelled and reported as RequestClose = true. The window
 * only really closes when IsOpen goes false, which first unhooks those handlers. ShowDialog blocks
 * the open callback until then.
 */
namespace SyreLio.View.Tools.ParameterExplorer
{
    using System;
    using System.ComponentModel;
    using System.Runtime.InteropServices;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Interactivity;
    using System.Windows.Interop;
    using System.Windows.Threading;
    using SyreLio.Core.Controls.ModalWindow;
    using SyreLio.Core.UI;
    using SyreLio.View.Tools.GmasParameterExplorer;

    public class OpenModalWindowBehavior : Behavior<ParametersExplorerToolView>
    {
        public static readonly DependencyProperty WindowStyleProperty = DependencyProperty.Register("WindowStyle", typeof(WindowStyle), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(WindowStyle.SingleBorderWindow));
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(null));
        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(null));
        /// <summary>
        /// NaN is WPF's auto size, so the window sizes to content unless Height or Width is bound.
        /// </summary>
        public static readonly DependencyProperty HeightProperty = DependencyProperty.Register("Height", typeof(double), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(double.NaN));
        public static readonly DependencyProperty WidthProperty = DependencyProperty.Register("Width", typeof(double), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(double.NaN));
        /// <summary>
        /// Only IsOpen has a change callback, and WPF calls it only on an actual value change, so a
        /// false always follows an earlier true.
        /// </summary>
        public static readonly DependencyProperty IsOpenProperty = DependencyProperty.Register("IsOpen", typeof(bool), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(false, OpenModalWindowBehavior.IsOpenChangedCallback));
        public static readonly DependencyProperty DataContextProperty = DependencyProperty.Register("DataContext", typeof(object), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(null));
        /// <summary>
        /// An output flag: set to true when the window asks to close, and reset to false when it is
        /// closed through IsOpen.
        /// </summary>
        public static readonly DependencyProperty RequestCloseProperty = DependencyProperty.Register("RequestClose", typeof(bool), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(false));
        public static readonly DependencyProperty EasWindowStyleProperty = DependencyProperty.Register("EasWindowStyle", typeof(Style), typeof(OpenModalWindowBehavior), new UIPropertyMetadata(null));

        private const int GWL_STYLE = -16;
        private const int WS_SYSMENU = 0x80000;
        /// <summary>
        /// Set only while the dialog is open. The IsOpen false branch relies on it being non-null,
        /// which the callback order above guarantees.
        /// </summary>
        private PopupWindow window;

        [DllImport("user32.dll", EntryPoint = "GetWindowLong", SetLastError = true)]
        private static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll", EntryPoint = "SetWindowLong")]
        private static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        public WindowStyle WindowStyle
        {
            get { return (WindowStyle)GetValue(WindowStyleProperty); }
            set { SetValue(WindowStyleProperty, value); }
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        public double Height
        {
            get { return (double)GetValue(HeightProperty); }
            set { SetValue(HeightProperty, value); }
        }

        public double Width
        {
            get { return (double)GetValue(WidthProperty); }
            set { SetValue(WidthProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        public bool RequestClose
        {
            get { return (bool)GetValue(RequestCloseProperty); }
            set { SetValue(RequestCloseProperty, value); }
        }

        public Style EasWindowStyle
        {
            get { return (Style)GetValue(EasWindowStyleProperty); }
            set { SetValue(EasWindowStyleProperty, value); }
        }

        static void IsOpenChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The property is registered on this type, so the cast always succeeds.
            OpenModalWindowBehavior behavior = d as OpenModalWindowBehavior;
            if ((bool)e.NewValue)
            {
                behavior.window = new PopupWindow();
                behavior.window.RequestClose += behavior.window_RequestClose;
                behavior.window.Closing += behavior.window_Closing;
                // The owner is set only when the attached view is currently hosted in an
                // HwndSource. Even then, the owner is the application's main window rather than
                // the view's own window, so CenterOwner centres over the main window.
                HwndSource source = PresentationSource.FromDependencyObject(behavior.AssociatedObject) as HwndSource;
                if (source != null)
                {
                    IntPtr handle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
                    var modalWindowinteropHelper = new WindowInteropHelper(behavior.window);
                    modalWindowinteropHelper.Owner = handle;
                }

                behavior.window.ShowInTaskbar = false;
                behavior.window.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                behavior.window.VerticalAlignment = VerticalAlignment.Center;
                behavior.window.ResizeMode = ResizeMode.NoResize;
                // Each binding uses the behavior as its source, so later changes to these
                // properties reach the open window.
                behavior.window.SetBinding(ContentControl.ContentProperty, new Binding("Content") { Source = behavior });
                behavior.window.SetBinding(Window.TitleProperty, new Binding("Header") { Source = behavior });
                behavior.window.SetBinding(Window.WidthProperty, new Binding("Width") { Source = behavior });
                behavior.window.SetBinding(Window.HeightProperty, new Binding("Height") { Source = behavior });
                behavior.window.SetBinding(Window.DataContextProperty, new Binding("DataContext") { Source = behavior });
                behavior.window.SetBinding(Window.WindowStyleProperty, new Binding("WindowStyle") { Source = behavior });
                if (behavior.EasWindowStyle != null)
                {
                    behavior.window.SetBinding(Window.StyleProperty, new Binding("EasWindowStyle") { Source = behavior });
                    // Applied after the Height binding, for example 300 becomes 320. A NaN height
                    // stays NaN, because NaN + 20 is NaN.
                    behavior.window.Height += 20;
                }

                //We Block thread until is closed.
                behavior.window.ShowDialog();

                //We reset IsOpen in case it was closed by window close button.
                if (behavior.IsOpen)
                {
                    // We need to postpone the setter so the binding has a chance to be re-set.
                    Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.DataBind, (Action)(() => { behavior.IsOpen = false; }));
                }
            }
            else
            {
                // The handlers must be removed before Close, otherwise window_Closing would cancel
                // this close as well.
                behavior.window.Closing -= behavior.window_Closing;
                behavior.window.RequestClose -= behavior.window_RequestClose;
                // Clears the flag so the next opening starts with RequestClose false.
                behavior.RequestClose = false;
                behavior.window.Close();

                // Detaches the content from the closed window, since a WPF element can have only
                // one logical parent.
                behavior.window.Content = null;
                behavior.window = null;
            }
        }

        /// <summary>
        /// The window's own close request is only reported. The window stays open until IsOpen is
        /// set false.
        /// </summary>
        void window_RequestClose(object sender, RoutedEventArgs e)
        {
            RequestClose = true;
        }

        void window_Closing(object sender, CancelEventArgs e)
        {
            RequestClose = true;
            // Cancelling keeps the dialog open after the title-bar button or Alt+F4, so closing
            // always goes through IsOpen.
            e.Cancel = true;
        }
    }
}
