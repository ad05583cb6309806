using GalaSoft.MvvmLight.Command;

namespace SyreLio.Controls.ViewModel.MessageBoxes
{
    /// <summary>
    /// Message shown before a workspace files download starts: OkClicked tells whether the user
    /// confirmed it (OK) or not (Cancel, or the message closed without a choice).
    /// </summary>
    public class ValidationBeforeStartingWFD_VM
    {
        public ValidationBeforeStartingWFD_VM()
        {
            OkCommand = new RelayCommand(() => OkClicked = true);
            CancelCommand = new RelayCommand(() => OkClicked = false);
        }

        public bool OkClicked { get; set; }

        public RelayCommand OkCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }
    }
}
