using System.Windows;
using SyreLio.Tools.Model.ParameterExplorer;


namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile
{
    /// <summary>
    /// Interaction logic for LoadParametersDialog.xaml
    /// </summary>
    public partial class LoadParametersDialog : Window
    {
        /// <summary>
        /// Model object
        /// </summary>
        public LoadParametersModel LoadParametersModel
        {
            // Reads through the current view model, so it follows whatever ViewModel is set to
            // after construction.
            get { return ViewModel.Model; }            
        }

        /// <summary>
        /// Gets or sets the BaseViewModel for this window
        /// </summary>
        public LoadParametersViewModel ViewModel
        {
            get { return (LoadParametersViewModel)GetValue(ViewModelProperty); }
            set { SetValue(ViewModelProperty, value); }
        }

        /// <summary>
        /// Identified the ViewModel dependency property
        /// </summary>
        public static readonly DependencyProperty ViewModelProperty =
            DependencyProperty.Register("ViewModel", typeof(LoadParametersViewModel), typeof(LoadParametersDialog), new UIPropertyMetadata(null));

        /// <summary>
        /// ctor
        /// </summary>
        public LoadParametersDialog()
        {
            InitializeComponent();
            ViewModel = new LoadParametersViewModel();
            // The XAML binds Model.ParametersPath, so the data context must be the view model
            // created just above.
            DataContext = ViewModel;
        }
       
    }
}
