/*
 * Shows a find dialog bound to a BaseFindModel, either modally or modelessly, at a position kept
 * in one static point shared by all instances. The static constructor sets that point once, when
 * the type is first used, relative to the main window or else the primary screen. Each closing
 * window writes its last position back, so the next window opens where the previous one was left.
 * Both show methods make the main window the Win32 owner through WindowInteropHelper before
 * showing.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using SyreLio.Core.UI;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;
using Microsoft.Practices.Prism.Commands;

namespace SyreLio.GmasIEC61131Programming.View.Find
{
    public partial class SimpleFindWindow
    {
        private static Point leftTop;

        static SimpleFindWindow()
        {
            // With the main window at Left 100 and ActualWidth 1000, X is 100 + 500 - 200 = 400; Y
            // is derived the same way from Top and ActualHeight, minus 50.
            leftTop = MainWindowHolder.Instance.MainWindow != null
                          ? new Point(
                                MainWindowHolder.Instance.MainWindow.Left + MainWindowHolder.Instance.MainWindow.ActualWidth / 2 - 200,
                                MainWindowHolder.Instance.MainWindow.Top + MainWindowHolder.Instance.MainWindow.ActualHeight / 2 - 50)
                          : new Point(
                                SystemParameters.PrimaryScreenWidth / 2 - 200,
                                SystemParameters.PrimaryScreenHeight / 2 - 50);
        }

        public SimpleFindWindow()
        {
            InitializeComponent();
            CloseButton.Command = new DelegateCommand(Close);
        }

        public static bool? ShowModel(BaseFindModel model)
        {
            var wnd = new SimpleFindWindow
                          {
                              DataContext = model,
                              Left = leftTop.X,
                              Top = leftTop.Y,
                          };

            var handle = new System.Windows.Interop.WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            // The helper is not kept; setting Owner here assigns the owner HWND to the
            // not-yet-shown window.
            new System.Windows.Interop.WindowInteropHelper(wnd) { Owner = handle };
            // A null dialog result is reported as false.
            return wnd.ShowDialog() ?? false;
        }

        public static Window ShowModelModeless(BaseFindModel model)
        {
            var wnd = new SimpleFindWindow
            {
                DataContext = model,
                Left = leftTop.X,
                Top = leftTop.Y,
            };

            var handle = new System.Windows.Interop.WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            new System.Windows.Interop.WindowInteropHelper(wnd) { Owner = handle };

            // Needed so the WPF window receives keyboard input when it runs without its own modal
            // message loop inside Windows Forms interop.
            ElementHost.EnableModelessKeyboardInterop(wnd);
            wnd.Show();
            return wnd;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            // Puts the caret in the pattern box so the user can type at once.
            Keyboard.Focus(FindPattern);
        }

        private void OnClosing(object sender, CancelEventArgs e)
        {
            // Saved for the next window opened by either show method.
            leftTop.X = this.Left;
            leftTop.Y = this.Top;
        }
    }
}
