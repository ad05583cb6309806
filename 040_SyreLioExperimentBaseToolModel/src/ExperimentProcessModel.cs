/*
 * Tracks the live state of an experiment run: its state value, whether the runner thread is
 * active, whether a stop has been requested, and two progress objects for the current step and the
 * whole process. Setting ExperimentState raises StateChanged and then PropertyChanged for both
 * ExperimentState and the derived IsExperimentStopped, so bindings to that flag stay current.
 * IsThreadRunning likewise raises PropertyChanged followed by ThreadRunningChanged. Except for
 * IsStopping, setters notify even when the value is unchanged.
 */
using System;
using System.ComponentModel;

namespace SyreLio.ExperimentBaseTool.Model
{
    public class ExperimentProcessModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Occurs when the experiment state has changed.
        /// </summary>
        public event EventHandler StateChanged;

        /// <summary>
        /// Occurs when the thread running flag has changed.
        /// </summary>
        public event EventHandler ThreadRunningChanged;

        #region Fields

        private ExperimentState _experimentState;
        private bool isThreadRunning; 

        // Current step number in the experiment. 
        private ProcessProgressModel _currentProcessProgress;
        // Current setup step number in the experiment. 
        private ProcessProgressModel _entireProcessProgress;

        // For stop and smooth smooth
        // Once someone wanted to stop and not only pause
        private bool _isStopping = false;

        #endregion

        #region Constructor

        public ExperimentProcessModel()
        {
            // Set through the property, but no handlers can be attached yet inside the
            // constructor, so no event reaches anyone.
            IsThreadRunning = false;
            _currentProcessProgress = new ProcessProgressModel();
            // The whole-process progress starts labelled with the not-started resource text, while
            // the current-step progress uses the parameterless constructor.
            _entireProcessProgress = new ProcessProgressModel( Properties.Resources.NotStartedState);
        }

        #endregion

        #region Properties

        public ExperimentState ExperimentState
        {
            get
            {
                return _experimentState;
            }
            set
            {
                // No equality check: assigning the current state again still raises StateChanged
                // and both property notifications.
                _experimentState = value;
                OnStateChanged();
                OnPropertyChanged("ExperimentState");
                // IsExperimentStopped has no setter or field, so this explicit notification is the
                // only way bindings learn that it changed.
                OnPropertyChanged("IsExperimentStopped");
            }
        }

        public bool IsExperimentStopped
        {
            get
            {
                // True for None, Error, Stop, SmoothStop and TempStop; any state value not listed
                // here makes it false.
                return _experimentState == ExperimentState.None ||
                    _experimentState == ExperimentState.Error ||
                    _experimentState == ExperimentState.Stop ||
                    _experimentState == ExperimentState.SmoothStop ||
                    _experimentState == ExperimentState.TempStop;
            }
        }

        // ExperimentRunner thread is running - if its not b/c of error
        public bool IsThreadRunning
        {
            get
            {
                return isThreadRunning;
            }
            set
            {
                // Notifies on every assignment, and PropertyChanged handlers run before
                // ThreadRunningChanged handlers.
                isThreadRunning = value;
                OnPropertyChanged("IsThreadRunning");
                if (ThreadRunningChanged != null)
                {
                    ThreadRunningChanged(this, EventArgs.Empty);
                }
            }
        }

        public ProcessProgressModel CurrentProcessProgress
        {
            get
            {
                return _currentProcessProgress;
            }
            set
            {
                _currentProcessProgress = value;
                OnPropertyChanged("CurrentProcessProgress");
            }
        }

        public ProcessProgressModel EntireProcessProgress
        {
            get
            {
                return _entireProcessProgress;
            }
            set
            {
                _entireProcessProgress = value;
                OnPropertyChanged("EntireProcessProgress");
            }
        }

        public bool IsStopping
        {
            get
            {
                return _isStopping;
            }
            set
            {
                // Only this setter checks for a change, so repeated stop requests raise a single
                // notification.
                if (_isStopping != value)
                {
                    _isStopping = value;
                    OnPropertyChanged("IsStopping");
                }
            }
        }

        #endregion

        #region Invoker

        private void OnStateChanged()
        {
            if(StateChanged != null)
            {
                StateChanged(this, EventArgs.Empty);
            }
        }

        #endregion

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when the value of property has changed.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Trigger the property change event.
        /// </summary>
        /// <param name="name">The property name.</param>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
