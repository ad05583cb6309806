/*
 * Find window whose DataContext is a ProgramFindModel, shown either modally or modeless. Both
 * display paths make the application's main window the native owner. The close button is bound to
 * Close, and on load keyboard focus goes to the find pattern field.
 */
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using SyreLio.GmasIEC61131Programming.Model;
using SyreLio.GmasIEC61131Programming.ViewModel.Find;
using System.Windows.Interop;
using System.Windows.Forms.Integration;
using SyreLio.Core.UI;
using System.Windows.Input;

namespace SyreLio.GmasIEC61131Programming.View.Find
{
    /// <summary>
    /// Interaction logic for ProgramFindWindow.xaml
    /// </summary>
    public partial class ProgramFindWindow : Window
    {
        public ProgramFindWindow()
        {
            InitializeComponent();
            CloseButton.Command = new DelegateCommand(Close);
        }


        public static bool? ShowModel(ProgramFindModel model)
        {
            ProgramFindWindow win = new ProgramFindWindow() { DataContext = model };
            // The owner is set through the main window's native handle; the interop helper is only
            // needed to assign Owner and is not kept.
            var wih = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            new WindowInteropHelper(win) { Owner = wih };
            // A null dialog result is returned as false.
            return win.ShowDialog() ?? false;

        }
        public static Window ShowModelModeless(ProgramFindModel model)
        {
            ProgramFindWindow win = new ProgramFindWindow() { DataContext = model };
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
            Keyboard.Focus(FindPattern);
        }
    }
}
