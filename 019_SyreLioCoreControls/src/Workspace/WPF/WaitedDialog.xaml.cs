using System.ComponentModel;
using System.Windows;
using SyreLio.Core.UI;

namespace SyreLio.Core.Controls.Workspace.WPF
{
    /// <summary>
    /// Shows a WaitedDialogViewModel and closes itself when its CloseSignal turns true.
    /// </summary>
    public partial class WaitedDialog : Window
    {
        public WaitedDialog()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
            // A wait that ended before the window was shown closes it as soon as it is loaded.
            Loaded += (sender, e) =>
            {
                var model = DataContext as WaitedDialogViewModel;
                if (model != null && model.CloseSignal)
                {
                    Close();
                }
            };
        }

        /// <summary>
        /// Makes the active window (else the main window) the owner and centres the dialog on it.
        /// </summary>
        public void CenterInMainWindow()
        {
            VisualHelper.CenterInMainWindow(this);
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldModel = e.OldValue as WaitedDialogViewModel;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }
            var newModel = e.NewValue as WaitedDialogViewModel;
            if (newModel != null)
            {
                newModel.PropertyChanged += OnModelPropertyChanged;
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = (WaitedDialogViewModel)sender;
            if (e.PropertyName == "CloseSignal" && model.CloseSignal && IsLoaded)
            {
                Close();
            }
        }
    }
}
