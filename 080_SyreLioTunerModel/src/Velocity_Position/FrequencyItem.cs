/*
 * Holds one frequency entry's editable values and reports each change through PropertyChanged,
 * passing the value from before the change in a FrequencyPropertyChangedEventArgs. Every setter
 * compares first and raises nothing when the value is unchanged. Amplitude, Phase and Magnitude
 * also raise DirtyChanged, after PropertyChanged, so property listeners run first; the index,
 * quality-factor and IsNew setters do not. Clone gives a shallow copy with the PropertyChanged
 * listeners removed.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.UI.NotifyDirty;
using SyreLio.Tuner.A;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    /// <summary>
    /// OldValue is typed object so int, double, double? and bool properties share one args type; a
    /// null double? boxes to a null OldValue.
    /// </summary>
    public class FrequencyPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public FrequencyPropertyChangedEventArgs(string name, object oldValue)
            : base(name)
        {
            this.OldValue = oldValue;
        }

        public object OldValue { get; private set; }
    }

    public class FrequencyItem : INotifyPropertyChanged, ICloneable, INotifyDirtyChanged
    {
        public int Index
        {
            get { return _index; }
            set
            {
                if (_index != value)
                {
                    var origVal = _index;
                    _index = value;
                    OnPropertyChanged("Index", origVal);

                }
            }
        }

        private int _index;

        public int IndexInPlant
        {
            get { return _indexInPlant; }
            set
            {
                if (_indexInPlant != value)
                {
                    var origVal = _indexInPlant;
                    _indexInPlant = value;
                    OnPropertyChanged("IndexInPlant", origVal);

                }
            }
        }

        /// <summary>
        /// IndexInPlant starts at -1 rather than 0; nothing in this class reads or checks that
        /// value.
        /// </summary>
        private int _indexInPlant = -1;

        public double Frequency
        {
            get { return _frequency; }
            set
            {
                // With != on double, NaN never equals itself, so assigning NaN over NaN still
                // raises the event each time.
                if (_frequency != value)
                {
                    var origVal = _frequency;
                    _frequency = value;
                    OnPropertyChanged("Frequency", origVal);
                }
            }
        }

        private double _frequency;

        public double Amplitude
        {
            get { return _amplitude; }
            set
            {
                if (_amplitude != value)
                {
                    var origVal = _amplitude;
                    _amplitude = value;
                    OnPropertyChanged("Amplitude", origVal);
                    // Only this setter and the Phase and Magnitude setters notify DirtyChanged.
                    OnDirtyChanged();
                }
            }
        }

        private double _amplitude;

        public double? Phase
        {
            get { return _phase; }
            set
            {
                // The lifted comparison treats null and a number as different and two nulls as
                // equal, so clearing an already null Phase raises nothing.
                if (_phase != value)
                {
                    var origVal = _phase;
                    _phase = value;
                    OnPropertyChanged("Phase", origVal);
                    OnDirtyChanged();
                }
            }
        }

        private double? _phase;

        public double? Magnitude
        {
            get { return _magnitude; }
            set
            {
                if (_magnitude != value)
                {
                    var origVal = _magnitude;
                    _magnitude = value;
                    OnPropertyChanged("Magnitude", origVal);
                    OnDirtyChanged();
                }
            }
        }

        private double? _magnitude;

        public double VelQualityFactor
        {
            get { return _velQualityFactor; }
            set
            {
                if (_velQualityFactor != value)
                {
                    var origVal = _velQualityFactor;
                    _velQualityFactor = value;
                    OnPropertyChanged("VelQualityFactor", origVal);
                }
            }
        }

        /// <summary>
        /// VelQualityFactor starts at 1 and PosQualityFactor at -1, so a fresh item already differs
        /// from assigning zeros.
        /// </summary>
        private double _velQualityFactor = 1;

        public double PosQualityFactor
        {
            get { return _posQualityFactor; }
            set
            {
                if (_posQualityFactor != value)
                {
                    var origVal = _posQualityFactor;
                    _posQualityFactor = value;
                    OnPropertyChanged("PosQualityFactor", origVal);
                }
            }
        }

        private double _posQualityFactor = -1;

        /// <summary>
        /// Auto-property with no notification; a clone keeps the same FrequencyResponse reference
        /// because the copy is shallow.
        /// </summary>
        public FrequencyResponse VelPosResponse { get; set; }

        public bool IsNew
        {
            get { return _isNew; }
            set
            {
                if (_isNew != value)
                {
                    bool oldVal = _isNew;
                    _isNew = value;
                    OnPropertyChanged("IsNew", oldVal);
                }
            }
        }

        private bool _isNew;

        /// <summary>
        /// Public, so outside code can raise PropertyChanged with any name and old value; with no
        /// subscribers it does nothing.
        /// </summary>
        public void OnPropertyChanged(string name, object oldVlue)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new FrequencyPropertyChangedEventArgs(name, oldVlue));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public event Action DirtyChanged;

        void OnDirtyChanged()
        {
            if (DirtyChanged != null)
                DirtyChanged();
        }

        public object Clone()
        {
            // MemberwiseClone copies every field, including the event delegate fields, so the copy
            // would otherwise notify the original's listeners. DirtyChanged is left as copied, so
            // the clone's Amplitude, Phase and Magnitude changes still reach the original's
            // DirtyChanged handlers.
            var ret = (FrequencyItem)this.MemberwiseClone();
            ret.PropertyChanged = null;
            return ret;
        }


    }
}
