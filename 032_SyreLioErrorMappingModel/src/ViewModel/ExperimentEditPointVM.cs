using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.ViewModel
{
    /// <summary>
    /// View model of the window that edits the points an experiment measures: a copy of the
    /// table's parameters, taken back only when OK closes the window. OK is refused while a
    /// modulo table's points do not cover the modulo range (from 0 to the roll over position).
    /// </summary>
    public class ExperimentEditPointVM : INotifyPropertyChanged
    {
        private DriveErrorTableModel _errTblDrive;
        private bool _isErrorModuloParams;

        public event PropertyChangedEventHandler PropertyChanged;

        public ExperimentEditPointVM()
        {
            OkCommand = new RelayCommand<Window>(Ok, window => !IsErrorModuloParams);
            CancelCommand = new RelayCommand<Window>(Cancel);
        }

        /// <summary>The points are a drive's table.</summary>
        public bool IsDrive { get; set; }

        /// <summary>The copy of the drive table's parameters being edited.</summary>
        public DriveErrorTableModel ErrTblDrive
        {
            get { return _errTblDrive; }
            set
            {
                _errTblDrive = value;
                OnPropertyChanged("ErrTblDrive");
            }
        }

        /// <summary>The most points the table may have.</summary>
        public int MaxNumberOfPoint { get; set; }

        /// <summary>Whether the window was closed with OK.</summary>
        public bool OKClicked { get; private set; }

        /// <summary>
        /// True while the table is a modulo table whose points do not start at 0 or end before
        /// the roll over position.
        /// </summary>
        public bool IsErrorModuloParams
        {
            get { return _isErrorModuloParams; }
            private set
            {
                if (_isErrorModuloParams != value)
                {
                    _isErrorModuloParams = value;
                    OnPropertyChanged("IsErrorModuloParams");
                    CommandManager.InvalidateRequerySuggested();
                }
            }
        }

        /// <summary>Closes the window (its parameter) as accepted.</summary>
        public ICommand OkCommand { get; private set; }

        /// <summary>Closes the window (its parameter) leaving the table as it was.</summary>
        public ICommand CancelCommand { get; private set; }

        /// <summary>
        /// Checks the modulo parameters again whenever the drive table's parameters change.
        /// </summary>
        public void RegisterDriveModuloParamsEvents()
        {
            if (IsDrive && ErrTblDrive != null)
            {
                ErrTblDrive.PropertyChanged += (sender, e) => SetIsErrorModuloParams();
            }
        }

        /// <summary>
        /// Sets IsErrorModuloParams from the drive table's parameters.
        /// </summary>
        public void SetIsErrorModuloParams()
        {
            IsErrorModuloParams = IsDrive && ErrTblDrive != null && ErrTblDrive.IsModulo
                && (ErrTblDrive.StartPosition != 0 || ErrTblDrive.EndPosition < ErrTblDrive.RollOverPosition);
        }

        private void Ok(Window window)
        {
            OKClicked = true;
            if (window != null)
                window.Close();
        }

        private void Cancel(Window window)
        {
            OKClicked = false;
            if (window != null)
                window.Close();
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
