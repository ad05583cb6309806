using System.Windows;
using SyreLio.Ribbons.ViewModel;
using SyreLio.View.Toolset;

namespace SyreLio
{
    /// <summary>
    /// The main window: the ribbon over the toolset view of the current activity. F1 anywhere in it
    /// opens the help of the focused tool.
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Built after the object definitions, the factories and the settings are loaded: the ribbon's
        /// view model and the toolset view read them as they are made.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            ribbon.DataContext = new MainRibbonContainerVM();
            // The toolset view sets its own data context.
            toolset.Content = new ToolsetView(null);
        }
    }
}
