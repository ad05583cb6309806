/*
 * Window that gives ICancelableWindow callers the cancel command of its data context.
 * CancellingCommand is read again on each access, so it follows whatever view model is set now,
 * and is null when the DataContext is not a ProgressDialogViewModel.
 */
namespace SyreLio.Core.UI.WPF.ProgressDialog
{
    using System.Windows;
    using System.Windows.Input;

    using SyreLio.Core.UI.WPF.Behaviors;

    public partial class ProgressDialog : Window, ICancelableWindow
    {
        public ProgressDialog()
        {
            this.InitializeComponent();
        }

        #region ICancelableWindow Members

        public ICommand CancellingCommand
        {
            get
            {
                var viewmodel = this.DataContext as ProgressDialogViewModel;
                return viewmodel != null ? viewmodel.CancelExpertTuningCommand : null;
            }
        }
        #endregion
    }

}
