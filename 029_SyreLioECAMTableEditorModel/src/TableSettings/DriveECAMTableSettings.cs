/*
 * Holds the drive-side ECAM table parameters and, at construction, fills several of them with
 * defaults from the default drive personality's "EM" parameter array. Each setter does nothing
 * when the value is unchanged. Otherwise it raises property change, marks the multi-table dirty
 * through the base class, and publishes DriveSettingsChanged. FirstIndex and LastGapShortening
 * also publish one more global event. Clone copies the backing fields directly, so building a copy
 * raises none of these events.
 */
using System;
using SyreLio.Target.Model;
using DraleLix.Drive.EASComponents.Personality;

namespace SyreLio.ECAMTableEditor.Model.TableSettings
{
    public class DriveECAMTableSettings : ECAMTableSettings
    {
        #region Constructor
        public DriveECAMTableSettings()
        {
            // Runs before any caller can set properties, so personality defaults replace the field
            // initializers, and explicit assignments made later replace the defaults.
            FillDefaultsFromPersonality();
        }
        #endregion

        #region CQRS
        #region Commands
        #endregion

        #region Queries
        private void FillDefaultsFromPersonality()
        {
            // Any exception is swallowed. Because the fields are assigned one after another,
            // values read before the failure stay, and the rest keep their initializers.
            try
            {
                DrivePersonalityModel genericDrive = PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.Drive,
                                                                                                    "Default") as DrivePersonalityModel;
                if ((genericDrive != null) && (genericDrive.ParametersDictionary != null) &&
                    (genericDrive.ParametersDictionary.ContainsKey("EM")))
                {
                    DriveStructureArray items = genericDrive.ParametersDictionary["EM"] as DriveStructureArray;

                    if (items != null)
                    {
                        if (items.DriveParameters.ContainsKey(1))
                        {
                            _isPeriodicalWorkMode = Convert.ToInt32(items.DriveParameters[1].DefaultValue) == 1;
                        }
                        if (items.DriveParameters.ContainsKey(9))
                        {
                            // A default of 0 is stored as 1, so the ratio never starts with a zero
                            // part. For example, 0 gives 1 and 4 gives 4. The setter itself
                            // accepts any value.
                            _inputRatioNumerator = Convert.ToInt32(items.DriveParameters[9].DefaultValue) == 0 ? 1 : Convert.ToInt32(items.DriveParameters[9].DefaultValue);
                        }
                        if (items.DriveParameters.ContainsKey(10))
                        {
                            _inputRatioDenominator = Convert.ToInt32(items.DriveParameters[10].DefaultValue) == 0 ? 1 : Convert.ToInt32(items.DriveParameters[10].DefaultValue);
                        }
                        if (items.DriveParameters.ContainsKey(3))
                        {
                            _startingPosition = Convert.ToInt32(items.DriveParameters[3].DefaultValue);
                        }
                        if (items.DriveParameters.ContainsKey(7))
                        {
                            _lastGapShortening = Convert.ToInt32(items.DriveParameters[7].DefaultValue);
                        }
                        if (items.DriveParameters.ContainsKey(11))
                        {
                            // Quadratic is chosen when bit 0x10 of the entry is clear. For
                            // example, a default of 0x05 gives true and 0x13 gives false.
                            _isQuadraticInterpolationType = (Convert.ToInt32(items.DriveParameters[11].DefaultValue) & 0x10) == 0;
                        }
                        if (items.DriveParameters.ContainsKey(11))
                        {
                            // Reads the same entry as above, but tests bit 0x20: a clear bit
                            // selects incremental search. For example, 0x05 gives true and 0x30
                            // gives false.
                            _isIncrementalIndexSearchMode = (Convert.ToInt32(items.DriveParameters[11].DefaultValue) & 0x20) == 0;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
        #endregion

        #region Public Properties

        /// <summary>
        /// Starts false, and is replaced only if the personality provides entry 1 with a default of
        /// exactly 1.
        /// </summary>
        private bool _isPeriodicalWorkMode = false;
        public bool IsPeriodicalWorkMode
        {
            get { return _isPeriodicalWorkMode; }
            set
            {
                if (_isPeriodicalWorkMode != value)
                {
                    _isPeriodicalWorkMode = value;
                    OnPropertyChanged("IsPeriodicalWorkMode");                    
                    SendChangedEvent();
                    SendSettingsChangedEvent();
                }
            }
        }
        /// <summary>
        /// the input ratio to the ecam.NumeratorInputRatio=1.
        /// </summary>
        private int _inputRatioNumerator = 1;
        public int InputRatioNumerator
        {
            get { return _inputRatioNumerator; }
            set
            {
                if (_inputRatioNumerator != value)
                {
                    _inputRatioNumerator = value;
                    OnPropertyChanged("InputRatioNumerator");                    
                    SendChangedEvent();
                    SendSettingsChangedEvent();
                }
            }
        }
        /// <summary>
        /// the input ratio to the ecam.DenominatorInputRatio =1.
        /// </summary>
        private int _inputRatioDenominator = 1;
        public int InputRatioDenominator
        {
            get { return _inputRatioDenominator; }
            set
            {
                if (_inputRatioDenominator != value)
                {
                    _inputRatioDenominator = value;
                    OnPropertyChanged("InputRatioDenominator");                    
                    SendChangedEvent();
                    SendSettingsChangedEvent();
                }
            }
        }
        /// <summary>
        /// the First index  ECAMTable Source index which will set object index, with this ECAMtable.StartIndex = 1
        /// </summary>
        private int _firstIndex = 1;
        public int FirstIndex
        {
            get { return _firstIndex; }
            set
            {
                if (_firstIndex != value)
                {
                    _firstIndex = value;
                    OnPropertyChanged("FirstIndex");                    
                    SendChangedEvent();
                    // Publishes an extra event, between the dirty event and DriveSettingsChanged,
                    // so handlers that keep raw model table indexes can update them.
                    ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.UpadateRawModelTablesIndexes, this);
                    SendSettingsChangedEvent();
                }
            }
        }
        /// <summary>
        /// the last index ECAM Table Source index which will clear object index with this ECAMTable.LastIndex = 1
        /// </summary>
        private int _lastIndex = 1;
        public int LastIndex
        {
            get { return _lastIndex; }
            set
            {
                if (_lastIndex != value)
                {
                    _lastIndex = value;
                    OnPropertyChanged("LastIndex");                    
                    SendChangedEvent();
                    SendSettingsChangedEvent();
                }
            }
        }
        /// <summary>
        /// ECAM Master Gap parameters at which the master trajectory restarts.
        /// At this position curve style is Linear.
        /// </summary>
        private int _startingPosition = 0;
        public int StartingPosition
        {
            get { return _startingPosition; }
            set
            {
                if (_startingPosition != value)
                {
                    _startingPosition = value;
                    OnPropertyChanged("StartingPosition");                    
                    SendChangedEvent();
                    SendSettingsChangedEvent();
                }
            }
        }

        private int _lastGapShortening = 0;
        /// <summary>
        /// ECAM Last Gap Shortening parameter: Indicates the distance remaining until the end of the master to be pedal through at high speed\n
        /// The purpose is to shorten the period of high speed operation required to complete the current ECAM cycle. 
        /// </summary>
        public int LastGapShortening
        {
            get { return _lastGapShortening; }
            set
            {
                if (_lastGapShortening != value)
                {
                    _lastGapShortening = value;
                    OnPropertyChanged("LastGapShortening");                    
                    SendChangedEvent();
                    SendSettingsChangedEvent();

                    // Only this extra event checks IgnoreEvents. The dirty event and
                    // DriveSettingsChanged above are published even while events are being
                    // ignored.
                    if (!IgnoreEvents)
                    {
                        ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.LastGapShorteningChanged, this);
                    }                     
                }
            }
        }
        /// <summary>
        /// Drive ECAM Interpolation type. Note that it is always linearized at high dividers (inv_pitch &lt; 256).
        /// </summary>
        private bool _isQuadraticInterpolationType = false;
        public bool IsQuadraticInterpolationType
        {
            get { return _isQuadraticInterpolationType; }
            set
            {
                if (_isQuadraticInterpolationType != value)
                {
                    _isQuadraticInterpolationType = value;
                    OnPropertyChanged("IsQuadraticInterpolationType");                    
                    SendChangedEvent();
                    SendSettingsChangedEvent();
                }
            }
        }
        /// <summary>
        /// Drive ECAM Search mode. In incremental mode, the interpolation index and pitch are based on the previous \
        /// position. When the move is non-linear (master steps backward), the index search will start from the begining.
        /// </summary>
        private bool _isIncrementalIndexSearchMode = false;
        public bool IsIncrementalIndexSearchMode
        {
            get { return _isIncrementalIndexSearchMode; }
            set
            {
                if (_isIncrementalIndexSearchMode != value)
                {
                    _isIncrementalIndexSearchMode = value;
                    OnPropertyChanged("IsIncrementalIndexSearchMode");                    
                    SendChangedEvent();
                    SendSettingsChangedEvent();
                }
            }
        }

        /// <summary>
        /// The new instance first loads personality defaults in its constructor. Each field is then
        /// overwritten from this object, and the base limit properties are copied through their
        /// setters.
        /// </summary>
        public override ECAMTableSettings Clone()
        {
            DriveECAMTableSettings settings = new DriveECAMTableSettings();
            settings._isPeriodicalWorkMode = this._isPeriodicalWorkMode;
            settings._inputRatioNumerator = this._inputRatioNumerator;
            settings._inputRatioDenominator = this._inputRatioDenominator;
            settings._firstIndex = this._firstIndex;
            settings._lastIndex = this._lastIndex;
            settings._startingPosition = this._startingPosition;
            settings._lastGapShortening = this._lastGapShortening;
            settings._isQuadraticInterpolationType = this._isQuadraticInterpolationType;
            settings._isIncrementalIndexSearchMode = this._isIncrementalIndexSearchMode;

            settings.MaxVelocity = this.MaxVelocity;
            settings.MaxAcceleration = this.MaxAcceleration;
            settings.MaxJerk = this.MaxJerk;
            settings.ShowUpperLimits = this.ShowUpperLimits;

            return settings;
        }

        /// <summary>
        /// Publishes DriveSettingsChanged with this instance as the data, after every change of a
        /// drive setting.
        /// </summary>
        protected void SendSettingsChangedEvent()
        {
            ECAMGlobalEventData.Publish(ECAMGlobalEventTypes.DriveSettingsChanged, this);
        }
        #endregion
    }
}
