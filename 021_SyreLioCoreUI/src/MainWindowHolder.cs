using System.Windows;

namespace SyreLio.Core.UI
{
    /// <summary>
    /// Keeps the application's main window so dialogs can be owned by and centred on it. The
    /// start-up code sets MainWindow; until then the WPF application's main window is used.
    /// </summary>
    public class MainWindowHolder
    {
        private static readonly MainWindowHolder instance = new MainWindowHolder();

        private Window _mainWindow;

        private MainWindowHolder()
        {
        }

        public static MainWindowHolder Instance
        {
            get { return instance; }
        }

        public Window MainWindow
        {
            get
            {
                if (_mainWindow == null && Application.Current != null)
                {
                    return Application.Current.MainWindow;
                }
                return _mainWindow;
            }
            set { _mainWindow = value; }
        }
    }
}
