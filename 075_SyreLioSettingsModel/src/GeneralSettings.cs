/*
 * Settings category for general runtime options: emergency button behaviour, background reading
 * threads, bus diagnostics, timeouts, and multi-axis and recorder chart layout. Most properties
 * are XmlIgnore and keep their field defaults or values set in code. IsEmergencyButtonkillProgram
 * and DriveTimeout are written as XML elements, and IgnoreGMASWarnings as an attribute. A static
 * event reports changes of the SR reading thread flag, but setting IsSRReadingThreadEnable does
 * not raise it, so callers set the flag and then call NotifySrReadingThreadPropertyChanged. The
 * handler field is static, so every instance and every clone shares the same subscribers.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
    [Serializable]
    public class GeneralSettings : CategoryItem, ICloneable
    {
        private bool _isEmergencyButtonStopMotors;
        [XmlAttribute]
        private bool _isEmergencyButtonkillProgram;
        /// <summary>
        /// Static backing delegate for SrReadingThreadPropertyChanged, changed only through the
        /// compare-and-retry add and remove accessors.
        /// </summary>
        private static BoolValueChanged SrReadingThreadPropertyChangedHandler;
        private bool _isSRReadingThreadEnable = true;
        private bool _isBusDiagnosticEnable = true;
        private bool _ignoreGMASWarnings;
        private bool _isBulkReadingThreadEnable = true;
        /// <summary>
        /// These defaults apply when nothing else is set. The setters accept any value and check no
        /// range, so nothing keeps a default column count at or below its maximum.
        /// </summary>
        private int _driveTimeout = 1000;
        private int _multiAxisMaxNumOfColumns = 20;
        private int _multiAxisDefaultNumOfColumns = 10;
        private int _maxChartNumber = 8;
        private int _recorderDefaultChartColumns = 1;
        private int _recorderDefaultChartRows = 2;
        /// <summary>
        /// These two, like _settlingTimeout, start at 0 and have no XML mapping, so they stay 0
        /// unless code assigns them.
        /// </summary>
        private int _driveBootmodeCheckCommandTimeout;
        private int _driveBootmodeCheckSleepTimeout;
        private bool _freeCycleTime;
        private int _settlingTimeout;

        public GeneralSettings()
            : base("General")
        {
        }

        [XmlIgnore]
        public bool IsEmergencyButtonStopMotors
        {
            get
            {
                return _isEmergencyButtonStopMotors;
            }
            set
            {
                _isEmergencyButtonStopMotors = value;
            }
        }

        public bool IsEmergencyButtonkillProgram
        {
            get
            {
                return _isEmergencyButtonkillProgram;
            }
            set
            {
                _isEmergencyButtonkillProgram = value;
            }
        }

        public static event BoolValueChanged SrReadingThreadPropertyChanged
        {
            // Combines the current delegate with value, then CompareExchange stores the result
            // only if the field still holds the delegate that was read. If another thread changed
            // the field meanwhile, CompareExchange returns the newer delegate, the loop sees the
            // mismatch and retries with it, so no concurrent subscription is lost.
            add
            {
                BoolValueChanged boolValueChanged;
                BoolValueChanged temp = SrReadingThreadPropertyChangedHandler;
                do
                {
                    boolValueChanged = temp;
                    BoolValueChanged newValue = (BoolValueChanged)Delegate.Combine(boolValueChanged, value);
                    temp = Interlocked.CompareExchange(ref SrReadingThreadPropertyChangedHandler, newValue, boolValueChanged);
                }
                while (temp != boolValueChanged);
            }
            // Uses the same compare-and-retry loop as add, but with Delegate.Remove; removing a
            // handler that was never added leaves the list unchanged.
            remove
            {
                BoolValueChanged boolValueChanged;
                BoolValueChanged temp = SrReadingThreadPropertyChangedHandler;
                do
                {
                    boolValueChanged = temp;
                    BoolValueChanged newValue = (BoolValueChanged)Delegate.Remove(boolValueChanged, value);
                    temp = Interlocked.CompareExchange(ref SrReadingThreadPropertyChangedHandler, newValue, boolValueChanged);
                }
                while (temp != boolValueChanged);
            }
        }


        [XmlIgnore]
        public bool IsSRReadingThreadEnable
        {
            get { return _isSRReadingThreadEnable; }
            set { _isSRReadingThreadEnable = value; }
        }
        [XmlIgnore]
        public bool IsBusDiagnosticEnable
        {
            get { return _isBusDiagnosticEnable; }
            set { _isBusDiagnosticEnable = value; }
        }

        [XmlAttribute]
        public bool IgnoreGMASWarnings
        {
            get { return _ignoreGMASWarnings; }
            set { _ignoreGMASWarnings = value; }
        }

        [XmlIgnore]
        public bool IsBulkReadingThreadEnable
        {
            get { return _isBulkReadingThreadEnable; }
            set { _isBulkReadingThreadEnable = value; }
        }
       
        public int DriveTimeout
        {
            get { return _driveTimeout; }
            set { _driveTimeout = value; }
        }

        [XmlIgnore]
        public int MultiAxisMaxNumOfColumns
        {
            get { return _multiAxisMaxNumOfColumns; }
            set { _multiAxisMaxNumOfColumns = value; }
        }

        [XmlIgnore]
        public int MultiAxisDefaultNumOfColumns
        {
            get { return _multiAxisDefaultNumOfColumns; }
            set { _multiAxisDefaultNumOfColumns = value; }
        }

        [XmlIgnore]
        public int MaxChartNumber
        {
            get { return _maxChartNumber; }
            set { _maxChartNumber = value; }
        }

        [XmlIgnore]
        public int RecorderDefaultChartColumns
        {
            get { return _recorderDefaultChartColumns; }
            set { _recorderDefaultChartColumns = value; }
        }

        [XmlIgnore]
        public int RecorderDefaultChartRows
        {
            get { return _recorderDefaultChartRows; }
            set { _recorderDefaultChartRows = value; }
        }
        [XmlIgnore]
        public int DriveBootmodeCheckCommandTimeout
        {
            get { return _driveBootmodeCheckCommandTimeout; }
            set { _driveBootmodeCheckCommandTimeout = value; }
        }
        [XmlIgnore]
        public int DriveBootmodeCheckSleepTimeout
        {
            get { return _driveBootmodeCheckSleepTimeout; }
            set { _driveBootmodeCheckSleepTimeout = value; }
        }

        /// <summary>
        /// General Time-Free state for all Rings: Position, Velocity, Current.
        /// </summary>
        [XmlIgnore]
        public bool FreeCycleTime
        {
            get { return _freeCycleTime; }
            set { _freeCycleTime = value; }
        }

        [XmlIgnore]
        public int SettlingTimeout
        {
            get { return _settlingTimeout; }
            set { _settlingTimeout = value; }
        }


        /// <summary>
        /// The clone starts with the same values in every field and is returned as object.
        /// </summary>
        public object Clone()
        {
            return (GeneralSettings)this.MemberwiseClone();
        }

        /// <summary>
        /// Passes this instance's current IsSRReadingThreadEnable to all subscribers, and does
        /// nothing when there are none.
        /// </summary>
        public void NotifySrReadingThreadPropertyChanged()
        {
            if (SrReadingThreadPropertyChangedHandler != null)
            {
                SrReadingThreadPropertyChangedHandler.Invoke(IsSRReadingThreadEnable, new EventArgs());
            }
        }

        /// <summary>
        /// Handler signature: the new flag value and an EventArgs that carries no data.
        /// </summary>
        public delegate void BoolValueChanged(bool newValue, EventArgs e);

    }


}
