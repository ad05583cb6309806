/*
 * Holds the options for a fast velocity identification: three nullable band flags, whether
 * excitation runs in the drive, a current level and a nested tracking-limits model. Setters raise
 * PropertyChanged and, for settings edits, DirtyChanged. Dirty events from the nested model are
 * forwarded through this model's DirtyChanged by subscribing in the TrackingLimits setter. Turning
 * excitation off while the low-frequency band is selected moves the selection to the normal band,
 * and the band setters report that as ordinary edits.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.UI.NotifyDirty;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class VelocityFastIdDataModel : TunerBaseModelWithRecorder, INotifyPropertyChanged, INotifyDirtyChanged
    {
        #region Members


        private VelocityIdentificationTrackingLimitsModel _trackingLimits;

        /// <summary>
        /// The defaults select the normal band only. The three flags are independent fields, and
        /// nothing here keeps exactly one true except the switch in ExcitationInDrive.
        /// </summary>
        private bool? _isLowFrequncy = false;
        private bool? _isNormalBand = true;
        private bool? _isFullBand = false;
        private bool _excitationInDrive = true;
        private int _fastCurrentLevel = 100;
        #endregion

        #region Ctor
        public VelocityFastIdDataModel()
        {
            // Assigned through the property rather than the field, so the new model's DirtyChanged
            // is hooked up from the start.
            TrackingLimits = new VelocityIdentificationTrackingLimitsModel();

        }
        #endregion

        #region Properties



        #region VelocityIdentificationTrackingLimitsModel

        public VelocityIdentificationTrackingLimitsModel TrackingLimits
        {
            get
            {
                return _trackingLimits;
            }
            set
            {
                if (_trackingLimits != value)
                {
                    // Detaches from the outgoing model first so its later edits no longer mark
                    // this model dirty, then attaches to the incoming one. A null on either side
                    // is skipped. Swapping the instance itself raises PropertyChanged but no
                    // DirtyChanged.
                    if (_trackingLimits != null)
                    {
                        _trackingLimits.DirtyChanged -= OnDirtyChanged;
                    }

                    _trackingLimits = value;

                    if (_trackingLimits != null)
                    {
                        _trackingLimits.DirtyChanged += OnDirtyChanged;

                    }
                    OnPropertyChanged("TrackingLimits");
                }
            }
        }

        #endregion

        public bool? IsLowFrequncy
        {
            get
            {
                return _isLowFrequncy;
            }
            set
            {
                // This is a lifted nullable comparison: null, false and true are three distinct
                // values, so going from null to false counts as a change.
                if (_isLowFrequncy != value)
                {
                    _isLowFrequncy = value;
                    OnPropertyChanged("IsLowFrequncy");
                    OnDirtyChanged();
                }
            }
        }

        public bool? IsNormalBand
        {
            get
            {
                return _isNormalBand;
            }
            set
            {
                if (_isNormalBand != value)
                {
                    _isNormalBand = value;
                    OnPropertyChanged("IsNormalBand");
                    OnDirtyChanged();
                }
            }
        }

        public bool? IsFullBand
        {
            get
            {
                return _isFullBand;
            }
            set
            {
                if (_isFullBand != value)
                {
                    _isFullBand = value;
                    OnPropertyChanged("IsFullBand");
                    OnDirtyChanged();
                }
            }
        }

        public bool ExcitationInDrive
        {
            get
            {
                return _excitationInDrive;
            }

            set
            {
                if (_excitationInDrive != value)
                {
                    // The field is stored before the band adjustment so handlers reacting to the
                    // band changes already see the new excitation value.
                    _excitationInDrive = value;
                    // Fires only when the flag is exactly true, so null leaves the bands alone,
                    // and IsFullBand is never touched. For example, excitation true to false with
                    // low-frequency true gives low false and normal true, each raising its own
                    // PropertyChanged and DirtyChanged.
                    if (!value && (IsLowFrequncy == true))
                    {
                        IsLowFrequncy = false;
                        IsNormalBand = true;
                    }
                    // This setter raises no DirtyChanged of its own; only the band edits above do.
                    OnPropertyChanged("ExcitationInDrive");
                }
            }
        }

        public int FastCurrentLevel
        {
            get { return _fastCurrentLevel; }
            set
            {
                if (_fastCurrentLevel != value)
                {
                    _fastCurrentLevel = value;
                    OnPropertyChanged("FastCurrentLevel");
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
