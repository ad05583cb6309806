/*
 * Holds bindable settings: an integer level defaulting to 60 and three phase flags defaulting to
 * true. Each property setter stores the new value and calls OnPropertyChanged with its own name,
 * but only when the value actually differs.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;


namespace SyreLio.Tuner.Model.CurrentLoop
{
    public class CurrentIdentModel : TunerBaseModelWithRecorder , INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private int _maxCurrentLevel = 60;
        private bool _phaseA = true;
        private bool _phaseB = true;
        private bool _phaseC = true;

        public int MaxCurrentLevel
        {
            get 
            { 
                return this._maxCurrentLevel; 
            }
            set
            {
                // The inequality guard suppresses redundant notifications, so assigning 60 while
                // the level is already 60 raises nothing.
                if (this._maxCurrentLevel != value)
                {
                    this._maxCurrentLevel = value;
                    this.OnPropertyChanged("MaxCurrentLevel");
                }
            }
        }

        public bool PhaseA
        {
            get
            {
                return this._phaseA;
            }
            set
            {
                if (this._phaseA != value)
                {
                    this._phaseA = value;
                    this.OnPropertyChanged("PhaseA");
                }
            }
        }

        public bool PhaseB
        {
            get
            {
                return this._phaseB;
            }
            set
            {
                if (this._phaseB != value)
                {
                    this._phaseB = value;
                    this.OnPropertyChanged("PhaseB");
                }
            }
        }

        public bool PhaseC
        {
            get
            {
                return this._phaseC;
            }
            set
            {
                if (this._phaseC != value)
                {
                    this._phaseC = value;
                    this.OnPropertyChanged("PhaseC");
                }
            }
        }

        /// <summary>
        /// This auto-property raises no PropertyChanged, so bound views will not refresh when code
        /// assigns it.
        /// </summary>
        public int BreakOutputIndex { get; set; }

        /// <summary>
        /// Callers pass the property name as a string, so it must match exactly for bindings to
        /// react. Nothing is raised while no handler is subscribed.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
