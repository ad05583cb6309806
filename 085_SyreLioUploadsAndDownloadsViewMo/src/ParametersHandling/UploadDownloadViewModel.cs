namespace SyreLio.UploadsAndDownloads.ViewModel.ParametersHandling
{
    using SyreLio.Core.UI.NotifyDirty;
    using SyreLio.UploadsAndDownloads.Model.ParametersHandling;
    using System;
    using System.ComponentModel;
    using System.Linq;

    /// <summary>
    /// This class represents the view model for download and upload
    /// </summary>
    public class UploadDownloadViewModel : INotifyPropertyChanged, INotifyDirtyChanged
    {
        event EventHandler _DownloadCancel;

        /// <summary>
        /// Subscribers are called on every IsCancelProgress assignment, even when the value does
        /// not change.
        /// </summary>
        public event EventHandler DownloadCancelEvent
        {
            add
            {
                _DownloadCancel += value;
            }
            remove
            {
                _DownloadCancel -= value;
            }
        }

        #region Private Member

        private UpDownloadHandlingParamsModel _upDownloadModel = new UpDownloadHandlingParamsModel();
        private DownloadParamsModel _upDownloadParamsModel = new DownloadParamsModel();
        private UploadDownloadWorker _worker;
        private bool _isCancelProgress;
        private string _filePath;
        private string _uploadFailedMessage;
        private bool _isProgressVisible;
        private bool _isSourceForDisplay;
        private string _expandFailedMessage;
        private bool _isExpanded;
        private bool _isConnectionError;
        #endregion

        public UploadDownloadViewModel()
        {
            _upDownloadParamsModel.DirtyChanged += OnDirtyChanged;
        }

        #region Public Members

        /// <summary>
        /// Gets or sets the UpDownloadModel, this member will contain target identification info for download and source/destination for upload/download
        /// </summary>
        public UpDownloadHandlingParamsModel UpDownloadModel
        {
            get
            {
                return _upDownloadModel;
            }
            set
            {
                _upDownloadModel = value;
                OnPropertyChanged("UpDownloadModel");
            }
        }

        /// <summary>
        /// Gets or sets the DownloadParamsModel, this property will contains the details of the sources for download
        /// </summary>
        public DownloadParamsModel UpDownloadParamsModel
        {
            get
            {
                return _upDownloadParamsModel;
            }
            set
            {
                // Assigning the same instance again is ignored so the handler is not attached
                // twice. The old model is detached first so its later dirty changes are no longer
                // forwarded, and null is accepted on either side.
                if (_upDownloadParamsModel != value)
                {
                    if (_upDownloadParamsModel != null)
                    {
                        _upDownloadParamsModel.DirtyChanged -= OnDirtyChanged;
                    }

                    _upDownloadParamsModel = value;
                    // IsSourceForDisplay reads Sources from this model without a null check, so
                    // reading it while the model is null throws.
                    if (_upDownloadParamsModel != null)
                    {
                        _upDownloadParamsModel.DirtyChanged += OnDirtyChanged;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the Worker
        /// </summary>
        public UploadDownloadWorker Worker
        {
            get
            {
                return _worker;
            }

            set
            {
                _worker = value;
            }
        }

        /// <summary>
        /// Gets or sets a value which indicates if the current activity is canceled
        /// </summary>
        public bool IsCancelProgress
        {
            get
            {
                return _isCancelProgress;
            }
            set
            {
                // The field is stored before the handlers run, so a handler reading
                // IsCancelProgress sees the new value. Handlers receive the boxed flag as the
                // sender, not this view model.
                _isCancelProgress = value;
                if(_DownloadCancel != null)
                {
                    _DownloadCancel(_isCancelProgress, EventArgs.Empty);
                }
                OnPropertyChanged("IsCancelProgress");
            }
        }

        /// <summary>
        /// Gets or sets the path of the file that holds the parameters including the resoluation node property
        /// </summary>
        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                _filePath = value;
            }
        }

        /// <summary>
        /// Gets or sets the UploadFailedMessage, this property will holds the message in case the upload was failed
        /// </summary>
        public string UploadFailedMessage
        {
            get
            {
                return _uploadFailedMessage;
            }
            set
            {
                _uploadFailedMessage = value;
                OnPropertyChanged("UploadFailedMessage");
            }
        }

        /// <summary>
        /// Gets or sets the IsProgressVisible, this property will return true if the progress is visiable
        /// </summary>
        public bool IsProgressVisible
        {
            get
            {
                return _isProgressVisible;
            }
            set
            {
                _isProgressVisible = value;
                OnPropertyChanged("IsProgressVisible");
            }
        }

        /// <summary>
        /// Gets the IsSourceForDisplay, this property will return true if the selected source of the download is not the first one
        /// </summary>
        public bool IsSourceForDisplay
        {
            get
            {
                // With Sources [A, B], choosing B gives true and choosing A gives false. A null or
                // empty Sources list always gives false. No change notification is raised for this
                // value, so a binding only sees it when it reads it again.
                return UpDownloadParamsModel.Sources != null && UpDownloadParamsModel.Sources.Count != 0 && UpDownloadParamsModel.Source != UpDownloadParamsModel.Sources.First();
            }
        }

        /// <summary>
        /// Gets or sets the ExpandFailedMessage
        /// </summary>
        public string ExpandFailedMessage
        {
            get
            {
                return _expandFailedMessage;
            }
            set
            {
                // Only a real change runs the collapse check and notifies. The collapse runs
                // before ExpandFailedMessage is announced, so the IsExpanded notification fires
                // first.
                if(_expandFailedMessage != value)
                {
                    _expandFailedMessage = value;
                    OnExpandFailedMessageChanged();

                    OnPropertyChanged("ExpandFailedMessage");
                }
            }
        }

        /// <summary>
        /// Gets or sets the IsExpanded
        /// </summary>
        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                // The check on value keeps the collapse triggered by clearing the message from
                // raising a notification when the item is already collapsed.
                if(_isExpanded != value)
                {
                    _isExpanded = value;
                    OnPropertyChanged("IsExpanded");
                }
            }
        }

        /// <summary>
        /// Gets or sets the IsConnectionError
        /// </summary>
        public bool IsConnectionError
        {
            get
            {
                return _isConnectionError;
            }
            set
            {
                if(_isConnectionError != value)
                {
                    _isConnectionError = value;
                    OnPropertyChanged("IsConnectionError");
                }
            }
        }

        private void OnExpandFailedMessageChanged()
        {
            // Clearing the message to null or empty collapses the item. Setting a non-empty
            // message leaves IsExpanded as it is and never expands it.
            if(string.IsNullOrEmpty(ExpandFailedMessage))
            {
                IsExpanded = false;
            }
        }

        #endregion

        #region Events

        /// <summary>
        /// This event a will be raised when a property gets changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event Action DirtyChanged;

        /// <summary>
        /// Passes the current params model's DirtyChanged on to this view model's subscribers, with
        /// no arguments.
        /// </summary>
        private void OnDirtyChanged()
        {
            if (DirtyChanged != null)
            {
                DirtyChanged();
            }
        }

        #endregion
    }
}
