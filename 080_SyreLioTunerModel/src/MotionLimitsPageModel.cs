/*
 * Holds the motion-limit and modulo settings of a page as properties. When one is set to a new
 * value, its setter raises PropertyChanged for the view and, for values backed by the drive,
 * raises ParameterChanged with a drive parameter name such as SD, VH[2], VL[3], VH[3], XM[1] or
 * XM[2]. ModuloMode, BypassAccelerationLimiting and IgnoreHardwareLimits have no whole parameter
 * of their own: each reads the current PO or XA[4] word through ToolModel, changes one or two bits
 * and sends the whole word. Paired limits raise change notifications for each other so that their
 * compare validation runs again, and changes in either units model refresh StopDeceleration, whose
 * range depends on acceleration factors.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.UserUnits;
using SyreLio.Tuner.Model.Validation;
using Res = SyreLio.Tuner.Model.Properties.Resources;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.Model
{
    public class MotionLimitsPageModel : BaseWithUserUnitsPageModel
    {
        /// <summary>
        /// Raised with the drive parameter name and its new value; only a single handler call is
        /// made per change, from OnParameterChanged.
        /// </summary>
        public event ParameterChangedEventHandler ParameterChanged;

        /// <summary>
        /// Property names passed to OnPropertyChanged; the limit names are also passed into the
        /// compare attributes, so renaming a property means changing its constant as well.
        /// </summary>
        public const String State_PARAM = "State",
            StopDeceleration_PARAM = "StopDeceleration",
            MaxVelocityCommand_PARAM = "MaxVelocityCommand",
            LowPositionCommand_PARAM = "LowPositionCommand",
            HighPositionCommand_PARAM = "HighPositionCommand",
            LowModulo_PARAM = "LowModulo",
            HighModulo_PARAM = "HighModulo";

        private int _stopDeceleration;
        private int _maxVelocityCommand;
        /// <summary>
        /// State has no Param attribute; it only selects which pair of limits the compare
        /// attributes check, and it is never sent to the drive.
        /// </summary>
        private MotionLimitsAndModuloState _state;
        private int _lowPositionCommand;
        private int _highPositionCommand;
        private int _lowModulo;
        private int _highModulo;
        /// <summary>
        /// The last three fields have no Param attribute of their own; their setters write bits of
        /// the PO and XA[4] words instead.
        /// </summary>
        private ModuloModeEnum _moduloMode;
        private bool _bypassAccelerationLimiting;
        private bool _ignoreHardwareLimits;

        /// <summary>
        /// Stop deceleration parameter value
        /// </summary>
        [Param("SD")]
        [UserUnitsRange(100, 2000000000, "AccelerationActualFactor", "AccelerationDS402Factor")]
        public int StopDeceleration
        {
            get { return _stopDeceleration; }
            set
            {
                // Setting the same value again raises neither event, so nothing is sent to the
                // drive.
                if (_stopDeceleration != value)
                {
                    _stopDeceleration = value;
                    OnPropertyChanged(StopDeceleration_PARAM);
                    OnParameterChanged("SD", _stopDeceleration);
                }
            }
        }

        /// <summary>
        /// Max Velocity parameter value.
        /// </summary>
        [Param("VH[2]")]
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(Res), ErrorMessageResourceName = "MaxVelocityCommandErrorMessage")]
        public int MaxVelocityCommand
        {
            get { return _maxVelocityCommand; }
            set
            {
                if (_maxVelocityCommand != value)
                {
                    _maxVelocityCommand = value;
                    OnPropertyChanged(MaxVelocityCommand_PARAM);
                    OnParameterChanged("VH[2]", _maxVelocityCommand);
                }
            }
        }

        /// <summary>
        /// General state of the page - Motion limits or Modulo
        /// </summary>
        [EnumWithError(0, ErrorMessageResourceType = typeof(Res), ErrorMessageResourceName = "StateErrorMessage")]
        public MotionLimitsAndModuloState State
        {
            get { return _state; }
            set
            {
                if (_state != value)
                {
                    // Each compare attribute on the four limit properties names State and one
                    // state value, so raising change for all four makes bound views re-read and
                    // re-validate both pairs against the new state.
                    _state = value;
                    OnPropertyChanged(State_PARAM);
                    OnPropertyChanged(LowPositionCommand_PARAM);
                    OnPropertyChanged(HighPositionCommand_PARAM);
                    OnPropertyChanged(LowModulo_PARAM);
                    OnPropertyChanged(HighModulo_PARAM);
                }
            }
        }

        /// <summary>
        /// Low Position command limit
        /// </summary>
        [ModuloLimitsCompare(CompareOperator.lessThan, HighPositionCommand_PARAM, typeof(Res), HighPositionCommand_PARAM, "State", MotionLimitsAndModuloState.MotionLimits)]
        [Param("VL[3]")]
        public int LowPositionCommand
        {
            get
            {
                return _lowPositionCommand;
            }
            set
            {
                if (_lowPositionCommand != value)
                {
                    // The field is stored before the events are raised, so handlers read the new
                    // value.
                    _lowPositionCommand = value;
                    OnPropertyChanged(LowPositionCommand_PARAM);
                    // The high limit is compared against this low limit, so its validation must
                    // run again too.
                    OnPropertyChanged(HighPositionCommand_PARAM);
                    OnParameterChanged("VL[3]", _lowPositionCommand);
                }
            }
        }

        /// <summary>
        /// High Position command limit
        /// </summary>
        [Param("VH[3]")]
        [ModuloLimitsCompare(CompareOperator.greaterThan, LowPositionCommand_PARAM, typeof(Res), LowPositionCommand_PARAM, "State", MotionLimitsAndModuloState.MotionLimits)]
        public int HighPositionCommand
        {
            get
            {
                return _highPositionCommand;
            }
            set
            {
                if (_highPositionCommand != value)
                {
                    _highPositionCommand = value;
                    OnPropertyChanged(HighPositionCommand_PARAM);
                    // Mirrors LowPositionCommand: the low limit is compared against this value and
                    // has to be re-validated.
                    OnPropertyChanged(LowPositionCommand_PARAM);
                    OnParameterChanged("VH[3]", _highPositionCommand);
                }
            }
        }

        /// <summary>
        /// Low Modulo Value command limit
        /// </summary>
        [ModuloLimitsCompare(CompareOperator.lessThan, HighModulo_PARAM, typeof(Res), HighModulo_PARAM, "State", MotionLimitsAndModuloState.Modulo)]
        [Param("XM[1]")]
        public int LowModulo
        {
            get
            {
                return _lowModulo;
            }
            set
            {
                if (_lowModulo != value)
                {
                    _lowModulo = value;
                    OnPropertyChanged(LowModulo_PARAM);
                    // Same pairing rule as the position limits, applied to the modulo range XM[1]
                    // and XM[2].
                    OnPropertyChanged(HighModulo_PARAM);
                    OnParameterChanged("XM[1]", _lowModulo);
                }
            }
        }

        /// <summary>
        /// High Modulo value Position command limit
        /// </summary>
        [ModuloLimitsCompare(CompareOperator.greaterThan, LowModulo_PARAM, typeof(Res), LowModulo_PARAM, "State", MotionLimitsAndModuloState.Modulo)]
        [Param("XM[2]")]
        public int HighModulo
        {
            get
            {
                return _highModulo;
            }
            set
            {
                if (_highModulo != value)
                {
                    _highModulo = value;
                    OnPropertyChanged(HighModulo_PARAM);
                    OnPropertyChanged(LowModulo_PARAM);
                    OnParameterChanged("XM[2]", _highModulo);
                }
            }
        }

        /// <summary>
        /// User has chosen a Modulo Mode or no modulo mode at all
        /// </summary>
        public ModuloModeEnum ModuloMode
        {
            get
            {
                return _moduloMode;
            }
            set
            {
                if (_moduloMode != value)
                {
                    _moduloMode = value;
                    OnPropertyChanged("ModuloMode");

                    // The current PO word is used as the starting point when no drive is selected,
                    // when the drive is not connected, or when its firmware main version is at
                    // least NotationConventions.PU_VU_FirmwareVersion.
                    bool usePoValue = ((ToolModel.SelectedDrive == null) || (!ToolModel.SelectedDrive.Connected) || (ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PU_VU_FirmwareVersion));
                    // In any other case the word starts from 0, so every bit except 6 and 7 is
                    // sent as cleared.
                    int po_number = ((usePoValue) ? ToolModel.GetBestParamValueAsInteger("PO") : 0);

                    // Bit 6 takes the low bit of the mode number; for example, mode 3 gives 3 % 2
                    // == 1, so bit 6 is set, and mode 2 gives 0, so bit 6 is cleared.
                    SetBitValue(ref po_number, 6, ((int)_moduloMode % 2 == 1));

                    // Bit 7 is set only when the mode number divided by 2 equals 1; mode 2 or 3
                    // sets it, mode 0 or 1 clears it. A mode number of 4 would clear both bits.
                    SetBitValue(ref po_number, 7, ((int)_moduloMode / 2 == 1));

                    // PO is sent as a whole word, because the drive gets no separate parameter for
                    // the two bits.
                    OnParameterChanged("PO", po_number);
                }
            }
        }

        /// <summary>
        /// Value of bit 1 in XA(4)
        /// </summary>
        public Boolean BypassAccelerationLimiting
        {
            get
            {
                return _bypassAccelerationLimiting;
            }
            set
            {
                if (_bypassAccelerationLimiting != value)
                {
                    _bypassAccelerationLimiting = value;
                    OnXA4Changed(1, _bypassAccelerationLimiting);
                    OnPropertyChanged("BypassAccelerationLimiting");
                }
            }
        }

        /// <summary>
        /// Value of bit 2 in XA(4)
        /// </summary>
        public Boolean IgnoreHardwareLimits
        {
            get
            {
                return _ignoreHardwareLimits;
            }
            set
            {
                if (_ignoreHardwareLimits != value)
                {
                    _ignoreHardwareLimits = value;
                    OnXA4Changed(2, _ignoreHardwareLimits);
                    OnPropertyChanged("IgnoreHardwareLimits");
                }
            }
        }

        /// <summary>
        /// Sets or clears one bit of num in place through ModelUtils, chosen by bitValue.
        /// </summary>
        private void SetBitValue(ref int num, int bitNum, bool bitValue)
        {
            if (bitValue)
                ModelUtils.SetBit(ref num, bitNum);
            else
                ModelUtils.ClearBit(ref num, bitNum);
        }

        /// <summary>
        /// When XA4 is changed, this method is used to calculate the new value of XA4, and sending 
        /// the change to XA4 (including the BypassAccelerationLimiting and IgnoreHardwareLimits parameters)
        /// </summary>
        private void OnXA4Changed(int bitNum, bool bitValue)
        {
            // The current XA[4] word is read on every change, so a bit set earlier by the other
            // XA[4] property is kept, not overwritten.
            int xa_number = ToolModel.GetBestParamValueAsInteger("XA[4]");

            SetBitValue(ref xa_number, bitNum, bitValue);

            // The whole XA[4] word is sent; the setters call this method before raising
            // PropertyChanged.
            OnParameterChanged("XA[4]", xa_number);
        }

        private void OnParameterChanged(string paramName, Object value)
        {
            // With no handler attached the change is dropped quietly, not queued for later.
            if (ParameterChanged != null)
                ParameterChanged(paramName, value);
        }

        /// <summary>
        /// Event handler used to signal that the display model has changed.
        /// used so that calculated fields get updated only when one of the values they are calculated from gets changed
        /// </summary>
        protected override void DisplayUnitsModel_PropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The base handler runs first, so any state it updates is current before
            // StopDeceleration is refreshed.
            base.DisplayUnitsModel_PropertyChanged(sender, e);
            // StopDeceleration is the only property here with a UserUnitsRange, so it is the only
            // one refreshed when units or acceleration factors change; other property names are
            // ignored.
            switch (e.PropertyName)
            {
                case "VelocityUnits":
                case "AccelerationUnitsFactor":
                    OnPropertyChanged(StopDeceleration_PARAM);
                    break;
            }
        }

        /// <summary>
        /// Event handler used to signal that the DS402 model has changed.
        /// used so that calculated fields get updated only when one of the values they are calculated from gets changed
        /// </summary>
        protected override void DS402UnitsModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            base.DS402UnitsModel_PropertyChanged(sender, e);
            switch (e.PropertyName)
            {
                case "UseDS402Units":
                case "AccelerationUnitsFactor":
                    // The same refresh as for display units, triggered when DS402 units are turned
                    // on or off or their acceleration factor changes.
                    OnPropertyChanged(StopDeceleration_PARAM);
                    break;
            }
        }
    }
}
