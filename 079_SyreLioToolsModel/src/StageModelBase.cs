using System.ComponentModel;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// One stage of a process that runs in stages (a tuning run, a download), as a progress list
    /// shows it.
    /// </summary>
    public abstract class StageModelBase : INotifyPropertyChanged
    {
        private bool _isStartPhase;
        private bool _isVisible = true;
        private bool _done;
        private bool _error;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The stage the process starts from.
        /// </summary>
        public bool IsStartPhase
        {
            get { return _isStartPhase; }
            set
            {
                if (_isStartPhase != value)
                {
                    _isStartPhase = value;
                    OnPropertyChanged("IsStartPhase");
                }
            }
        }

        /// <summary>
        /// Whether the stage is shown and takes part in the process.
        /// </summary>
        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible != value)
                {
                    _isVisible = value;
                    OnPropertyChanged("IsVisible");
                }
            }
        }

        /// <summary>
        /// The stage has finished.
        /// </summary>
        public bool Done
        {
            get { return _done; }
            set
            {
                if (_done != value)
                {
                    _done = value;
                    OnPropertyChanged("Done");
                }
            }
        }

        /// <summary>
        /// The stage has failed.
        /// </summary>
        public virtual bool Error
        {
            get { return _error; }
            set
            {
                if (_error != value)
                {
                    _error = value;
                    OnPropertyChanged("Error");
                }
            }
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
