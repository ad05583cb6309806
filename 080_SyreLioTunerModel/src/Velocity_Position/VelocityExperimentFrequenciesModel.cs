/*
 * Holds the frequency sweep settings for a velocity experiment (start and end frequency, point
 * count and a frequency-table switch) and reports each real change through PropertyChanged and
 * DirtyChanged. The valid-range bounds are not sweep settings themselves. Setting either bound
 * clamps start and end through their own setters, so a clamp shows up as an ordinary edit with
 * both notifications. Neither bound checks the other, so when the bounds conflict the one set last
 * decides where start and end end up.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.UI.NotifyDirty;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityExperimentFrequenciesModel : INotifyPropertyChanged, INotifyDirtyChanged
    {
        #region Members

        /// <summary>
        /// By default the sweep runs from 5 to 1250 over 100 points. The valid bounds start at 0,
        /// so assigning MaxValidFrequency = 0 clamps both ends to 0.
        /// </summary>
        private double _startFrequency = 5;
        private double _endFrequency = 1250;
        private double _minValidFrequency;
        private double _maxValidFrequency;
        private int _numberOfPoints = 100;
        private bool _byFrequencyTable;


        #endregion

        #region Properties

        public double StartFrequency
        {
            get { return _startFrequency; }
            set
            {
                // Exact equality on double: any difference, however small, counts as an edit and
                // marks the model dirty.
                if (_startFrequency != value)
                {
                    _startFrequency = value;
                    OnPropertyChanged("StartFrequency");
                    OnDirtyChanged();
                }
            }
        }

        public double EndFrequency
        {
            get { return _endFrequency; }
            set
            {
                if (_endFrequency != value)
                {
                    _endFrequency = value;
                    OnPropertyChanged("EndFrequency");
                    OnDirtyChanged();
                }
            }
        }

        public double MinValidFrequency
        {
            get { return _minValidFrequency; }
            set
            {
                // There is no equality check here, so reassigning the same bound still raises
                // PropertyChanged. Changing the bound itself never raises DirtyChanged.
                _minValidFrequency = value;
                OnPropertyChanged("MinValidFrequency");

                // Clamping goes through the public setters so listeners and the dirty flag see it.
                // For example, Min = 10 with start 5 moves start to 10 while end 1250 stays. This
                // only raises values and does not correct a start above end.
                if (StartFrequency < _minValidFrequency)
                {
                    StartFrequency = _minValidFrequency;
                }
                if (EndFrequency < _minValidFrequency)
                {
                    EndFrequency = _minValidFrequency;
                }
            }
        }

        public double MaxValidFrequency
        {
            get { return _maxValidFrequency; }
            set
            {
                _maxValidFrequency = value;
                OnPropertyChanged("MaxValidFrequency");

                // With conflicting bounds, Max = 1000 then Min = 2000 leaves start and end at
                // 2000, while Min = 2000 then Max = 1000 leaves both at 1000.
                if (StartFrequency > MaxValidFrequency)
                {
                    StartFrequency = _maxValidFrequency;
                }
                if (EndFrequency > MaxValidFrequency)
                {
                    EndFrequency = _maxValidFrequency;
                }
            }
        }

        public int NumberOfPoints
        {
            get { return _numberOfPoints; }
            set
            {
                if (_numberOfPoints != value)
                {
                    _numberOfPoints = value;
                    OnPropertyChanged("NumberOfPoints");
                    OnDirtyChanged();
                }
            }
        }

        public bool ByFrequencyTable
        {
            get { return _byFrequencyTable; }
            set
            {
                if (_byFrequencyTable != value)
                {
                    _byFrequencyTable = value;
                    OnPropertyChanged("ByFrequencyTable");
                    OnDirtyChanged();
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged synchronously on the calling thread. Callers pass the property
        /// name as a string literal, so renaming a property means updating its string too.
        /// </summary>
        public void OnPropertyChanged(string name, bool validate = true)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #endregion

        #region INotifyDirtyChanged

        public event Action DirtyChanged;
        /// <summary>
        /// Carries no sender or property name, so subscribers learn only that some setting changed,
        /// not which one.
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
