/*
 * Keeps the state of an error-policy settings page and turns each edit into a named parameter
 * update sent through OnParameterChanged. Eight policies each arrive as one integer. The low four
 * bits of that integer are split into Event, Stop, PowerOff and SafeOp flags, and flipping any
 * flag rebuilds the integer from the stored upper bits plus the current flags and sends it under
 * names such as PHY_ERR_POLICY. The constructor fills four key/label option lists whose index
 * setters send values under hex-coded names such as 0x605A, while the decelerations and the
 * missed-set-point count are sent as entered. When the tool model changes, the page moves its
 * SelectedTargetChanged handler to the new model, and every target change calls GetRangeParameter.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight;

namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    public class ErrorPoliciesPageModel : GmasConfiguratorPageModel
    {
        #region Private Variables 

        /// <summary>
        /// Last whole integer given to BitValuePhyErrPolicy. The flag setters only read its bits 4
        /// to 15 and never write it back, so it keeps the assigned value while the four flags
        /// change independently.
        /// </summary>
        private int _bitValuePhyErrPolicy;
        private bool _phyErrEvent;
        private bool _phyErrPowerOff;
        private bool _phyErrStop;
        private bool _phyErrSafeOp;
        /// <summary>
        /// Sent unchanged under PHY_ERR_THRESHOLD. It is separate from the bit-packed policy and
        /// does not affect it.
        /// </summary>
        private int _phyErrThreshold;

        /// <summary>
        /// Same layout as the PHY group: one stored integer plus four flags that mirror its bits 0
        /// to 3.
        /// </summary>
        private int _bitValueAlErrPolicy;
        private bool _alEvent;
        private bool _alPowerOff;
        private bool _alStop;
        private bool _alSafeOp;

        private int _bitValueUnexMoErrPolicy;
        private bool _unexMoEvent;
        private bool _unexMoPowerOff;
        private bool _unexMoStop;
        private bool _unexMoSafeOp;

        private int _bitValueFaultBitErrPolicy;
        private bool _faultBitEvent;
        private bool _faultBitPowerOff;
        private bool _faultBitStop;
        private bool _faultBitSafeOp;

        private int _bitValueQstopErrPolicy;
        private bool _qstopEvent;
        private bool _qstopPowerOff;
        private bool _qstopStop;
        private bool _qstopSafeOp;
        
        private int _bitValueEmergencyErrPolicy;
        private bool _emergencyEvent;
        private bool _emergencyPowerOff;
        private bool _emergencyStop;
        private bool _emergencySafeOp;

        private int _bitValueNodeDisconnectErrPolicy;
        private bool _nodeDisconnectEvent;
        private bool _nodeDisconnectPowerOff;
        private bool _nodeDisconnectStop;
        private bool _nodeDisconnectSafeOp;

        /// <summary>
        /// Same layout again: stored integer plus flags for bits 0 to 3, rebuilt and sent as
        /// FB_ERR_POLICY.
        /// </summary>
        private int _bitValueFbErrPolicy;
        private bool _fbErrorEvent;
        private bool _fbErrorPowerOff;
        private bool _fbErrorStop;
        private bool _fbErrorSafeOp;

        /// <summary>
        /// Raises notification only; nothing in this class reads it except
        /// QuickStopBehaviourSourceIndex, which checks the backing field.
        /// </summary>
        private bool _globalErrorPoliciesEnabled;
        private string _globalErrorPoliciesVisibility;
        /// <summary>
        /// Holds "Visible" or "Hidden", and only the QuickStopBehaviourSourceIndex setter writes
        /// it.
        /// </summary>
        private string _notAllPoliciesVisibility;


        /// <summary>
        /// Each pair holds a key value and a resource label. The key is what
        /// QuickStopBehaviourSourceIndex sends, and the label is display text.
        /// </summary>
        private ObservableCollection<KeyValuePair<int, string>> _quickStopBehaviourSource;
        private int _quickStopBehaviourSourceIndex;
        private ObservableCollection<KeyValuePair<int, string>> _haltBehaviorSource;
        private int _haltBehaviorSourceIndex;
        private ObservableCollection<KeyValuePair<int, string>> _abortConnectionBehaviorSource;
        private int _abortConnectionBehaviorSourceIndex;
        private ObservableCollection<KeyValuePair<int, string>> _driveFaultBehaviorSource;
        private int _driveFaultBehaviorSourceIndex;
        private int _driveQuickStopDeceleration;
        /// <summary>
        /// Backing field for DriveQuickStopDecelerationBackground, despite the different name.
        /// </summary>
        private string _driveQuickStopDecelerationIsEnabledBackground;
        private int _driveProfileDeceleration;
        private string _driveProfileDecelerationBackground;
        private int _numberofMissedSetPointsBeforeQuickStop;
        private string _numberofMissedSetPointsBeforeQuickStopBackground;


        private bool _setEtherCatInitCommand;
        #endregion

        #region Constructor
        public ErrorPoliciesPageModel()
        {
            // The page identity comes from the ID inherited from GmasConfiguratorPageModel.
            ID = GmasConfiguratorPageModelID.ErrorPolicies;
            // The source must be assigned before its index at the next step, because the index
            // setter reads _quickStopBehaviourSource.Count and would throw NullReferenceException
            // on a null collection.
            QuickStopBehaviourSource = new ObservableCollection<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, ViewModel.Properties.Resources.QuickStopBehaviourSource),
                new KeyValuePair<int, string>(1, ViewModel.Properties.Resources.QuickStopBehaviourSource_1),
                new KeyValuePair<int, string>(2, ViewModel.Properties.Resources.QuickStopBehaviourSource_2),
                new KeyValuePair<int, string>(5, ViewModel.Properties.Resources.QuickStopBehaviourSource_5),
                new KeyValuePair<int, string>(6, ViewModel.Properties.Resources.QuickStopBehaviourSource_6)
            };
            // Position 2 holds key 2. Global policies are still false at construction, so this
            // sets NotAllPoliciesVisibility to "Hidden" and calls OnParameterChanged("0x605A", 2)
            // before the constructor finishes.
            QuickStopBehaviourSourceIndex = 2;
        
            HaltBehaviorSource = new ObservableCollection<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(1, ViewModel.Properties.Resources.HaltBehaviorSource_1),
                new KeyValuePair<int, string>(2, ViewModel.Properties.Resources.HaltBehaviorSource_2)
            };
            // The value 2 lies inside the setter's accepted range of 1 to 2, so it is kept. It is
            // also passed to OnParameterChanged under 0x605D during construction.
            HaltBehaviorSourceIndex = 2;

            AbortConnectionBehaviorSource = new ObservableCollection<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, ViewModel.Properties.Resources.AbortConnectionBehaviorSource),
                new KeyValuePair<int, string>(1, ViewModel.Properties.Resources.AbortConnectionBehaviorSource_1),
                new KeyValuePair<int, string>(3, ViewModel.Properties.Resources.AbortConnectionBehaviorSource_3)
            };
            // Position 1 of AbortConnectionBehaviorSource is the entry with key 1.
            AbortConnectionBehaviorSourceIndex = 1;

            // Keys 0, 1 and 2 equal their positions in the list, so an index into this list is
            // also its key.
            DriveFaultBehaviorSource = new ObservableCollection<KeyValuePair<int, string>>
            {
                new KeyValuePair<int, string>(0, ViewModel.Properties.Resources.DriveFaultBehaviorSource),
                new KeyValuePair<int, string>(1, ViewModel.Properties.Resources.DriveFaultBehaviorSource_1),
                new KeyValuePair<int, string>(2, ViewModel.Properties.Resources.DriveFaultBehaviorSource_2)
            };
            // Selects the first entry, key 0, and sends 0 under 0x605E during construction.
            DriveFaultBehaviorSourceIndex = 0;
        }
        #endregion Constructor

        #region Public Properties

        /// <summary>
        /// Assigning here drives the four flag setters in the order Event, Stop, PowerOff, SafeOp.
        /// One assignment therefore fires four property notifications and four
        /// OnParameterChangedPhyErr sends. The earlier sends mix new and not-yet-updated flags, and
        /// only the last send matches the assigned value.
        /// </summary>
        public int BitValuePhyErrPolicy
        {
            get { return _bitValuePhyErrPolicy; }

            set
            {
                _bitValuePhyErrPolicy = value;
                // The BitArray built from an int array has the least significant bit at index 0.
                // Example: 0x1A sets bits 1 and 3, so Stop and SafeOp become true while Event and
                // PowerOff become false.
                var bitArr = new BitArray(new[] { value });
                // The bit order Event=0, Stop=1, PowerOff=2, SafeOp=3 must match the 1, 2, 4 and 8
                // that OnParameterChangedPhyErr adds back.
                PhyErrEvent = bitArr.Get(0);
                PhyErrStop= bitArr.Get(1);
                PhyErrPowerOff = bitArr.Get(2);
                PhyErrSafeOp = bitArr.Get(3);
            }
        }

        public bool PhyErrEvent
        {
            get { return _phyErrEvent; }
            set
            {
                _phyErrEvent = value;
                OnPropertyChanged("PhyErrEvent");
                // Every single flag change sends the whole rebuilt policy integer, not just this
                // one bit.
                OnParameterChangedPhyErr();
            }
        }

        public bool PhyErrPowerOff
        {
            get { return _phyErrPowerOff; }
            set
            {
                _phyErrPowerOff = value;
                OnPropertyChanged("PhyErrPowerOff");
                OnParameterChangedPhyErr();
            }
        }

        public bool PhyErrStop
        {
            get { return _phyErrStop; }
            set
            {
                _phyErrStop = value; 
                OnPropertyChanged("PhyErrStop");
                OnParameterChangedPhyErr();
            }
        }

        public bool PhyErrSafeOp
        {
            get { return _phyErrSafeOp; }
            set
            {
                _phyErrSafeOp = value;
                OnPropertyChanged("PhyErrSafeOp");
                OnParameterChangedPhyErr();
            }
        }

        public int PhyErrThreshold
        {
            get { return _phyErrThreshold; }
            set
            {
                _phyErrThreshold = value;
                OnPropertyChanged("PhyErrThreshold");
                // Passed on with no range check, so any int, including zero or a negative number,
                // is sent.
                OnParameterChanged("PHY_ERR_THRESHOLD", _phyErrThreshold);
            }
        }

        /// <summary>
        /// Same split as BitValuePhyErrPolicy. The flags are repacked by OnParameterChangedAl and
        /// sent as AL_ERR_POLICY.
        /// </summary>
        public int BitValueAlErrPolicy
        {
            get { return _bitValueAlErrPolicy; }

            set
            {
                _bitValueAlErrPolicy = value;
                var bitArr = new BitArray(new[] { value });
                AlEvent = bitArr.Get(0);
                AlStop = bitArr.Get(1);
                AlPowerOff = bitArr.Get(2);
                AlSafeOp = bitArr.Get(3);
            }
        }

        public bool AlEvent
        {
            get { return _alEvent; }
            set
            {
                _alEvent = value;
                OnPropertyChanged("AlEvent");
                // Repacks all four AL flags together with the stored upper bits, so the order in
                // which flags are toggled does not change the final value.
                OnParameterChangedAl();
            }
        }

        public bool AlPowerOff
        {
            get { return _alPowerOff; }
            set
            {
                _alPowerOff = value;
                OnPropertyChanged("AlPowerOff");
                OnParameterChangedAl();
            }
        }

        public bool AlStop
        {
            get { return _alStop; }
            set
            {
                _alStop = value;
                OnPropertyChanged("AlStop");
                OnParameterChangedAl();
            }
        }

        public bool AlSafeOp
        {
            get { return _alSafeOp; }
            set
            {
                _alSafeOp = value;
                OnPropertyChanged("AlSafeOp");
                OnParameterChangedAl();
            }
        }

        /// <summary>
        /// Same four-bit split. The result is repacked by OnParameterChangedUnexMo and sent as
        /// UNEX_MO_ERR_POLICY.
        /// </summary>
        public int BitValueUnexMoErrPolicy
        {
            get { return _bitValueUnexMoErrPolicy; }

            set
            {
                _bitValueUnexMoErrPolicy = value;
                var bitArr = new BitArray(new[] { value });
                UnexMoEvent = bitArr.Get(0);
                UnexMoStop = bitArr.Get(1);
                UnexMoPowerOff = bitArr.Get(2);
                UnexMoSafeOp = bitArr.Get(3);
            }
        }

        public bool UnexMoEvent
        {
            get { return _unexMoEvent; }
            set
            {
                _unexMoEvent = value;
                OnPropertyChanged("UnexMoEvent");
                OnParameterChangedUnexMo();
            }
        }

        public bool UnexMoPowerOff
        {
            get { return _unexMoPowerOff; }
            set
            {
                _unexMoPowerOff = value;
                OnPropertyChanged("UnexMoPowerOff");
                OnParameterChangedUnexMo();
            }
        }

        public bool UnexMoStop
        {
            get { return _unexMoStop; }
            set
            {
                _unexMoStop = value;
                OnPropertyChanged("UnexMoStop");
                OnParameterChangedUnexMo();
            }
        }

        public bool UnexMoSafeOp
        {
            get { return _unexMoSafeOp; }
            set
            {
                _unexMoSafeOp = value;
                OnPropertyChanged("UnexMoSafeOp");
                OnParameterChangedUnexMo();
            }
        }

        /// <summary>
        /// Same four-bit split. The result is repacked by OnParameterChangedFaultBit and sent as
        /// FAULT_ERR_POLICY.
        /// </summary>
        public int BitValueFaultBitErrPolicy
        {
            get { return _bitValueFaultBitErrPolicy; }

            set
            {
                _bitValueFaultBitErrPolicy = value;
                var bitArr = new BitArray(new[] { value });
                FaultBitEvent = bitArr.Get(0);
                FaultBitStop = bitArr.Get(1);
                FaultBitPowerOff = bitArr.Get(2);
                FaultBitSafeOp = bitArr.Get(3);
            }
        }

        public bool FaultBitEvent
        {
            get { return _faultBitEvent; }
            set
            {
                _faultBitEvent = value;
                OnPropertyChanged("FaultBitEvent");
                OnParameterChangedFaultBit();
            }
        }

        public bool FaultBitPowerOff
        {
            get { return _faultBitPowerOff; }
            set
            {
                _faultBitPowerOff = value;
                OnPropertyChanged("FaultBitPowerOff");
                OnParameterChangedFaultBit();
            }
        }

        public bool FaultBitStop
        {
            get { return _faultBitStop; }
            set
            {
                _faultBitStop = value;
                OnPropertyChanged("FaultBitStop");
                OnParameterChangedFaultBit();
            }
        }

        public bool FaultBitSafeOp
        {
            get { return _faultBitSafeOp; }
            set
            {
                _faultBitSafeOp = value;
                OnPropertyChanged("FaultBitSafeOp");
                OnParameterChangedFaultBit();
            }
        }

        /// <summary>
        /// Same four-bit split. The result is repacked by OnParameterChangedQstop and sent as
        /// QSTOP_ERR_POLICY.
        /// </summary>
        public int BitValueQstopErrPolicy
        {
            get { return _bitValueQstopErrPolicy; }

            set
            {
                _bitValueQstopErrPolicy = value;
                var bitArr = new BitArray(new[] { value });
                QstopEvent = bitArr.Get(0);
                QstopStop = bitArr.Get(1);
                QstopPowerOff = bitArr.Get(2);
                QstopSafeOp = bitArr.Get(3);
            }
        }

        public bool QstopEvent
        {
            get { return _qstopEvent; }
            set
            {
                _qstopEvent = value;
                OnPropertyChanged("QstopEvent");
                OnParameterChangedQstop();
            }
        }

        public bool QstopPowerOff
        {
            get { return _qstopPowerOff; }
            set
            {
                _qstopPowerOff = value;
                OnPropertyChanged("QstopPowerOff");
                OnParameterChangedQstop();
            }
        }

        public bool QstopStop
        {
            get { return _qstopStop; }
            set
            {
                _qstopStop = value;
                OnPropertyChanged("QstopStop");
                OnParameterChangedQstop();
            }
        }

        public bool QstopSafeOp
        {
            get { return _qstopSafeOp; }
            set
            {
                _qstopSafeOp = value;
                OnPropertyChanged("QstopSafeOp");
                OnParameterChangedQstop();
            }
        }

        /// <summary>
        /// Same four-bit split. The result is repacked by OnParameterChangedEmergency and sent as
        /// EMCY_ERR_POLICY.
        /// </summary>
        public int BitValueEmergencyErrPolicy
        {
            get { return _bitValueEmergencyErrPolicy; }

            set
            {
                _bitValueEmergencyErrPolicy = value;
                var bitArr = new BitArray(new[] { value });
                EmergencyEvent = bitArr.Get(0);
                EmergencyStop = bitArr.Get(1);
                EmergencyPowerOff = bitArr.Get(2);
                EmergencySafeOp = bitArr.Get(3);
            }
        }

        public bool EmergencyEvent
        {
            get { return _emergencyEvent; }
            set
            {
                _emergencyEvent = value;
                OnPropertyChanged("EmergencyEvent");
                OnParameterChangedEmergency();
            }
        }

        public bool EmergencyPowerOff
        {
            get { return _emergencyPowerOff; }
            set
            {
                _emergencyPowerOff = value;
                OnPropertyChanged("EmergencyPowerOff");
                OnParameterChangedEmergency();
            }
        }

        public bool EmergencyStop
        {
            get { return _emergencyStop; }
            set
            {
                _emergencyStop = value;
                OnPropertyChanged("EmergencyStop");
                OnParameterChangedEmergency();
            }
        }

        public bool EmergencySafeOp
        {
            get { return _emergencySafeOp; }
            set
            {
                _emergencySafeOp = value;
                OnPropertyChanged("EmergencySafeOp");
                OnParameterChangedEmergency();
            }
        }

        /// <summary>
        /// Same four-bit split. The result is repacked by OnParameterChangedNodeDisconnect and sent
        /// under the name HBT_ERR_POLICY.
        /// </summary>
        public int BitValueNodeDisconnectErrPolicy
        {
            get { return _bitValueNodeDisconnectErrPolicy; }

            set
            {
                _bitValueNodeDisconnectErrPolicy = value;
                var bitArr = new BitArray(new[] { value });
                NodeDisconnectEvent = bitArr.Get(0);
                NodeDisconnectStop = bitArr.Get(1);
                NodeDisconnectPowerOff = bitArr.Get(2);
                NodeDisconnectSafeOp = bitArr.Get(3);
            }
        }

        public bool NodeDisconnectEvent
        {
            get { return _nodeDisconnectEvent; }
            set
            {
                _nodeDisconnectEvent = value;
                OnPropertyChanged("NodeDisconnectEvent");
                OnParameterChangedNodeDisconnect();
            }
        }

        public bool NodeDisconnectPowerOff
        {
            get { return _nodeDisconnectPowerOff; }
            set
            {
                _nodeDisconnectPowerOff = value;
                OnPropertyChanged("NodeDisconnectPowerOff");
                OnParameterChangedNodeDisconnect();
            }
        }

        public bool NodeDisconnectStop
        {
            get { return _nodeDisconnectStop; }
            set
            {
                _nodeDisconnectStop = value;
                OnPropertyChanged("NodeDisconnectStop");
                OnParameterChangedNodeDisconnect();
            }
        }

        public bool NodeDisconnectSafeOp
        {
            get { return _nodeDisconnectSafeOp; }
            set
            {
                _nodeDisconnectSafeOp = value;
                OnPropertyChanged("NodeDisconnectSafeOp");
                OnParameterChangedNodeDisconnect();
            }
        }

        /// <summary>
        /// Same four-bit split. The result is repacked by OnParameterChangedFbError and sent as
        /// FB_ERR_POLICY.
        /// </summary>
        public int BitValueFbErrPolicy
        {
            get { return _bitValueFbErrPolicy; }

            set
            {
                _bitValueFbErrPolicy = value;
                var bitArr = new BitArray(new[] { value });
                FbErrorEvent = bitArr.Get(0);
                FbErrorStop = bitArr.Get(1);
                FbErrorPowerOff = bitArr.Get(2);
                FbErrorSafeOp = bitArr.Get(3);
            }
        }

        public bool FbErrorEvent
        {
            get { return _fbErrorEvent; }
            set
            {
                _fbErrorEvent= value;
                OnPropertyChanged("FbErrorEvent");
                OnParameterChangedFbError();
            }
        }

        public bool FbErrorPowerOff
        {
            get { return _fbErrorPowerOff; }
            set
            {
                _fbErrorPowerOff = value;
                OnPropertyChanged("FbErrorPowerOff");
                OnParameterChangedFbError();
            }
        }

        public bool FbErrorStop
        {
            get { return _fbErrorStop; }
            set
            {
                _fbErrorStop = value;
                OnPropertyChanged("FbErrorStop");
                OnParameterChangedFbError();
            }
        }

        public bool FbErrorSafeOp
        {
            get { return _fbErrorSafeOp; }
            set
            {
                _fbErrorSafeOp = value;
                OnPropertyChanged("FbErrorSafeOp");
                OnParameterChangedFbError();
            }
        }


        /// <summary>
        /// Raises notification only. NotAllPoliciesVisibility is recomputed just when
        /// QuickStopBehaviourSourceIndex is set, so after changing this flag, assign the index
        /// again to refresh the visibility.
        /// </summary>
        public bool GlobalErrorPoliciesEnabled
        {
            get { return _globalErrorPoliciesEnabled; }
            set
            {
                _globalErrorPoliciesEnabled = value;
                OnPropertyChanged("GlobalErrorPoliciesEnabled");
            }
        }
        public string GlobalErrorPoliciesVisibility
        {
            get { return _globalErrorPoliciesVisibility; }
            set
            {
                _globalErrorPoliciesVisibility = value;
                OnPropertyChanged("GlobalErrorPoliciesVisibility");
            }
        }

        public string NotAllPoliciesVisibility
        {
            get { return _notAllPoliciesVisibility; }
            set
            {
                _notAllPoliciesVisibility = value;
                OnPropertyChanged("NotAllPoliciesVisibility");
            }
        }
        
        
        /// <summary>
        /// Replacing the collection does not re-run the index setter. The next index assignment
        /// uses the new Count for its bounds check and the new keys for its lookup.
        /// </summary>
        public ObservableCollection<KeyValuePair<int, string>> QuickStopBehaviourSource
        {
            get { return _quickStopBehaviourSource; }
            set
            {
                _quickStopBehaviourSource = value;
                OnPropertyChanged("QuickStopBehaviourSource");
            }
        }

        /// <summary>
        /// The view binds this as a position in QuickStopBehaviourSource, and the matching key is
        /// sent as 0x605A. The extra options show only when global policies are enabled and the
        /// key is 5 or more. Example: 6 with global enabled gives "Visible", and 2 gives
        /// "Hidden".
        /// </summary>
        public int QuickStopBehaviourSourceIndex
        {
            get { return _quickStopBehaviourSourceIndex; }
            set 
            { 
                _quickStopBehaviourSourceIndex = value;
                // A position inside the list is mapped to its key, and any other value is used as
                // the key unchanged. Example: 3 gives key 5 and 4 gives key 6, while 9 or -1 fall
                // outside 0 to 4 and are passed as 9 or -1.
                int key = value >= 0 && value < _quickStopBehaviourSource.Count ? _quickStopBehaviourSource[value].Key : value;
                OnPropertyChanged("QuickStopBehaviourSourceIndex");
                // This check must come first. Without it, a key of 5 or 6 would show the extra
                // options even while global policies are disabled.
                if (!_globalErrorPoliciesEnabled)
                {
                    NotAllPoliciesVisibility = "Hidden";
                }
                else
                {
                    NotAllPoliciesVisibility = key >= 5 ? "Visible" : "Hidden" ;
                }

                // Sent after the visibility update, and sent on every assignment even when the key
                // is unchanged.
                OnParameterChanged("0x605A", key);
            }
        }

        public ObservableCollection<KeyValuePair<int, string>> HaltBehaviorSource
        {
            get { return _haltBehaviorSource; }
            set
            {
                _haltBehaviorSource = value;
                OnPropertyChanged("HaltBehaviorSource");
            }
        }

        /// <summary>
        /// Accepts 1 or 2, the keys in HaltBehaviorSource, and stores anything else as 2. Example:
        /// 0 or 7 is stored as 2, while 1 stays 1.
        /// </summary>
        public int HaltBehaviorSourceIndex
        {
            get { return _haltBehaviorSourceIndex; }
            set
            {
                _haltBehaviorSourceIndex = value;
                if (_haltBehaviorSourceIndex > 2 || _haltBehaviorSourceIndex < 1)
                {
                    _haltBehaviorSourceIndex = 2;
                }
                OnPropertyChanged("HaltBehaviorSourceIndex");
                OnParameterChanged("0x605D", value);
            }
        }

        public ObservableCollection<KeyValuePair<int, string>> AbortConnectionBehaviorSource
        {
            get { return _abortConnectionBehaviorSource; }
            set
            {
                _abortConnectionBehaviorSource = value;
                OnPropertyChanged("AbortConnectionBehaviorSource");
            }
        }

        /// <summary>
        /// The value is stored and sent under 0x6007 as given, with no bounds check against
        /// AbortConnectionBehaviorSource.
        /// </summary>
        public int AbortConnectionBehaviorSourceIndex
        {
            get { return _abortConnectionBehaviorSourceIndex; }
            set
            {
                _abortConnectionBehaviorSourceIndex = value;
                OnPropertyChanged("AbortConnectionBehaviorSourceIndex");
                OnParameterChanged("0x6007", value);
            }
        }

        public ObservableCollection<KeyValuePair<int, string>> DriveFaultBehaviorSource
        {
            get { return _driveFaultBehaviorSource; }
            set
            {
                _driveFaultBehaviorSource = value;
                OnPropertyChanged("DriveFaultBehaviorSource");
            }
        }

        /// <summary>
        /// Because the keys of DriveFaultBehaviorSource equal their positions, the index sent under
        /// 0x605E is the selected key.
        /// </summary>
        public int DriveFaultBehaviorSourceIndex
        {
            get { return _driveFaultBehaviorSourceIndex; }
            set
            {
                _driveFaultBehaviorSourceIndex = value;
                OnPropertyChanged("DriveFaultBehaviorSourceIndex");
                OnParameterChanged("0x605E", value);
            }
        }


        /// <summary>
        /// Sent under 0x6085 with no range check, so zero or negative values pass through.
        /// </summary>
        public int DriveQuickStopDeceleration
        {
            get { return _driveQuickStopDeceleration; }
            set
            {
                _driveQuickStopDeceleration = value;
                OnPropertyChanged("DriveQuickStopDeceleration");
                OnParameterChanged("0x6085", value);
            }
        }

        /// <summary>
        /// Exposes _driveQuickStopDecelerationIsEnabledBackground, and notifies under this
        /// property's name. It is not set anywhere in this class.
        /// </summary>
        public string DriveQuickStopDecelerationBackground
        {
            get { return _driveQuickStopDecelerationIsEnabledBackground; }
            set
            {
                _driveQuickStopDecelerationIsEnabledBackground = value;
                OnPropertyChanged("DriveQuickStopDecelerationBackground");
            }
        }

        /// <summary>
        /// Sent under 0x6084 with no range check.
        /// </summary>
        public int DriveProfileDeceleration
        {
            get { return _driveProfileDeceleration; }
            set
            {
                _driveProfileDeceleration = value;
                OnPropertyChanged("DriveProfileDeceleration");
                OnParameterChanged("0x6084", value);
            }
        }

        public string DriveProfileDecelerationBackground
        {
            get { return _driveProfileDecelerationBackground; }
            set
            {
                _driveProfileDecelerationBackground = value;
                OnPropertyChanged("DriveProfileDecelerationBackground");
            }
        }

        /// <summary>
        /// The parameter name is the exact string 0x2f75 in lower-case hex, unlike the upper-case
        /// names used above.
        /// </summary>
        public int NumberofMissedSetPointsBeforeQuickStop
        {
            get { return _numberofMissedSetPointsBeforeQuickStop; }
            set
            {
                _numberofMissedSetPointsBeforeQuickStop = value;
                OnPropertyChanged("NumberofMissedSetPointsBeforeQuickStop");
                OnParameterChanged("0x2f75", value);
            }
        }

        public string NumberofMissedSetPointsBeforeQuickStopBackground
        {
            get { return _numberofMissedSetPointsBeforeQuickStopBackground; }
            set
            {
                _numberofMissedSetPointsBeforeQuickStopBackground = value;
                OnPropertyChanged("NumberofMissedSetPointsBeforeQuickStopBackground");
            }
        }
        
        
        
        /// <summary>
        /// Raises notification only; nothing in this class reads it.
        /// </summary>
        public bool SetEtherCatInitCommand
        {
            get { return _setEtherCatInitCommand; }
            set
            {
                _setEtherCatInitCommand = value;
                OnPropertyChanged("SetEtherCatInitCommand");
            }
        }
        #endregion Public Properties

        #region Overrides

        /// <summary>
        /// The handler is detached from the old model before being attached to the current
        /// ToolModel, so the old model stops calling TargetChanged and a repeated attach cannot add
        /// a second handler. The null checks cover the first assignment, where there is no old
        /// model, and clearing, where there is no new one. The base class runs last, after the
        /// handlers are moved.
        /// </summary>
        protected override void OnToolModelChange(GmasConfiguratorToolModel oldModel)
        {
            if (oldModel != null)
            {
                oldModel.SelectedTargetChanged -= TargetChanged;
            }
            if (ToolModel != null)
            {
                ToolModel.SelectedTargetChanged += TargetChanged;
            }
            base.OnToolModelChange(oldModel);
        }

        #endregion 

        #region Private Methods

        /// <summary>
        /// Runs on each SelectedTargetChanged raised by whichever ToolModel is attached; the sender
        /// and arguments are ignored.
        /// </summary>
        private void TargetChanged(object sender, Target.Model.TargetSelectionEventArgs eventArgs)
        {
            //Fill model with information from controller:
            GetRangeParameter(); 
        }

        /// <summary>
        /// Rebuilds the PHY policy integer from the stored upper bits and the current flags.
        /// Example: with a stored value of 0x35, Event true, PowerOff true and the other flags
        /// false, 0x35 &amp; 0xFFF0 = 0x30, and 0x30 + 1 + 4 = 0x35.
        /// </summary>
        private void OnParameterChangedPhyErr()
        {
            // The mask clears bits 0 to 3, so each later += acts as a bitwise OR and cannot carry
            // into the upper bits. Bits 16 and up, including the sign, are dropped: -1 becomes
            // 0xFFF0 and 0x10005 becomes 0.
            int val = _bitValuePhyErrPolicy & 0xFFF0;
            if (PhyErrEvent)
            {
                val += 1;
            }
            if (PhyErrStop)
            {
                val += 2;
            }
            if (PhyErrPowerOff)
            {
                val += 4;
            }
            if (PhyErrSafeOp)
            {
                val += 8;
            }
            OnParameterChanged("PHY_ERR_POLICY", val);
        }

        /// <summary>
        /// Same repacking as the PHY group, using the AL flags and the stored AL integer.
        /// </summary>
        private void OnParameterChangedAl()
        {
            int val = _bitValueAlErrPolicy & 0xFFF0;
            if (AlEvent)
            {
                val += 1;
            }
            if (AlStop)
            {
                val += 2;
            }
            if (AlPowerOff)
            {
                val += 4;
            }
            if (AlSafeOp)
            {
                val += 8;
            }
            OnParameterChanged("AL_ERR_POLICY", val);
        }

        /// <summary>
        /// Same repacking as the PHY group, using the unexpected-motion flags and their stored
        /// integer.
        /// </summary>
        private void OnParameterChangedUnexMo()
        {
            int val = _bitValueUnexMoErrPolicy & 0xFFF0;
            if (UnexMoEvent)
            {
                val += 1;
            }
            if (UnexMoStop)
            {
                val += 2;
            }
            if (UnexMoPowerOff)
            {
                val += 4;
            }
            if (UnexMoSafeOp)
            {
                val += 8;
            }
            OnParameterChanged("UNEX_MO_ERR_POLICY", val);
        }

        /// <summary>
        /// Same repacking as the PHY group, sent as FAULT_ERR_POLICY.
        /// </summary>
        private void OnParameterChangedFaultBit()
        {
            int val = _bitValueFaultBitErrPolicy & 0xFFF0;
            if (FaultBitEvent)
            {
                val += 1;
            }
            if (FaultBitStop)
            {
                val += 2;
            }
            if (FaultBitPowerOff)
            {
                val += 4;
            }
            if (FaultBitSafeOp)
            {
                val += 8;
            }
            OnParameterChanged("FAULT_ERR_POLICY", val);
        }


        

        /// <summary>
        /// Same repacking as the PHY group, sent as QSTOP_ERR_POLICY.
        /// </summary>
        private void OnParameterChangedQstop()
        {
            int val = _bitValueQstopErrPolicy & 0xFFF0;
            if (QstopEvent)
            {
                val += 1;
            }
            if (QstopStop)
            {
                val += 2;
            }
            if (QstopPowerOff)
            {
                val += 4;
            }
            if (QstopSafeOp)
            {
                val += 8;
            }
            OnParameterChanged("QSTOP_ERR_POLICY", val);
        }

        /// <summary>
        /// Same repacking as the PHY group, sent as EMCY_ERR_POLICY.
        /// </summary>
        private void OnParameterChangedEmergency()
        {
            int val = _bitValueEmergencyErrPolicy & 0xFFF0;
            if (EmergencyEvent)
            {
                val += 1;
            }
            if (EmergencyStop)
            {
                val += 2;
            }
            if (EmergencyPowerOff)
            {
                val += 4;
            }
            if (EmergencySafeOp)
            {
                val += 8;
            }
            OnParameterChanged("EMCY_ERR_POLICY", val);
        }

        /// <summary>
        /// Same repacking as the PHY group; the node-disconnect flags go out under HBT_ERR_POLICY.
        /// </summary>
        private void OnParameterChangedNodeDisconnect()
        {
            int val = _bitValueNodeDisconnectErrPolicy & 0xFFF0;
            if (NodeDisconnectEvent)
            {
                val += 1;
            }
            if (NodeDisconnectStop)
            {
                val += 2;
            }
            if (NodeDisconnectPowerOff)
            {
                val += 4;
            }
            if (NodeDisconnectSafeOp)
            {
                val += 8;
            }
            OnParameterChanged("HBT_ERR_POLICY", val);
        }

        /// <summary>
        /// Same repacking as the PHY group, sent as FB_ERR_POLICY.
        /// </summary>
        private void OnParameterChangedFbError()
        {
            int val = _bitValueFbErrPolicy & 0xFFF0;
            if (FbErrorEvent)
            {
                val += 1;
            }
            if (FbErrorStop)
            {
                val += 2;
            }
            if (FbErrorPowerOff)
            {
                val += 4;
            }
            if (FbErrorSafeOp)
            {
                val += 8;
            }
            OnParameterChanged("FB_ERR_POLICY", val);
        }

        /// <summary>
        /// Forwards the update source unchanged to the inherited OnUpdatePage and adds no
        /// page-specific work.
        /// </summary>
        public override void UpdatePage(UpdateSource source)
        {
            OnUpdatePage(source);
        }

        #endregion
    }
}
