namespace SyreLio.Core.UI.WPF.ViewModel
{
    using SyreLio.Core.Base;
    using System.Threading;

    /// <summary>
    /// Base state for dialogs opened from a view model; derived dialogs override Init and
    /// SetResult.
    /// </summary>
    public class OpenDialogViewModel : ObservableObject
    {
        #region Data
        private bool _isOpen;
        private EventWaitHandle _waitEvent;
        #endregion

        #region Constructor
        public OpenDialogViewModel()
        {
            this.IsOpen = false;
            // Manual reset keeps the handle signalled once set, so each waiter is released until
            // someone resets it.
            this.WaitEvent = new EventWaitHandle(false, EventResetMode.ManualReset);
        }
        #endregion // Constructor

        #region Methods

        /// <summary>
        /// Returns true by default; derived classes return false to report that setup failed.
        /// </summary>
        public virtual bool Init()
        {
            return true;
        }

        /// <summary>
        /// this is the method that will space the data between the windows. it will be implemented in the deraved class.
        /// </summary>
        public virtual bool SetResult()
        {
            return true;
        }

        #endregion // Methods
        
        #region Public Properties

        /// <summary>
        /// indicates if the dialog is currently open. used for binding in XAML
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
            set 
            { 
                _isOpen = value;
                // Raises change notification so a XAML binding on IsOpen shows or hides the
                // dialog.
                this.RaisePropertyChanged("IsOpen"); 
            }
        }

        /// <summary>
        /// this event is used after we want an answer back from the dialong, in that case, we will open the dialog in an async mode with this event, and wait for the event to make sure we have the answer back
        /// </summary>
        public EventWaitHandle WaitEvent
        {
            get { return _waitEvent; }
            set
            { 
                _waitEvent = value;
                this.RaisePropertyChanged("WaitEvent");
            }
        }

        #endregion // Public Properties
    }
}
