using System.ComponentModel;
using System.Windows;

namespace SyreLio.Core.UI.DynamicDialog
{
    /// <summary>
    /// View of a DynamicDialogViewModel; it closes when the view model raises CloseDialogSignal.
    /// </summary>
    public partial class DynamicDialogWindow : Window
    {
        private readonly DynamicDialogViewModel viewModel;

        public DynamicDialogWindow(DynamicDialogViewModel viewModel)
        {
            InitializeComponent();
            this.viewModel = viewModel;
            DataContext = viewModel;
            viewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CloseDialogSignal" && viewModel.CloseDialogSignal)
            {
                viewModel.PropertyChanged -= ViewModel_PropertyChanged;
                Close();
            }
        }
    }
}
