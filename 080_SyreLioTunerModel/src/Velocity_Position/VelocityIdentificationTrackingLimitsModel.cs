/*
 * Holds the tracking limits for velocity identification (MaxPositionErrorER3, ER2, ER5 and a
 * reset-position switch), each raising PropertyChanged and DirtyChanged on a real change.
 * VelocityFastIdDataModel subscribes to DirtyChanged when this instance is its TrackingLimits, so
 * edits here mark that parent dirty.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.UI.NotifyDirty;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityIdentificationTrackingLimitsModel : INotifyPropertyChanged, INotifyDirtyChanged
    {
        #region Members

        /// <summary>
        /// The defaults are 100000 and 100000000. Values are int, so limits are capped at
        /// int.MaxValue (2147483647), and negatives are accepted as given.
        /// </summary>
        private int _maxPositionError = 100000;
        private int _er2 = 100000000;
        private int _er5 = 100000000;
        private bool _resetPosition = true;


        #endregion

        #region Properties

        /// <summary>
        /// The public name carries the ER3 suffix but the field does not; the notification string
        /// uses the public name.
        /// </summary>
        public int MaxPositionErrorER3
        {
            get { return _maxPositionError; }
            set
            {
                // The equality guard means reassigning the same value sends no notification and
                // leaves the parent clean.
                if (_maxPositionError != value)
                {
                    _maxPositionError = value;
                    OnPropertyChanged("MaxPositionErrorER3");
                    OnDirtyChanged();
                }
            }
        }
        public int ER2
        {
            get { return _er2; }
            set
            {
                if (_er2 != value)
                {
                    _er2 = value;
                    OnPropertyChanged("ER2");
                    OnDirtyChanged();
                }
            }
        }
        public int ER5
        {
            get { return _er5; }
            set
            {
                if (_er5 != value)
                {
                    _er5 = value;
                    OnPropertyChanged("ER5");
                    OnDirtyChanged();
                }
            }
        }
        public bool ResetPosition
        {
            get { return _resetPosition; }
            set
            {
                if (_resetPosition != value)
                {
                    _resetPosition = value;
                    OnPropertyChanged("ResetPosition");
                    OnDirtyChanged();
                }
            }
        }
        #endregion

        #region INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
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
        /// Invoked without a sender. The parent re-raises its own DirtyChanged, so a subscriber to
        /// the parent cannot tell the edit came from here.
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
