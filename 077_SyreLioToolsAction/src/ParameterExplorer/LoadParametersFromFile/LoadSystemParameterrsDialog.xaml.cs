/*
 * Hosts the view model for loading system parameters as the window's data context, and exposes
 * that view model's model so callers can set the file name before showing the dialog and read the
 * parsed systems after it closes.
 */
using System.Windows;
using SyreLio.Tools.Model.GmasParameterExplorer;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
    /// <summary>
    /// Interaction logic for LoadSystemParameterrsDialog.xaml
    /// </summary>
    public partial class LoadSystemParameterrsDialog : Window
    {
        private readonly LoadSystemParametersViewModel _loadParametersViewModel = new LoadSystemParametersViewModel();

        public SystemFileParametersModel LoadParametersModel
        {
            get { return _loadParametersViewModel.Model; }
        }

        public LoadSystemParameterrsDialog()
        {
            InitializeComponent();

            DataContext = _loadParametersViewModel;
        }
    }
}
