/*
 * Find and replace window whose DataContext is a ProgramFindReplaceModel, shown either modally or
 * modeless. Both display paths make the main window its native owner. Every window opens at a
 * position shared by all instances and saved when a window closes, so the next one reopens where
 * the last one was.
 */
using SyreLio.Core.UI;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;
using System.Windows;
using System.Windows.Forms.Integration;
using System.Windows.Interop;

namespace SyreLio.GmasIEC61131Programming.View.Find
{
    /// <summary>
    /// Interaction logic for ProgramFindReplaceWindow.xaml
    /// </summary>
    public partial class ProgramFindReplaceWindow : Window
    {
        /// <summary>
        /// Shared top-left position for every instance; set once by the static constructor and
        /// updated by OnClosing.
        /// </summary>
        private static Point leftTop;
        static ProgramFindReplaceWindow()
        {
            // Computed once, when the type is first used: 190 left of and 100 above the centre of
            // the main window, or of the primary screen when there is no main window. For example,
            // a main window at Left 0 with ActualWidth 1000 gives X = 0 + 500 - 190 = 310.
            leftTop = MainWindowHolder.Instance.MainWindow != null ? new Point(MainWindowHolder.Instance.MainWindow.Left + MainWindowHolder.Instance.MainWindow.ActualWidth / 2 - 190, MainWindowHolder.Instance.MainWindow.Top + MainWindowHolder.Instance.MainWindow.ActualHeight / 2 - 100) : new Point(SystemParameters.PrimaryScreenWidth / 2 - 190, SystemParameters.PrimaryScreenHeight / 2 - 100);
        }
        public ProgramFindReplaceWindow()
        {
            InitializeComponent();
            CloseButton.Command = new Microsoft.Practices.Prism.Commands.DelegateCommand(Close);
        }

        public static bool? ShowModel(ProgramFindReplaceModel model)
        {
            // Left and Top are set from the shared position before the window is shown, so the
            // dialog opens where the last one closed.
            ProgramFindReplaceWindow win = new ProgramFindReplaceWindow() { DataContext = model,  Left = leftTop.X, Top = leftTop.Y};
            var wih = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            new WindowInteropHelper(win) { Owner = wih };
            // A null dialog result is returned as false.
            return win.ShowDialog() ?? false;

        }

        public static Window ShowModelModeless(ProgramFindReplaceModel model)
        {
            ProgramFindReplaceWindow win = new ProgramFindReplaceWindow() { DataContext = model, Left = leftTop.X, Top = leftTop.Y };
            var wih = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            new WindowInteropHelper(win) { Owner = wih };
            // Lets keyboard input reach this modeless WPF window when it runs alongside a WinForms
            // message loop.
            ElementHost.EnableModelessKeyboardInterop(win);
            win.Show();
            return win;
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
        }

        private void OnClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Saves the closing position so the next window, modal or modeless, opens at the same
            // place.
            leftTop.X = Left;
            leftTop.Y = Top;
        }
    }
}
