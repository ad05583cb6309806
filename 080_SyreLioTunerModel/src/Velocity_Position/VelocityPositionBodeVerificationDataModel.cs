/*
 * Holds the settings and run state of a Bode verification experiment for a velocity or position
 * loop, and reports changes through two channels. Each setter compares first, so writing an
 * unchanged value raises nothing. Experiment settings (loop mode, amplitude, fixed amplitude flag,
 * current limit, velocity offset) raise PropertyChanged and then DirtyChanged. Run-state flags
 * (IsRunning, IsStopping, IsInMotion) raise only PropertyChanged, so starting or stopping a run
 * never marks the settings dirty. The frequency sub-model's own dirty notifications are forwarded
 * through this model's DirtyChanged, so one subscription here covers both.
 */
using SyreLio.Core.UI.NotifyDirty;
using System;
using System.ComponentModel;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityPositionBodeVerificationDataModel : INotifyPropertyChanged, INotifyDirtyChanged
    {
        private VelocityExperimentFrequenciesModel _experimentFrequencies;

        /// <summary>
        /// Builds the frequency sub-model with a 1 to 500 range and a 500 ceiling, going through
        /// the property setter so its dirty subscription is attached from the start.
        /// </summary>
        public VelocityPositionBodeVerificationDataModel()
        {
            this.ExperimentFrequencies = new VelocityExperimentFrequenciesModel() { StartFrequency = 1, EndFrequency = 500, MaxValidFrequency = 500 };
        }

        public event EventHandler FrequencyExperimentSucceeded;

        /// <summary>
        /// Raised by callers once a frequency experiment completes, since the model itself never
        /// calls this; listeners receive this instance and empty arguments.
        /// </summary>
        public void OnFrequencyExperimentSucceeded()
        {
            if (this.FrequencyExperimentSucceeded != null)
            {
                this.FrequencyExperimentSucceeded(this, EventArgs.Empty);
            }
        }

        public VelocityExperimentFrequenciesModel ExperimentFrequencies
        {
            get { return _experimentFrequencies; }
            // Private, so only the constructor replaces the sub-model; the handler moves from the
            // old instance to the new one so an old instance cannot keep marking this model dirty.
            private set
            {
                if (_experimentFrequencies != value)
                {
                    if (_experimentFrequencies != null)
                    {
                        _experimentFrequencies.DirtyChanged -= OnDirtyChanged;
                    }

                    _experimentFrequencies = value;

                    if (_experimentFrequencies != null)
                    {
                        _experimentFrequencies.DirtyChanged += OnDirtyChanged;
                    }
                    OnPropertyChanged("ExperimentFrequencies");
                }
            }
        }

        /// <summary>
        /// Defaults give velocity loop, fixed amplitude and a current limit of 100, while Amplitude
        /// and VelocityOffset start at zero.
        /// </summary>
        private Loop _loopMode = Loop.Velocity;
        public Loop LoopMode
        {
            get { return _loopMode; }
            set
            {
                // PropertyChanged is raised before DirtyChanged, so dirty listeners that read the
                // property already see the new value.
                if (_loopMode != value)
                {
                    _loopMode = value;
                    OnPropertyChanged("LoopMode");
                    OnDirtyChanged();
                }
            }
        }

        private int _amplitude;
        public int Amplitude
        {
            get { return _amplitude; }
            set
            {
                if (_amplitude != value)
                {
                    _amplitude = value;
                    OnPropertyChanged("Amplitude");
                    OnDirtyChanged();
                }
            }
        }

        private bool _isFixedAmplitude = true;
        public bool IsFixedAmplitude
        {
            get { return _isFixedAmplitude; }
            set
            {
                if (_isFixedAmplitude != value)
                {
                    _isFixedAmplitude = value;
                    OnPropertyChanged("IsFixedAmplitude");
                    OnDirtyChanged();
                }
            }
        }

        private int _currentLimit = 100;
        public int CurrentLimit
        {
            get { return _currentLimit; }
            set
            {
                if (_currentLimit != value)
                {
                    _currentLimit = value;
                    OnPropertyChanged("CurrentLimit");
                    OnDirtyChanged();
                }
            }
        }

        private int _velocityOffset;
        public int VelocityOffset
        {
            get { return _velocityOffset; }
            set
            {
                if (_velocityOffset != value)
                {
                    _velocityOffset = value;
                    OnPropertyChanged("VelocityOffset");
                    OnDirtyChanged();
                }
            }
        }

        private bool _isRunning;
        public bool IsRunning
        {
            get { return _isRunning; }
            set
            {
                if (_isRunning != value)
                {
                    _isRunning = value;
                    // Starting a run clears any pending stop. If IsStopping was true, its
                    // notification fires before the one for IsRunning; setting IsRunning to false
                    // leaves IsStopping as it is.
                    if (_isRunning)
                    {
                        this.IsStopping = false;
                    }
                    OnPropertyChanged("IsRunning");
                }
            }
        }

        private bool _isStopping;
        public bool IsStopping
        {
            get { return _isStopping; }
            set
            {
                if (_isStopping != value)
                {
                    _isStopping = value;
                    OnPropertyChanged("IsStopping");
                }
            }
        }

        /// <summary>
        /// Like the other run-state flags, this raises no DirtyChanged.
        /// </summary>
        private bool _isInMotion;
        public bool IsInMotion
        {
            get { return _isInMotion; }
            set
            {
                if (_isInMotion != value)
                {
                    _isInMotion = value;
                    OnPropertyChanged("IsInMotion");
                }
            }
        }

        /// <summary>
        /// Backing delegate for the custom PropertyChanged accessors, which replace it instead of
        /// changing it in place.
        /// </summary>
        private PropertyChangedEventHandler _PropertyChanged;

        public event PropertyChangedEventHandler PropertyChanged
        {
            add
            {
                PropertyChangedEventHandler handler = _PropertyChanged;
                PropertyChangedEventHandler assumed;

                // Lock-free update: if another thread swapped the delegate between the read and
                // CompareExchange, the returned value differs from the assumed one, and the
                // combine is retried against the newer list.
                do
                {
                    assumed = handler;
                    PropertyChangedEventHandler proposed = (PropertyChangedEventHandler)Delegate.Combine(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _PropertyChanged, proposed, assumed);
                }
                while (handler != assumed);
            }
            remove
            {
                PropertyChangedEventHandler handler = _PropertyChanged;
                PropertyChangedEventHandler assumed;

                do
                {
                    assumed = handler;
                    PropertyChangedEventHandler proposed = (PropertyChangedEventHandler)Delegate.Remove(assumed, value);
                    handler = System.Threading.Interlocked.CompareExchange(ref _PropertyChanged, proposed, assumed);
                }
                while (handler != assumed);
            }
        }

        /// <summary>
        /// Raises PropertyChanged with this instance as sender.
        /// </summary>
        public void OnPropertyChanged(string name, bool validate = true)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event Action DirtyChanged;

        /// <summary>
        /// Called both by this model's setting setters and by the frequency sub-model's dirty
        /// event; it does nothing when there are no subscribers.
        /// </summary>
        private void OnDirtyChanged()
        {
            if (DirtyChanged != null)
            {
                DirtyChanged();
            }
        }
    }
}
