/*
 * Keeps a single-axis drive's live values and a view's editable settings in step, in both
 * directions. TargetModel_PropertyChanged copies each changed target value into a bindable
 * property while _updateFromModel is true, so the property setters do not write the value back.
 * When that flag is false, the same setters push user edits to SelectedTarget or SelectedDrive.
 * RefreshParametersOnce pulls a full snapshot from the target: I/O masks, status text, sine-test
 * settings, output values and modulo mode. RefreshParameters rereads the live input ports and
 * input-logic fields, and ProcessStatusRegister derives the safety flags from StatusRegister.
 * UnitMode chooses the visible tab and the sine command, and AddOrRemoveStepperModes edits the
 * drive-mode list on the dispatcher thread.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Windows;
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using SyreLio.Target.Model;
using SyreLio.Target.Model.ErrorHandling;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.Properties;
using SyreLio.Tools.Model.SineTester;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents;


namespace SyreLio.Tools.Model.Drive
{
    /// <summary>
    /// This class represnt tool model of single axis motion tool model
    /// </summary>
    [Serializable]
    public class SingleAxisMotionToolModel : AxisMotionToolModel, ISineTesterModel
    {
        /// <summary>
        /// Used only to trace the name of each target property change before it is dispatched.
        /// </summary>
        private readonly ILog log = LogManager.GetLogger<SingleAxisMotionToolModel>();
        /// <summary>
        /// Starts true; a change from the view is copied into the target's MotionParameters by the
        /// SineStepRunHeld setter.
        /// </summary>
        private bool _sineStepRunHeld = true;

        #region ctor

        /// <summary>
        /// A new model starts in position-loop mode with the stepper current set to 100, the same
        /// value ClearParameters restores.
        /// </summary>
        public SingleAxisMotionToolModel()
        {
            UnitMode = UnitMode.PositionLoop;
            this.MotionAreaStepperCurOfCL = 100;
            SetMaxDefaultWidth = true;
            IsRestrictToMaxSize = true;
        }

        #endregion

        #region Properties

        /// <summary>
        /// True only while RefreshParametersOnce runs. The OB1 and OB2 setters read it so that
        /// values being loaded from the target are not pushed back to it.
        /// </summary>
        public bool RefreshingParametersOnce { get; private set; }

        private float _reactiveCurrent;
        public float ReactiveCurrent
        {
            get { return _reactiveCurrent; }
            set
            {
                // The value is rounded to two decimals before it is compared and stored. For
                // example, setting 1.234 and then 1.231 stores 1.23 both times, and only the first
                // set raises a notification.
                if (_reactiveCurrent != (float)Math.Round(value, 2))
                {
                    _reactiveCurrent = (float)Math.Round(value, 2);
                    NotifyPropertyChanged("ReactiveCurrent");
                }
            }
        }

        /// <summary>
        /// This and the following status-area properties are display-only: their setters notify
        /// listeners but never write to the drive.
        /// </summary>
        private double _statusAreaMotionPositionError;
        public double StatusAreaMotionPositionError
        {
            get { return _statusAreaMotionPositionError; }
            set
            {
                if (_statusAreaMotionPositionError != value)
                {
                    _statusAreaMotionPositionError = value;
                    NotifyPropertyChanged("StatusAreaMotionPositionError");
                }
            }
        }

        private double _statusAreaMotionVelocityError;
        public double StatusAreaMotionVelocityError
        {
            get { return _statusAreaMotionVelocityError; }
            set
            {
                if (_statusAreaMotionVelocityError != value)
                {
                    _statusAreaMotionVelocityError = value;
                    NotifyPropertyChanged("StatusAreaMotionVelocityError");
                }
            }
        }

        private string _statusAreaMotionLastDriverFault;
        public string StatusAreaMotionLastDriverFault
        {
            get { return _statusAreaMotionLastDriverFault; }
            set
            {
                if (_statusAreaMotionLastDriverFault != value)
                {
                    _statusAreaMotionLastDriverFault = value;
                    NotifyPropertyChanged("StatusAreaMotionLastDriverFault");
                }
            }
        }

        /// <summary>
        /// Built in RefreshParametersOnce from ProductInfo.Inputs, a fixed per-product mask, and
        /// kept separate from StatusAreaIODigitalInputs, which RefreshParameters fills from the
        /// live InputPorts bits.
        /// </summary>
        private DigitalInputs _statusAreaIODigitalInputsState;
        public DigitalInputs StatusAreaIODigitalInputsState
        {
            get { return _statusAreaIODigitalInputsState; }
            set
            {
                if (_statusAreaIODigitalInputsState != value)
                {
                    _statusAreaIODigitalInputsState = value;
                    NotifyPropertyChanged("StatusAreaIODigitalInputsState");
                }
            }
        }

        /// <summary>
        /// Live input state, rebuilt from InputPorts bits 16-21 and 29-31 each time
        /// RefreshParameters runs while connected.
        /// </summary>
        private DigitalInputs _statusAreaIODigitalInputs;
        public DigitalInputs StatusAreaIODigitalInputs
        {
            get { return _statusAreaIODigitalInputs; }
            set
            {
                if (_statusAreaIODigitalInputs != value)
                {
                    _statusAreaIODigitalInputs = value;
                    NotifyPropertyChanged("StatusAreaIODigitalInputs");
                }
            }
        }

        private DigitalOutputs _statusAreaIODigitalOutputsState;
        public DigitalOutputs StatusAreaIODigitalOutputsState
        {
            get { return _statusAreaIODigitalOutputsState; }
            set
            {
                if (_statusAreaIODigitalOutputsState != value)
                {
                    _statusAreaIODigitalOutputsState = value;
                    NotifyPropertyChanged("StatusAreaIODigitalOutputsState");
                }
            }
        }

        /// <summary>
        /// Output value mirrored from the target. User edits are written back to
        /// SingleAxisTargetModel.OB1.
        /// </summary>
        private int _ob1;
        public int OB1
        {
            get { return _ob1; }
            set
            {
                if (_ob1 != value)
                {
                    _ob1 = value;
                    NotifyPropertyChanged("OB1");
                    // The write-back is skipped while a target event is being applied or a full
                    // refresh is loading, so loaded values are not echoed to the drive. The cast
                    // throws if SelectedTarget is any other target type.
                    if (!_updateFromModel && !RefreshingParametersOnce && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB1 = _ob1;
                    }
                }
            }
        }

        private int _ob2;
        public int OB2
        {
            get { return _ob2; }
            set
            {
                if (_ob2 != value)
                {
                    _ob2 = value;
                    NotifyPropertyChanged("OB2");
                    if (!_updateFromModel && !RefreshingParametersOnce && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB2 = _ob2;
                    }
                }
            }
        }

        private int _ob3;
        public int OB3
        {
            get { return _ob3; }
            set
            {
                if (_ob3 != value)
                {
                    _ob3 = value;
                    NotifyPropertyChanged("OB3");
                    // Unlike OB1 and OB2, this guard does not test RefreshingParametersOnce.
                    // Unless _updateFromModel is set, the assignment made in RefreshParametersOnce
                    // writes the value it just read back to the target.
                    if (!_updateFromModel && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB3 = _ob3;
                    }
                }
            }
        }

        private int _ob4;
        public int OB4
        {
            get { return _ob4; }
            set
            {
                if (_ob4 != value)
                {
                    _ob4 = value;
                    NotifyPropertyChanged("OB4");
                    if (!_updateFromModel && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB4 = _ob4;
                    }
                }
            }
        }

        private int _ob5;
        public int OB5
        {
            get { return _ob5; }
            set
            {
                if (_ob5 != value)
                {
                    _ob5 = value;
                    NotifyPropertyChanged("OB5");
                    if (!_updateFromModel && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB5 = _ob5;
                    }
                }
            }
        }

        private int _ob6;
        public int OB6
        {
            get { return _ob6; }
            set
            {
                if (_ob6 != value)
                {
                    _ob6 = value;
                    NotifyPropertyChanged("OB6");
                    if (!_updateFromModel && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB6 = _ob6;
                    }
                }
            }
        }

        private int _ob14;
        public int OB14
        {
            get { return _ob14; }
            set
            {
                if (_ob14 != value)
                {
                    _ob14 = value;
                    NotifyPropertyChanged("OB14");
                    if (!_updateFromModel && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB14 = _ob14;
                    }
                }
            }
        }

        private int _ob15;
        public int OB15
        {
            get { return _ob15; }
            set
            {
                if (_ob15 != value)
                {
                    _ob15 = value;
                    NotifyPropertyChanged("OB15");
                    if (!_updateFromModel && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB15 = _ob15;
                    }
                }
            }
        }

        private int _ob16;
        public int OB16
        {
            get { return _ob16; }
            set
            {
                if (_ob16 != value)
                {
                    _ob16 = value;
                    NotifyPropertyChanged("OB16");
                    if (!_updateFromModel && SelectedTarget != null)
                    {
                        ((SingleAxisTargetModel)SelectedTarget).OB16 = _ob16;
                    }
                }
            }
        }

        /// <summary>
        /// Safety-input flags are derived only in ProcessStatusRegister, from StatusRegister bits.
        /// </summary>
        private bool _statusAreaIOSafetyInput1;
        public bool StatusAreaIOSafetyInput1
        {
            get { return _statusAreaIOSafetyInput1; }
            set
            {
                if (_statusAreaIOSafetyInput1 != value)
                {
                    _statusAreaIOSafetyInput1 = value;
                    NotifyPropertyChanged("StatusAreaIOSafetyInput1");
                }
            }
        }

        private bool _statusAreaIOSafetyInput2;
        public bool StatusAreaIOSafetyInput2
        {
            get { return _statusAreaIOSafetyInput2; }
            set
            {
                if (_statusAreaIOSafetyInput2 != value)
                {
                    _statusAreaIOSafetyInput2 = value;
                    NotifyPropertyChanged("StatusAreaIOSafetyInput2");
                }
            }
        }

        private bool _statusAreaIOSafetyInputErr;
        public bool StatusAreaIOSafetyInputErr
        {
            get { return _statusAreaIOSafetyInputErr; }
            set
            {
                if (_statusAreaIOSafetyInputErr != value)
                {
                    _statusAreaIOSafetyInputErr = value;
                    NotifyPropertyChanged("StatusAreaIOSafetyInputErr");
                }
            }
        }

        private bool _statusAreaIOSafetyInputErrEnable;
        public bool StatusAreaIOSafetyInputErrEnable
        {
            get { return _statusAreaIOSafetyInputErrEnable; }
            set
            {
                if (_statusAreaIOSafetyInputErrEnable != value)
                {
                    _statusAreaIOSafetyInputErrEnable = value;
                    NotifyPropertyChanged("StatusAreaIOSafetyInputErrEnable");
                }
            }
        }

        /// <summary>
        /// Holds bits 1-4 of the target's IL1, a value from 0 to 15. It is -1 when no connected
        /// single-axis target is selected.
        /// </summary>
        private int _statusAreaInputLogic1;
        public int StatusAreaInputLogic1
        {
            get { return _statusAreaInputLogic1; }
            set
            {
                if (_statusAreaInputLogic1 != value)
                {
                    _statusAreaInputLogic1 = value;
                    NotifyPropertyChanged("StatusAreaInputLogic1");
                }
            }
        }

        private int _statusAreaInputLogic2;
        public int StatusAreaInputLogic2
        {
            get { return _statusAreaInputLogic2; }
            set
            {
                if (_statusAreaInputLogic2 != value)
                {
                    _statusAreaInputLogic2 = value;
                    NotifyPropertyChanged("StatusAreaInputLogic2");
                }
            }
        }

        private int _statusAreaInputLogic3;
        public int StatusAreaInputLogic3
        {
            get { return _statusAreaInputLogic3; }
            set
            {
                if (_statusAreaInputLogic3 != value)
                {
                    _statusAreaInputLogic3 = value;
                    NotifyPropertyChanged("StatusAreaInputLogic3");
                }
            }
        }

        private int _statusAreaInputLogic4;
        public int StatusAreaInputLogic4
        {
            get { return _statusAreaInputLogic4; }
            set
            {
                if (_statusAreaInputLogic4 != value)
                {
                    _statusAreaInputLogic4 = value;
                    NotifyPropertyChanged("StatusAreaInputLogic4");
                }
            }
        }

        private int _statusAreaInputLogic5;
        public int StatusAreaInputLogic5
        {
            get { return _statusAreaInputLogic5; }
            set
            {
                if (_statusAreaInputLogic5 != value)
                {
                    _statusAreaInputLogic5 = value;
                    NotifyPropertyChanged("StatusAreaInputLogic5");
                }
            }
        }

        private int _statusAreaInputLogic6;
        public int StatusAreaInputLogic6
        {
            get { return _statusAreaInputLogic6; }
            set
            {
                if (_statusAreaInputLogic6 != value)
                {
                    _statusAreaInputLogic6 = value;
                    NotifyPropertyChanged("StatusAreaInputLogic6");
                }
            }
        }

        /// <summary>
        /// Modulo mode as shown in the view. SetModuloMode fills it from the target, and a user
        /// change rewrites bits 6 and 7 of the drive's PositioningOptions.
        /// </summary>
        private ModuloModeEnum _moduloMode;
        public ModuloModeEnum ModuloMode
        {
            get { return _moduloMode; }
            set
            {
                if (_moduloMode != value)
                {
                    _moduloMode = value;
                    NotifyPropertyChanged("ModuloMode");
                    // Only user changes reach the drive. Values arriving through
                    // TargetModel_PropertyChanged leave PositioningOptions alone.
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        // Reads the current PO value first so the other option bits are kept. Only
                        // bits 6-7 are replaced.
                        int positioningOptions = SelectedDrive.GetBestParamValueAsInteger("PO");
                        // Clears the two modulo bits with mask 0xc0 and then ORs in the enum value
                        // shifted left by 6. For example, PO 0x1F5 with an enum value of 2 becomes
                        // 0x135 | 0x80 = 0x1B5.
                        positioningOptions &= ~0xc0;
                        SelectedDrive.PositioningOptions = positioningOptions | ((int)_moduloMode << 6);
                    }
                }
            }
        }

        #endregion

        /// <summary>
        /// Applies one target property change to the matching view property. _updateFromModel stays
        /// true until the base handler has also run, so neither level writes the value back to the
        /// target.
        /// </summary>
        protected override void TargetModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            _updateFromModel = true;
            // Changes from other sender types skip the switch but still reach the base handler
            // below.
            if (sender is SingleAxisTargetModel)
            {
                // Names with no case below are ignored here and left to the base handler.
                log.Trace(e.PropertyName);
                switch (e.PropertyName)
                {
                    //status area
                    case "ReactiveCurrent":
                        {
                            ReactiveCurrent = ((SingleAxisTargetModel)sender).ReactiveCurrent;
                            break;
                        }
                    case "PositionError":
                        {
                            StatusAreaMotionPositionError = ((SingleAxisTargetModel)sender).PositionError;
                            break;
                        }
                    case "VelocityError":
                        {
                            StatusAreaMotionVelocityError = ((SingleAxisTargetModel)sender).VelocityError;
                            break;
                        }
                    // The fault text is derived through DeviceErrorProcessor, not copied as a raw
                    // value.
                    case "LastDriveFault":
                        {
                            setLastDriveFault((SingleAxisTargetModel)sender);
                            break;
                        }
                    case "OB1":
                        {
                            OB1 = ((SingleAxisTargetModel)sender).OB1;
                            break;
                        }
                    case "OB2":
                        {
                            OB2 = ((SingleAxisTargetModel)sender).OB2;
                            break;
                        }
                    case "OB3":
                        {
                            OB3 = ((SingleAxisTargetModel)sender).OB3;
                            break;
                        }
                    case "OB4":
                        {
                            OB4 = ((SingleAxisTargetModel)sender).OB4;
                            break;
                        }
                    case "OB5":
                        {
                            OB5 = ((SingleAxisTargetModel)sender).OB5;
                            break;
                        }
                    case "OB6":
                        {
                            OB6 = ((SingleAxisTargetModel)sender).OB6;
                            break;
                        }
                    case "OB14":
                        {
                            OB14 = ((SingleAxisTargetModel)sender).OB14;
                            break;
                        }
                    case "OB15":
                        {
                            OB15 = ((SingleAxisTargetModel)sender).OB15;
                            break;
                        }
                    case "OB16":
                        {
                            OB16 = ((SingleAxisTargetModel)sender).OB16;
                            break;
                        }
                    // Both names lead to the same recomputation, because the modulo mode is read
                    // from bits of PositioningOptions.
                    case "PositioningOptions":
                    case "ModuloMode":
                        {
                            SetModuloMode((SingleAxisTargetModel)sender);
                            break;
                        }
                    // Sine-test values are copied as received. The frequency clamping is applied
                    // only in RefreshParametersOnce.
                    case "AmplitudeHigh":
                        {
                            AmplitudeHigh = ((SingleAxisTargetModel)sender).AmplitudeHigh;
                            break;
                        }
                    case "FrequencyHigh":
                        {
                            FrequencyHigh = ((SingleAxisTargetModel)sender).FrequencyHigh;
                            break;
                        }
                    case "AmplitudeLow":
                        {
                            AmplitudeLow = ((SingleAxisTargetModel)sender).AmplitudeLow;
                            break;
                        }
                    case "FrequencyLow":
                        {
                            FrequencyLow = ((SingleAxisTargetModel)sender).FrequencyLow;
                            break;
                        }
                    case "OffsetSignal":
                        {
                            OffsetSignal = ((SingleAxisTargetModel)sender).OffsetSignal;
                            break;
                        }
                    case "SlopeOffset":
                        {
                            SlopeOffset = ((SingleAxisTargetModel)sender).SlopeOffset;
                            break;
                        }
                }
            }
            // Runs after the local mapping and still inside the _updateFromModel window.
            base.TargetModel_PropertyChanged(sender, e);
            // Reset only at the end of the method, so properties set by the user afterwards are
            // pushed to the target again.
            _updateFromModel = false;

        }

        /// <summary>
        /// After masking, the value can only be 0 to 3, so the switch has no default case.
        /// </summary>
        private void SetModuloMode(SingleAxisTargetModel target)
        {
            // The modulo mode sits in bits 6 and 7 of PositioningOptions. For example 0x80 gives
            // 2. A connected drive with firmware older than PU_VU_FirmwareVersion is always shown
            // as Normal, whatever those bits hold.
            int PO = target.Connected && target.FirmwareMainVersion < NotationConventions.PU_VU_FirmwareVersion ? 0 : (target.PositioningOptions & 0xc0) >> 6;
            switch (PO)
            {
                case 0: ModuloMode = ModuloModeEnum.Normal; break;
                case 1: ModuloMode = ModuloModeEnum.Negative; break;
                case 2: ModuloMode = ModuloModeEnum.Positive; break;
                case 3: ModuloMode = ModuloModeEnum.Optimized; break;
            }
        }

        /// <summary>
        /// Loads every displayed value from the selected target in one pass. If no single-axis
        /// target is selected, it resets the I/O masks and output values to empty or zero instead.
        /// RefreshingParametersOnce is true for the whole pass and is cleared only after the base
        /// refresh has finished.
        /// </summary>
        public override void RefreshParametersOnce()
        {
            RefreshingParametersOnce = true;
            SingleAxisTargetModel target = SelectedTarget as SingleAxisTargetModel;
            if (target != null)
            {
                // A target UnitMode of 0 is displayed as PositionLoop. Any other value is cast
                // directly to the enum.
                if (target.UnitMode != 0)
                {
                    UnitMode = (UnitMode)target.UnitMode;
                }
                else
                    UnitMode = UnitMode.PositionLoop;

                // Both masks start empty, so a target without ProductInfo shows no inputs or
                // outputs.
                DigitalInputs DigitalInputsState = DigitalInputs.None;
                DigitalOutputs DigitalOutputsState = DigitalOutputs.None;

                if (target.ProductInfo != null)
                {
                    // ProductInfo.Inputs indexes 0-5 map to Input1-6 and indexes 13-15 map to
                    // Input14-16. Indexes 6-12 are not shown. For example, true at indexes 0 and
                    // 14 gives Input1 | Input15.
                    if (target.ProductInfo.Inputs[0])
                        DigitalInputsState |= DigitalInputs.Input1;
                    if (target.ProductInfo.Inputs[1])
                        DigitalInputsState |= DigitalInputs.Input2;
                    if (target.ProductInfo.Inputs[2])
                        DigitalInputsState |= DigitalInputs.Input3;
                    if (target.ProductInfo.Inputs[3])
                        DigitalInputsState |= DigitalInputs.Input4;
                    if (target.ProductInfo.Inputs[4])
                        DigitalInputsState |= DigitalInputs.Input5;
                    if (target.ProductInfo.Inputs[5])
                        DigitalInputsState |= DigitalInputs.Input6;
                    if (target.ProductInfo.Inputs[13])
                        DigitalInputsState |= DigitalInputs.Input14;
                    if (target.ProductInfo.Inputs[14])
                        DigitalInputsState |= DigitalInputs.Input15;
                    if (target.ProductInfo.Inputs[15])
                        DigitalInputsState |= DigitalInputs.Input16;

                    // Outputs use the same index layout as the inputs above: 0-5 and 13-15.
                    if (target.ProductInfo.Outputs[0])
                        DigitalOutputsState |= DigitalOutputs.Output1;
                    if (target.ProductInfo.Outputs[1])
                        DigitalOutputsState |= DigitalOutputs.Output2;
                    if (target.ProductInfo.Outputs[2])
                        DigitalOutputsState |= DigitalOutputs.Output3;
                    if (target.ProductInfo.Outputs[3])
                        DigitalOutputsState |= DigitalOutputs.Output4;
                    if (target.ProductInfo.Outputs[4])
                        DigitalOutputsState |= DigitalOutputs.Output5;
                    if (target.ProductInfo.Outputs[5])
                        DigitalOutputsState |= DigitalOutputs.Output6;
                    if (target.ProductInfo.Outputs[13])
                        DigitalOutputsState |= DigitalOutputs.Output14;
                    if (target.ProductInfo.Outputs[14])
                        DigitalOutputsState |= DigitalOutputs.Output15;
                    if (target.ProductInfo.Outputs[15])
                        DigitalOutputsState |= DigitalOutputs.Output16;
                }

                StatusAreaIODigitalInputsState = DigitalInputsState;
                StatusAreaIODigitalOutputsState = DigitalOutputsState;


                // The status values are copied directly. The fault text, program status and drive
                // status are then derived by helper calls.
                ReactiveCurrent = target.ReactiveCurrent;
                StatusAreaMotionPositionError = target.PositionError;
                StatusAreaMotionVelocityError = target.VelocityError;

                //refresh last fault message
                setLastDriveFault(target);
                //refresh prog status
                SetProgramStatus(target.ProgramStatus);
                //refresh status
                SetStatus(target.OV2);

                // Because this method does not set _updateFromModel, these sine setters may also
                // write the loaded values back to SelectedDrive when they differ from what the
                // view held.
                AmplitudeHigh = target.AmplitudeHigh;
                float frequencyHigh = target.FrequencyHigh;
                // A stored high frequency of 0 becomes 10, anything below 0.1 (including
                // negatives) becomes 0.1, and anything above 4000 becomes 4000. For example, 0.05
                // gives 0.1 and 5000 gives 4000. The clamped value goes through the FrequencyHigh
                // setter, so it can reach the drive.
                if (frequencyHigh == 0)
                {
                    frequencyHigh = 10;
                }
                else if (frequencyHigh < 0.1)
                {
                    frequencyHigh = 0.1f;
                }
                else if (frequencyHigh > 4000)
                {
                    frequencyHigh = 4000;
                }
                FrequencyHigh = frequencyHigh;
                // The lower frequency bound is 0.01, raised to 1 for a connected drive whose
                // firmware is older than LowFrequenciesVersion.
                float minFrequency = 0.01f;
                if (target.Connected && target.FirmwareMainVersion < NotationConventions.LowFrequenciesVersion)
                {
                    minFrequency = 1f;
                }
                MinFrequency = minFrequency;

                // The low amplitude, low frequency, offset and slope are taken unclamped.
                AmplitudeLow = target.AmplitudeLow;
                FrequencyLow = target.FrequencyLow;
                OffsetSignal = target.OffsetSignal;
                SlopeOffset = target.SlopeOffset;
                // Runs after UnitMode has been set above, so SineCommand matches the mode just
                // loaded.
                SetSineCommands();

                StatusRegister = target.StatusRegister;

                OB1 = target.OB1;
                OB2 = target.OB2;
                OB3 = target.OB3;
                OB4 = target.OB4;
                OB5 = target.OB5;
                OB6 = target.OB6;
                OB14 = target.OB14;
                OB15 = target.OB15;
                OB16 = target.OB16;
                // Runs after the output values and reapplies the firmware rule from SetModuloMode
                // to the loaded PositioningOptions.
                SetModuloMode(target);
            }
            else
            {
                // Clears the live input mask as well. ReactiveCurrent, the errors and the sine
                // values keep their last values.
                StatusAreaIODigitalInputsState = Tools.Model.Drive.DigitalInputs.None;
                StatusAreaIODigitalInputs = Tools.Model.Drive.DigitalInputs.None;
                StatusAreaIODigitalOutputsState = Tools.Model.Drive.DigitalOutputs.None;

                OB1 = 0;
                OB2 = 0;
                OB3 = 0;
                OB4 = 0;
                OB5 = 0;
                OB6 = 0;
                OB14 = 0;
                OB15 = 0;
                OB16 = 0;
            }

            // Stepped sine sweep is allowed only for a selected target whose firmware version is
            // known and at least SteppingSineSweepVersion. setMotionParameters reads this flag to
            // decide whether IsStep may follow the motion model.
            IsStepEnable = target != null && target.FirmwareMainVersion != null && target.FirmwareMainVersion >= NotationConventions.SteppingSineSweepVersion;

            // The live input ports are reread here, and the base refresh then runs while
            // RefreshingParametersOnce is still true.
            RefreshParameters();
            base.RefreshParametersOnce();
            RefreshingParametersOnce = false;
        }

        /// <summary>
        /// Shows the last fault message only while the target reports an error status, and an empty
        /// string otherwise.
        /// </summary>
        private void setLastDriveFault(SingleAxisTargetModel targetModel)
        {
            // Runs before the error status and the last message are read below.
            DeviceErrorProcessor.Instance.AnalyzeDriveErrorCode(targetModel);

            if (targetModel.CurrentStatus.ErrorStatus)
                StatusAreaMotionLastDriverFault = targetModel.LastErrorMessage.ErrorMessage;
            else
                StatusAreaMotionLastDriverFault = string.Empty;
        }

        /// <summary>
        /// Tests one bit. For example, i = 0x10000 with pos 16 returns true.
        /// </summary>
        private bool IsBitSet(int i, int pos)
        {
            return (i & (1 << pos)) != 0;
        }

        private bool IsBitSet(long i, int pos)
        {
            return (i & (1 << pos)) != 0;
        }

        /// <summary>
        /// Resets the status display to its idle values. The output values, sine settings and
        /// UnitMode are left unchanged. -10 and -1 are the reset values passed to the status
        /// helpers and StatusRegister.
        /// </summary>
        public void ClearParameters()
        {
            this.MotionAreaStepperCurOfCL = 100;
            StatusAreaMotionLastDriverFault = string.Empty;
            StatusAreaMotionPositionError = 0;
            SetStatus(-10);
            SetProgramStatus(-10);
            ReactiveCurrent = 0;
            StatusAreaIODigitalInputsState = DigitalInputs.None;
            StatusAreaIODigitalOutputsState = DigitalOutputs.None;
            StatusAreaMotionVelocityError = 0;
            StatusRegister = -1;
        }

        /// <summary>
        /// Rereads the live inputs from a connected single-axis target. Without one, it shows no
        /// inputs and marks every input-logic field as -1.
        /// </summary>
        public void RefreshParameters()
        {
            SingleAxisTargetModel singleAxisTargetModel = this.SelectedTarget as SingleAxisTargetModel;
            if (singleAxisTargetModel != null && singleAxisTargetModel.Connected)
            {
                DigitalInputs DigitalInputsState = DigitalInputs.None;
                // InputPorts bits 16-21 map to Input1-6 and bits 29-31 map to Input14-16. For
                // example, InputPorts 0x00030000 sets bits 16 and 17 and gives Input1 | Input2.
                if (IsBitSet(singleAxisTargetModel.InputPorts, 16))
                    DigitalInputsState |= DigitalInputs.Input1;
                if (IsBitSet(singleAxisTargetModel.InputPorts, 17))
                    DigitalInputsState |= DigitalInputs.Input2;
                if (IsBitSet(singleAxisTargetModel.InputPorts, 18))
                    DigitalInputsState |= DigitalInputs.Input3;
                if (IsBitSet(singleAxisTargetModel.InputPorts, 19))
                    DigitalInputsState |= DigitalInputs.Input4;
                if (IsBitSet(singleAxisTargetModel.InputPorts, 20))
                    DigitalInputsState |= DigitalInputs.Input5;
                if (IsBitSet(singleAxisTargetModel.InputPorts, 21))
                    DigitalInputsState |= DigitalInputs.Input6;
                if (IsBitSet(singleAxisTargetModel.InputPorts, 29))
                    DigitalInputsState |= DigitalInputs.Input14;
                if (IsBitSet(singleAxisTargetModel.InputPorts, 30))
                    DigitalInputsState |= DigitalInputs.Input15;
                if (IsBitSet(singleAxisTargetModel.InputPorts, 31))
                    DigitalInputsState |= DigitalInputs.Input16;

                StatusAreaIODigitalInputs = DigitalInputsState;


                if (singleAxisTargetModel.Connected == true)
                {
                    // Keeps bits 1-4 of each IL value and shifts them down. For example, IL1 =
                    // 0x0B gives (0x0B & 0x1E) >> 1 = 0x0A >> 1 = 5.
                    StatusAreaInputLogic1 = (singleAxisTargetModel.IL1 & 0x1E) >> 1;
                    StatusAreaInputLogic2 = (singleAxisTargetModel.IL2 & 0x1E) >> 1;
                    StatusAreaInputLogic3 = (singleAxisTargetModel.IL3 & 0x1E) >> 1;
                    StatusAreaInputLogic4 = (singleAxisTargetModel.IL4 & 0x1E) >> 1;
                    StatusAreaInputLogic5 = (singleAxisTargetModel.IL5 & 0x1E) >> 1;
                    StatusAreaInputLogic6 = (singleAxisTargetModel.IL6 & 0x1E) >> 1;
                }
            }
            else
            {
                StatusAreaIODigitalInputs = DigitalInputs.None;
                StatusAreaInputLogic1 = -1;
                StatusAreaInputLogic2 = -1;
                StatusAreaInputLogic3 = -1;
                StatusAreaInputLogic4 = -1;
                StatusAreaInputLogic5 = -1;
                StatusAreaInputLogic6 = -1;
            }
        }

        public void UpdateSpeedAccordingToUnits()
        {
        }

        /// <summary>
        /// Derives the safety-input flags from StatusRegister after the base class has handled the
        /// register.
        /// </summary>
        protected override void ProcessStatusRegister()
        {
            base.ProcessStatusRegister();

            // A disconnected axis shows every safety flag as off.
            if (DriveStatus == AxisState.Disconnected)
            {
                StatusAreaIOSafetyInput1 = false;
                StatusAreaIOSafetyInput2 = false;
                StatusAreaIOSafetyInputErr = false;
            }
            else
            {
                bool safetyFlags = false;

                // Only an NGStepperModule reports a safety-input error. It uses bit 27 (mask
                // 0x8000000), and the error indicator is enabled only for that hardware.
                if ((SelectedTarget != null) && ((SingleAxisTargetModel)SelectedTarget).NGDriveType == HardwareType.NGStepperModule)
                {
                    safetyFlags = (StatusRegister & 0x8000000) == 0x8000000;
                    StatusAreaIOSafetyInputErrEnable = true;
                }
                else
                {
                    StatusAreaIOSafetyInputErrEnable = false;
                }

                StatusAreaIOSafetyInputErr = safetyFlags;
                // Bit 14 (0x4000) drives safety input 1 and bit 15 (0x8000) drives safety input 2.
                // For example, a register value of 0x4000 gives input 1 on and input 2 off.
                StatusAreaIOSafetyInput1 = (StatusRegister & 0x4000) == 0x4000;
                StatusAreaIOSafetyInput2 = (StatusRegister & 0x8000) == 0x8000;

                // A set safety-error bit overrides whatever drive state the base class derived and
                // shows the axis as Disabled.
                if (safetyFlags)
                    DriveStatus = AxisState.Disabled;
            }
            // Runs last, so a SimpliQ drive always shows both safety inputs off, even after the
            // bits above were read.
            if (!IsNotSimpliQ)
            {
                StatusAreaIOSafetyInput1 = false;
                StatusAreaIOSafetyInput2 = false;
            }
        }
        /// <summary>
        /// Uses 512 counts per 360 electrical degrees, rounded to the nearest count. For example,
        /// 90 gives 128 and 1 gives 1.42, which rounds to 1.
        /// </summary>
        private static int ConvertElectricalDegreeToCnt(int value)
        {
            double d = (512 * (value * 1.0)) / 360.0;
            int quotient = (int)Math.Round(d);
            return quotient;
        }
        /// <summary>
        /// The inverse of the conversion above. For example, 128 gives 90, and 1 gives 0.70, which
        /// rounds to 1.
        /// </summary>
        private static int ConvertCntToElectricalDegree(int value)
        {
            double d = (360 * (value * 1.0)) / 512.0;
            int quotient = (int)Math.Round(d);
            return quotient;
        }

        /// <summary>
        /// Converts a speed to counts per second based on the selected target. ZF hardware
        /// multiplies by CoefficientZF6, a linear motor multiplies by EncCounts, and a rotary motor
        /// uses EncCounts / 60. For example, 600 rpm with 4000 counts gives 40000. When EncCounts
        /// is 0, the input is only rounded.
        /// </summary>
        private int ConvertRPMToCntPerSec(double d)
        {
            var value = (int)Math.Round(d);
            if (((SingleAxisTargetModel)SelectedTarget).ProductFamily == DriveHardwareType.ZF)
            {
                value = (int)Math.Round(((SingleAxisTargetModel)SelectedTarget).CoefficientZF6 * d);
            }
            else if (((SingleAxisTargetModel)SelectedTarget).LinearMotor)
            {
                if (((SingleAxisTargetModel)SelectedTarget).EncCounts != 0)
                {
                    value = (int)Math.Round((d * ((SingleAxisTargetModel)SelectedTarget).EncCounts));
                }
            }
            else
            {
                if (((SingleAxisTargetModel)SelectedTarget).EncCounts != 0)
                {
                    value = (int)Math.Round((d * ((SingleAxisTargetModel)SelectedTarget).EncCounts / 60));
                }
            }
            return value;
        }

        /// <summary>
        /// The inverse of ConvertRPMToCntPerSec. For example, 40000 counts per second with 4000
        /// counts gives 40000 / 4000 * 60 = 600. When EncCounts is 0 and the hardware is not ZF,
        /// the value is returned unchanged.
        /// </summary>
        private double ConvertCntPerSecToRPM(double value)
        {
            if (((SingleAxisTargetModel)SelectedTarget).ProductFamily == DriveHardwareType.ZF)
            {
                return (value / ((SingleAxisTargetModel)SelectedTarget).CoefficientZF6);
            }
            else if (((SingleAxisTargetModel)SelectedTarget).LinearMotor)
            {
                if (((SingleAxisTargetModel)SelectedTarget).EncCounts != 0)
                {
                    value = value / ((SingleAxisTargetModel)SelectedTarget).EncCounts;
                }
            }
            else
            {
                if (((SingleAxisTargetModel)SelectedTarget).EncCounts != 0)
                {
                    value = (value / ((SingleAxisTargetModel)SelectedTarget).EncCounts) * 60;
                }
            }
            return value;
        }

        #region Sine Tester
        #region Parameters

        private float _amplitudeHigh;
        public float AmplitudeHigh
        {
            get { return _amplitudeHigh; }
            set
            {
                if (_amplitudeHigh != value)
                {
                    _amplitudeHigh = value;
                    // User changes are written to the drive before listeners are notified. Values
                    // applied from the target skip the drive write.
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.AmplitudeHigh = value;
                    }
                    NotifyPropertyChanged("AmplitudeHigh");
                }
            }
        }

        private float _frequencyHigh;
        public float FrequencyHigh
        {
            get { return _frequencyHigh; }
            set
            {
                if (_frequencyHigh != value)
                {
                    _frequencyHigh = value;
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.FrequencyHigh = value;
                    }
                    NotifyPropertyChanged("FrequencyHigh");
                }
            }
        }

        /// <summary>
        /// Lower bound for the sine frequency inputs. Only RefreshParametersOnce sets it, to 0.01
        /// or to 1 for older firmware.
        /// </summary>
        private float _minFrquency = 0.01f;
        public float MinFrequency
        {
            get { return _minFrquency; }
            set
            {
                if (_minFrquency != value)
                {
                    _minFrquency = value;
                    OnPropertyChanged("MinFrequency");
                }
            }
        }

        private float _amplitudeLow;
        public float AmplitudeLow
        {
            get { return _amplitudeLow; }
            set
            {
                if (_amplitudeLow != value)
                {
                    _amplitudeLow = value; if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.AmplitudeLow = value;
                    }
                    NotifyPropertyChanged("AmplitudeLow");
                }
            }
        }

        private float _frequencyLow;
        public float FrequencyLow
        {
            get { return _frequencyLow; }
            set
            {
                if (_frequencyLow != value)
                {
                    _frequencyLow = value;
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.FrequencyLow = value;
                    }
                    NotifyPropertyChanged("FrequencyLow");
                }
            }
        }

        private float _offsetSignal;
        public float OffsetSignal
        {
            get { return _offsetSignal; }
            set
            {
                if (_offsetSignal != value)
                {
                    _offsetSignal = value;
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.OffsetSignal = value;
                    }
                    NotifyPropertyChanged("OffsetSignal");
                }
            }
        }

        private float _slopeOffset;
        public float SlopeOffset
        {
            get { return _slopeOffset; }
            set
            {
                if (_slopeOffset != value)
                {
                    _slopeOffset = value;
                    if (!_updateFromModel && SelectedDrive != null)
                    {
                        SelectedDrive.SlopeOffset = value;
                    }
                    NotifyPropertyChanged("SlopeOffset");
                }
            }
        }


        /// <summary>
        /// View-only selection. The setter notifies listeners but does not write to the drive.
        /// </summary>
        private SineTestType _testType;
        public SineTestType TestType
        {
            get { return _testType; }
            set
            {
                if (_testType != value)
                {
                    _testType = value;
                    NotifyPropertyChanged("TestType");
                }
            }
        }

        /// <summary>
        /// Setting this public field directly skips both the notification and
        /// SineCommandChangedEvent, which only the property raises.
        /// </summary>
        public SineCommands _sineCommand = SineCommands.None;
        public SineCommands SineCommand
        {
            get { return _sineCommand; }
            set
            {
                if (_sineCommand != value)
                {
                    _sineCommand = value;
                    NotifyPropertyChanged("SineCommand");
                    // The event is raised only when the command actually changes, with a null
                    // sender and empty arguments, so handlers cannot tell which model raised it.
                    if (SineCommandChangedEvent != null)
                        SineCommandChangedEvent(null, EventArgs.Empty);
                }
            }
        }

        public event EventHandler SineCommandChangedEvent;

        private string _sineCommandText;
        public string SineCommandText
        {
            get { return _sineCommandText; }
            set
            {
                if (_sineCommandText != value)
                {
                    _sineCommandText = value;
                    NotifyPropertyChanged("SineCommandText");
                }
            }
        }

        /// <summary>
        /// Selects stepped sine mode. setMotionParameters forces it to false unless IsStepEnable is
        /// set.
        /// </summary>
        private bool _isStep;
        public bool IsStep
        {
            get { return _isStep; }
            set
            {
                if (_isStep != value)
                {
                    _isStep = value;
                    NotifyPropertyChanged("IsStep");
                    // User changes clear the inherited isMotionForRefresh flag and then copy the
                    // value into the target's MotionParameters.
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        ((SelectedTarget as SingleAxisTargetModel).MotionParameters).IsStep = _isStep;
                    }
                }
            }
        }
        private float _motionAreaCurrentTorqueCommand2;
        public float MotionAreaCurrentTorqueCommand2
        {
            get { return _motionAreaCurrentTorqueCommand2; }
            set
            {
                // There is no equality check here, so every assignment notifies listeners and,
                // outside target updates, writes to MotionParameters even when the value has not
                // changed.
                _motionAreaCurrentTorqueCommand2 = value;
                NotifyPropertyChanged("MotionAreaCurrentTorqueCommand2");

                if (SelectedTarget != null && !_updateFromModel)
                {
                    isMotionForRefresh = false;
                    (SelectedTarget as SingleAxisTargetModel).MotionParameters.CurrentTorqueCommand2 = _motionAreaCurrentTorqueCommand2;
                }
            }
        }

        private float _motionAreaCurrentTorqueCommand3;
        public float MotionAreaCurrentTorqueCommand3
        {
            get { return _motionAreaCurrentTorqueCommand3; }
            set
            {
                _motionAreaCurrentTorqueCommand3 = value;
                NotifyPropertyChanged("MotionAreaCurrentTorqueCommand3");

                if (SelectedTarget != null && !_updateFromModel)
                {
                    isMotionForRefresh = false;
                    (SelectedTarget as SingleAxisTargetModel).MotionParameters.CurrentTorqueCommand3 = _motionAreaCurrentTorqueCommand3;
                }
            }
        }

        private float _motionAreaCurrentTorqueCommand4;
        public float MotionAreaCurrentTorqueCommand4
        {
            get { return _motionAreaCurrentTorqueCommand4; }
            set
            {
                _motionAreaCurrentTorqueCommand4 = value;
                NotifyPropertyChanged("MotionAreaCurrentTorqueCommand4");

                if (SelectedTarget != null && !_updateFromModel)
                {
                    isMotionForRefresh = false;
                    (SelectedTarget as SingleAxisTargetModel).MotionParameters.CurrentTorqueCommand4 = _motionAreaCurrentTorqueCommand4;
                }

            }
        }

        private float _motionAreaCurrentTorqueCommand5;
        public float MotionAreaCurrentTorqueCommand5
        {
            get { return _motionAreaCurrentTorqueCommand5; }
            set
            {
                _motionAreaCurrentTorqueCommand5 = value;
                NotifyPropertyChanged("MotionAreaCurrentTorqueCommand5");

                if (SelectedTarget != null && !_updateFromModel)
                {
                    isMotionForRefresh = false;
                    (SelectedTarget as SingleAxisTargetModel).MotionParameters.CurrentTorqueCommand5 = _motionAreaCurrentTorqueCommand5;
                }

            }
        }

        /// <summary>
        /// Display-only stage of a sine sweep. The setter has no drive write.
        /// </summary>
        private SineCommands _sineSweepStage;
        public SineCommands SineSweepStage
        {
            get { return _sineSweepStage; }
            set
            {
                if (_sineSweepStage != value)
                {
                    _sineSweepStage = value;
                    NotifyPropertyChanged("SineSweepStage");
                }
            }
        }

        /// <summary>
        /// Outside target updates, a change clears isMotionForRefresh before the value is copied
        /// into MotionParameters, the same as IsStep.
        /// </summary>
        public bool SineStepRunHeld
        {
            get { return _sineStepRunHeld; }
            set
            {
                if (_sineStepRunHeld != value)
                {
                    _sineStepRunHeld = value;
                    NotifyPropertyChanged("SineStepRunHeld");
                    if (SelectedTarget != null && !_updateFromModel)
                    {
                        isMotionForRefresh = false;
                        (SelectedTarget as SingleAxisTargetModel).MotionParameters.SineStepRunHeld = _sineStepRunHeld;
                    }
                }
            }
        }

        /// <summary>
        /// Copies the extra motion values after the base class has applied its own. Whether the
        /// setters write back to the target depends on _updateFromModel at the time of the call.
        /// </summary>
        public override void setMotionParameters(MotionModel motionModel)
        {
            base.setMotionParameters(motionModel);
            MotionAreaCurrentTorqueCommand2 = motionModel.CurrentTorqueCommand2;
            MotionAreaCurrentTorqueCommand3 = motionModel.CurrentTorqueCommand3;
            MotionAreaCurrentTorqueCommand4 = motionModel.CurrentTorqueCommand4;
            MotionAreaCurrentTorqueCommand5 = motionModel.CurrentTorqueCommand5;
            SineStepRunHeld = motionModel.SineStepRunHeld;
            // Relies on IsStepEnable having been computed already, for example by
            // RefreshParametersOnce. Otherwise step mode is switched off.
            if (IsStepEnable)
                IsStep = motionModel.IsStep;
            else
                IsStep = false;
        }

        /// <summary>
        /// Set only in RefreshParametersOnce, from the firmware check against
        /// SteppingSineSweepVersion.
        /// </summary>
        private bool _isStepEnable;
        public bool IsStepEnable
        {
            get { return _isStepEnable; }
            set
            {
                if (_isStepEnable != value)
                {
                    _isStepEnable = value;
                    NotifyPropertyChanged("IsStepEnable");
                }
            }
        }

        public bool SineTestRunning { get; set; }

        /// <summary>
        /// The setter always notifies, even when the value has not changed.
        /// </summary>
        private int _tabNumber;
        public int TabNumber
        {
            get { return _tabNumber; }
            set
            {
                _tabNumber = value;
                NotifyPropertyChanged("TabNumber");
            }
        }

        /// <summary>
        /// Set to 100 by the constructor and by ClearParameters. The setter always notifies.
        /// </summary>
        private int _motionAreaStepperCurOfCL;
        public int MotionAreaStepperCurOfCL
        {
            get { return _motionAreaStepperCurOfCL; }
            set
            {
                _motionAreaStepperCurOfCL = value;
                NotifyPropertyChanged("MotionAreaStepperCurOfCL");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// After the base handling, the tab and the sine command are both derived again from the
        /// new UnitMode.
        /// </summary>
        protected override void OnUnitModeChange()
        {
            base.OnUnitModeChange();
            SetTabNumber(UnitMode);
            SetSineCommands();
        }

        /// <summary>
        /// Maps PositionLoop, VelocityLoop, CurrentLoop, Stepper and StepperApp to tabs 0-4. Any
        /// other mode leaves TabNumber as it was.
        /// </summary>
        private void SetTabNumber(UnitMode unitMode)
        {
            switch (unitMode)
            {
                case UnitMode.PositionLoop:
                    TabNumber = 0;
                    break;
                case UnitMode.VelocityLoop:
                    TabNumber = 1;
                    break;
                case UnitMode.CurrentLoop:
                    TabNumber = 2;
                    break;
                case UnitMode.Stepper:
                    TabNumber = 3;
                    break;
                case UnitMode.StepperApp:
                    TabNumber = 4;
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Starts as the undefined-unit label. The setter notifies on every assignment.
        /// </summary>
        private string _genralSineUnit = Resources.UNIT_UNDEFINED_LABEL;
        public string GenralSineUnit
        {
            get { return _genralSineUnit; }
            set
            {
                _genralSineUnit = value;
                NotifyPropertyChanged("GenralSineUnit");
            }
        }

        private string _slopeUnit = Resources.UNIT_UNDEFINED_LABEL;
        public string SlopeUnit
        {
            get { return _slopeUnit; }
            set
            {
                _slopeUnit = value;
                NotifyPropertyChanged("SlopeUnit");
            }
        }

        /// <summary>
        /// Stepper mode uses the current command, the same as CurrentLoop. StepperApp and any other
        /// mode fall to None. A change raises SineCommandChangedEvent through the property.
        /// </summary>
        private void SetSineCommands()
        {
            switch (UnitMode)
            {
                case UnitMode.PositionLoop:
                    SineCommand = SineCommands.Position;
                    break;
                case UnitMode.VelocityLoop:
                    SineCommand = SineCommands.Velocity;
                    break;
                case UnitMode.CurrentLoop:
                    SineCommand = SineCommands.Current;
                    break;
                case UnitMode.Stepper:
                    SineCommand = SineCommands.Current;
                    break;
                default:
                    SineCommand = SineCommands.None;
                    break;
            }
        }

        /// <summary>
        /// Cleared by OnVisibleChanged when DriveStatus is 0. ResetSine reads it for position-loop
        /// resets.
        /// </summary>
        private bool _isConfigSineOnMotorOn;
        public bool IsConfigSineOnMotorOn
        {
            get
            {
                return _isConfigSineOnMotorOn;
            }
            set
            {
                if (_isConfigSineOnMotorOn != value)
                {
                    _isConfigSineOnMotorOn = value;
                    NotifyPropertyChanged("IsConfigSineOnMotorOn");
                }
            }
        }

        /// <summary>
        /// Unlike IsConfigSineOnMotorOn, this setter raises no change notification.
        /// </summary>
        private bool _isConfigSineOnStart;
        public bool IsConfigSineOnStart
        {
            get
            {
                return _isConfigSineOnStart;
            }
            set
            {
                if (_isConfigSineOnStart != value)
                {
                    _isConfigSineOnStart = value;
                }
            }
        }

        public event EventHandler ResetSineEvent;

        /// <summary>
        /// Raises ResetSineEvent only while visible. In PositionLoop it requires
        /// IsConfigSineOnMotorOn and a call from a motor on/off change. In VelocityLoop or
        /// CurrentLoop it requires IsConfigSineOnStart, whatever the caller. Other modes never
        /// raise it.
        /// </summary>
        protected override void ResetSine(bool isFromMotorOnOff)
        {
            if (!Visible)
                return;
            var isFromMotorOnOffValue = UnitMode == UnitMode.PositionLoop && IsConfigSineOnMotorOn;
            var isOnStartValue = (UnitMode == UnitMode.VelocityLoop || UnitMode == UnitMode.CurrentLoop) && IsConfigSineOnStart;
            // && binds tighter than ||, so this reads (position-loop flag and motor on/off call)
            // or the on-start flag.
            if (isFromMotorOnOffValue && isFromMotorOnOff || isOnStartValue)
                if (ResetSineEvent != null)
                    ResetSineEvent(this, null);
        }

        /// <summary>
        /// ProcessStatusRegister is run again after the base check because its final step depends
        /// on IsNotSimpliQ.
        /// </summary>
        protected override void CheckForSimpliQ()
        {
            base.CheckForSimpliQ();

            ProcessStatusRegister();
        }

        /// <summary>
        /// Edits DriveModeAvailableValues synchronously on the application's dispatcher thread, and
        /// the caller waits until it is done. A DC motor loses both stepper modes. Other motors
        /// gain Stepper, and gain StepperApp only on a drive that is not SimpliQ with firmware at
        /// least StepperFirmwareVersion. The Any checks stop duplicate entries.
        /// </summary>
        protected override void AddOrRemoveStepperModes(int ca28)
        {
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if (MotorTypeHelper.IsDCMotor(ca28))
                {
                    if (DriveModeAvailableValues.Any(x => x.Key == UnitMode.StepperApp))
                        DriveModeAvailableValues.Remove(DriveModeAvailableValues.First(x => x.Key == UnitMode.StepperApp));
                    if (DriveModeAvailableValues.Any(x => x.Key == UnitMode.Stepper))
                        DriveModeAvailableValues.Remove(DriveModeAvailableValues.First(x => x.Key == UnitMode.Stepper));
                }
                else
                {
                    // In this branch an existing StepperApp entry is kept even when the firmware
                    // check fails. Entries are only removed in the DC-motor branch.
                    if (
                        IsNotSimpliQ &&
                        ((SingleAxisTargetModel)SelectedTarget).FirmwareMainVersion >= NotationConventions.StepperFirmwareVersion)
                    {
                        if (!DriveModeAvailableValues.Any(x => x.Key == UnitMode.StepperApp))
                            DriveModeAvailableValues.Add(new KeyValuePair<UnitMode, string>(
                                UnitMode.StepperApp,
                                Resources.STR_DRIVE_MODE_STEPPER_APP));
                    }

                    if (!DriveModeAvailableValues.Any(x => x.Key == UnitMode.Stepper))
                        DriveModeAvailableValues.Add(new KeyValuePair<UnitMode, string>(UnitMode.Stepper,
                                                                                        Resources.STR_DRIVE_MODE_STEPPER));
                }
            }));
        }

        /// <summary>
        /// On becoming visible, clears the sine-on-start option when a connected single-axis target
        /// reports SineMode 0, and clears the motor-on option when DriveStatus is 0. Hiding the
        /// view changes nothing here.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (!Visible)
                return;
            if (SelectedTarget != null && SelectedTarget.Connected && SelectedTarget is SingleAxisTargetModel && ((SingleAxisTargetModel)SelectedTarget).SineMode == 0)
                IsConfigSineOnStart = false;
            if (DriveStatus == 0)
                IsConfigSineOnMotorOn = false;
        }

        #endregion

        /// <summary>
        /// The help key is chosen in order: while the parameters dialog is open, the upper-cased
        /// homing method name. Otherwise a key for the floating or the docked view.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                if (IsParametersDialogOpen)
                {
                    return HomingMethod.ToString().ToUpper();
                }
                if (IsFloating)
                {
                    return "FloatingSingleAxisMotionToolModel";
                }
                return "SingleAxisMotionToolModel";
            }
        }

        private delegate void AddOrRemoveStepperModesDelegate(int ca28);
    }
}
