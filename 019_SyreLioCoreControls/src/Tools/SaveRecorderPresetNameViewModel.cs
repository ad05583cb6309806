using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Core.Controls.Tools
{
    /// <summary>
    /// Model of the dialog that asks for the name of a file to save. The name is refused while it
    /// is empty, holds a character that no file name may hold, or equals one of Files (compared
    /// without case). DialogResult is true only after Save.
    /// </summary>
    public class SaveRecorderPresetNameViewModel : INotifyPropertyChanged
    {
        private string _nameTextBox = string.Empty;
        private string _errorMessage = string.Empty;
        private string _caption = Properties.Resources.SaveRecorderPresetNameCaption;
        private string _header = Properties.Resources.SaveRecorderPresetNameHeader;

        public SaveRecorderPresetNameViewModel()
        {
            Files = new string[0];
            SaveCommand = new RelayCommand(() => DialogResult = true, () => IsNameValid);
            CancelCommand = new RelayCommand(() => DialogResult = false);
        }

        /// <summary>
        /// Names already taken, as the caller lists them (with or without extension).
        /// </summary>
        public string[] Files { get; set; }

        /// <summary>
        /// Identifies the caller of the dialog.
        /// </summary>
        public string Id { get; set; }

        public bool DialogResult { get; private set; }

        public RelayCommand SaveCommand { get; private set; }

        public RelayCommand CancelCommand { get; private set; }

        public string Caption
        {
            get { return _caption; }
            private set { _caption = value; OnPropertyChanged("Caption"); }
        }

        public string Header
        {
            get { return _header; }
            private set { _header = value; OnPropertyChanged("Header"); }
        }

        public string NameTextBox
        {
            get { return _nameTextBox; }
            set
            {
                _nameTextBox = value ?? string.Empty;
                OnPropertyChanged("NameTextBox");
                Validate();
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            private set { _errorMessage = value; OnPropertyChanged("ErrorMessage"); }
        }

        public bool IsNameValid
        {
            get { return _nameTextBox.Trim().Length > 0 && string.IsNullOrEmpty(_errorMessage); }
        }

        /// <summary>
        /// Replaces the window caption and the header line above the name box.
        /// </summary>
        public void SaveText(string caption, string header)
        {
            Caption = caption;
            Header = header;
        }

        private void Validate()
        {
            if (_nameTextBox.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
            {
                ErrorMessage = Properties.Resources.SaveRecorderPresetNameErrorInvalidChar;
            }
            else if (_nameTextBox.Length > 0 && _nameTextBox.Trim().Length == 0)
            {
                ErrorMessage = Properties.Resources.SaveRecorderPresetNameErrorFileNameNotLegal;
            }
            else if (Files != null && Files.Any(f => string.Equals(f, _nameTextBox, StringComparison.OrdinalIgnoreCase)))
            {
                ErrorMessage = Properties.Resources.SaveRecorderPresetNameErrorDupFile;
            }
            else
            {
                ErrorMessage = string.Empty;
            }
            OnPropertyChanged("IsNameValid");
            SaveCommand.RaiseCanExecuteChanged();
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            var handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
