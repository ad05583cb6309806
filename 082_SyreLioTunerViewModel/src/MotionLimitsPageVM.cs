/*
 * A tuning page view model for a drive's velocity and position limits, its modulo range and some
 * axis flags. GetDriveData reads the drive parameters into a MotionLimitsPageModel and InitState
 * then works out a limits state from the two position limits and the two modulo bounds. When the
 * user picks a different state, Model_PropertyChanged calls UpdateParametersByState, which
 * rewrites the dependent bounds. Model_ParameterChanged forwards each edit and keeps the paired
 * bound one count outside the edited one. Drive-side updates come in through ParamUpdated and
 * ChangedParamUpdated, with the model's events detached while the incoming values are written.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.WPF;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.ViewModel.Properties;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.ViewModel
{
    public class MotionLimitsPageVM : TunerBaseVM
    {
        /// <summary>
        /// Backing model. Its ParameterChanged and PropertyChanged events are attached only while
        /// it is non-null.
        /// </summary>
        private MotionLimitsPageModel model;
        /// <summary>
        /// Swapping the model moves both event subscriptions from the old instance to the new one,
        /// so a replaced model no longer drives this page.
        /// </summary>
        public MotionLimitsPageModel Model
        {
            get
            {
                return model;
            }
            set
            {
                if (model != value)
                {
                    if (model != null)
                    {
                        UnRegisterModelEvents();
                    }
                    model = value;
                    if (model != null)
                    {
                        RegisterModelEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Set by OperationModeConfigChanged from the operation mode and the firmware of the
        /// selected drive.
        /// </summary>
        private bool _isPositionMode = false;
        public bool IsPositionMode
        {
            get
            {
                return _isPositionMode;
            }
            set
            {
                if(_isPositionMode != value)
                {
                    _isPositionMode = value;
                    RaisePropertyChanged(() => IsPositionMode);
                }
            }
        }

        /// <summary>
        /// Choices shown for the limits state. An Error entry is appended by InitState when the
        /// drive values fit no known state, and UpdateParametersByState removes it again.
        /// </summary>
        private ObservableCollection<KeyValuePair<MotionLimitsAndModuloState, String>> _possibleModuloOptions;
        public ObservableCollection<KeyValuePair<MotionLimitsAndModuloState, String>> PossibleModuloOptions
        {
            get
            {
                return _possibleModuloOptions;
            }
            set
            {
                if (_possibleModuloOptions != value)
                {
                    _possibleModuloOptions = value;
                    RaisePropertyChanged(() => PossibleModuloOptions);
                }
            }
        }

        private ObservableCollection<KeyValuePair<ModuloModeEnum, String>> _moduloModes;
        public ObservableCollection<KeyValuePair<ModuloModeEnum, String>> ModuloModes
        {
            get
            {
                return _moduloModes;
            }
            set
            {
                if (_moduloModes != value)
                {
                    _moduloModes = value;
                    RaisePropertyChanged(() => ModuloModes);
                }
            }
        }

        /// <summary>
        /// True when no drive is selected, the drive is disconnected, or its firmware is at or
        /// above the error bit mask version. Gates the XA[4] flag handling.
        /// </summary>
        private bool _showAdvanced = false;
        public bool ShowAdvanced
        {
            get
            {
                return _showAdvanced;
            }
            set
            {
                if(_showAdvanced != value)
                {
                    _showAdvanced = value;
                    RaisePropertyChanged(() => ShowAdvanced);
                }
            }
        }

        /// <summary>
        /// Set in GetDriveData. It is true only while the advanced section is shown and the drive
        /// is absent, disconnected or below the home socket firmware version.
        /// </summary>
        private bool _ignoreAlsoSoftware = false;
        public bool IgnoreAlsoSoftware
        {
            get
            {
                return _ignoreAlsoSoftware;
            }
            set
            {
                if (_ignoreAlsoSoftware != value)
                {
                    _ignoreAlsoSoftware = value;
                    RaisePropertyChanged(() => IgnoreAlsoSoftware);
                }
            }
        }

        /// <summary>
        /// Whether PO is read for the modulo mode. When false, PO is taken as 0.
        /// </summary>
        private bool _SupportModuloMode = false;
        public bool SupportModuloMode
        {
            get => _SupportModuloMode;
            set
            {
                if (_SupportModuloMode != value)
                {
                    _SupportModuloMode = value;
                    RaisePropertyChanged(() => SupportModuloMode);
                }
            }
        }

        /// <summary>
        /// Builds the fixed option lists once. Each entry pairs an enum value with a resource
        /// string for display.
        /// </summary>
        public MotionLimitsPageVM()
        {
            TunerPageID = TunerPageModelID.VelocityAndPositionLimits;

            // Names of the model properties this page deals with, as used by the base class.
            PropertyNames = new List<string> { "State", "StopDeceleration", "MaxVelocityCommand", "LowPositionCommand", "HighPositionCommand", "LowModulo", "HighModulo" };

            PossibleModuloOptions = new ObservableCollection<KeyValuePair<MotionLimitsAndModuloState, string>>();
            PossibleModuloOptions.Add(new KeyValuePair<MotionLimitsAndModuloState, string>(MotionLimitsAndModuloState.MotionLimits,
                Resources.MotionLimitsAndModuloState_MotionLimits));
            PossibleModuloOptions.Add(new KeyValuePair<MotionLimitsAndModuloState, string>(MotionLimitsAndModuloState.DisableMode,
                Resources.MotionLimitsAndModuloState_Modulo32bit));
            PossibleModuloOptions.Add(new KeyValuePair<MotionLimitsAndModuloState, string>(MotionLimitsAndModuloState.Modulo32bit,
                Resources.MotionLimitsAndModuloState_Modulo));

            // Holds four modulo modes in enum order. GetDriveData and ParamUpdated produce the
            // mode by casting a two-bit value taken from PO.
            ModuloModes = new ObservableCollection<KeyValuePair<ModuloModeEnum, string>>();
            ModuloModes.Add(new KeyValuePair<ModuloModeEnum, string>(ModuloModeEnum.Normal,
                Resources.ModuloModeEnum_Normal));
            ModuloModes.Add(new KeyValuePair<ModuloModeEnum, string>(ModuloModeEnum.Negative,
                Resources.ModuloModeEnum_Negative));
            ModuloModes.Add(new KeyValuePair<ModuloModeEnum, string>(ModuloModeEnum.Positive,
                Resources.ModuloModeEnum_Positive));
            ModuloModes.Add(new KeyValuePair<ModuloModeEnum, string>(ModuloModeEnum.Optimized,
                Resources.ModuloModeEnum_Optimized));
        }

        #region Configuration Model Methods

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);
            // InitEndedEvent uses the same handler as an operation mode change, so IsPositionMode
            // and Enabled are worked out again once initialization ends.
            configModel.OperationModeConfigChangedEvent += OperationModeConfigChanged;
            configModel.AxisControlConfigChangedEvent += AxisControlConfigChanged;
            configModel.InitEndedEvent += OperationModeConfigChanged;
        }

        /// <summary>
        /// Detaches exactly the three handlers attached above.
        /// </summary>
        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            configModel.OperationModeConfigChangedEvent -= OperationModeConfigChanged;
            configModel.AxisControlConfigChangedEvent -= AxisControlConfigChanged;
            configModel.InitEndedEvent -= OperationModeConfigChanged;
        }

        private void OperationModeConfigChanged(object sender, EventArgs e)
        {
            // True in Position mode, or in Manual mode when the drive is disconnected or its
            // firmware is at least the voltage command threshold.
            IsPositionMode = ConfigModel.OperationModeConfig == OperationModeEnum.Position || 
                (ConfigModel.OperationModeConfig == OperationModeEnum.Manual && 
                (!ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.VoltageCommandInitCurrentExpFirmwareVersion));
            SetPageEnabled();
        }

        private void AxisControlConfigChanged(object sender, EventArgs e)
        {
            SetPageEnabled();
        }

        #endregion

        #region Methods

        /// <summary>
        /// Loads every value on the page from the best known parameter values, meaning
        /// changed-but-unsent values where the tool model has them.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            // Detached so that filling the model does not go back through Model_ParameterChanged
            // or call UpdateParametersByState.
            UnRegisterModelEvents();

            // The limits and modulo bounds must be loaded before InitState, which classifies them.
            model.LowPositionCommand = ToolModel.GetBestParamValueAsInteger("VL[3]");
            model.HighPositionCommand = ToolModel.GetBestParamValueAsInteger("VH[3]");
            model.LowModulo = ToolModel.GetBestParamValueAsInteger("XM[1]");
            model.HighModulo = ToolModel.GetBestParamValueAsInteger("XM[2]");

            // Sets the state while events are detached, so the loaded bounds are kept rather than
            // rewritten by UpdateParametersByState.
            InitState();
            model.StopDeceleration = ToolModel.GetBestParamValueAsInteger("SD");
            model.MaxVelocityCommand = ToolModel.GetBestParamValueAsInteger("VH[2]");

            // Drives that are absent or disconnected are treated as supporting modulo mode.
            SupportModuloMode = ToolModel.SelectedDrive == null || !ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PU_VU_FirmwareVersion;
            int PO = SupportModuloMode ? ToolModel.GetBestParamValueAsInteger("PO") : 0;
            // Bit 6 of PO is the low bit and bit 7 the high bit. Bit 6 set with bit 7 clear gives
            // 1, and both set gives 3.
            model.ModuloMode = (ModuloModeEnum)(Convert.ToInt32(ModelUtils.GetBit(PO, 6)) +
                Convert.ToInt32(ModelUtils.GetBit(PO, 7)) * 2);

            if (ToolModel.SelectedDrive == null || !ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.ErrorBitMaskFirmwareVersion)
            {
                ShowAdvanced = true;
                IgnoreAlsoSoftware = ToolModel.SelectedDrive == null || !ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.HomeSocketFirmwareVersion;
                // In XA[4], bit 1 maps to BypassAccelerationLimiting and bit 2 maps to
                // IgnoreHardwareLimits.
                int axisFlags4 = ToolModel.GetBestParamValueAsInteger("XA[4]");
                model.BypassAccelerationLimiting = ModelUtils.GetBit(axisFlags4, 1);
                model.IgnoreHardwareLimits = ModelUtils.GetBit(axisFlags4, 2);
            }
            else
            {
                ShowAdvanced = false;
                IgnoreAlsoSoftware = false;
            }
            // Reattached only after every model field is filled.
            RegisterModelEvents();
        }

        /// <summary>
        /// Derives model.State from the four bounds. The checks run in order and the first match
        /// wins.
        /// </summary>
        private void InitState()
        {
            int lowPositionCommand = model.LowPositionCommand;
            int highPositionCommand = model.HighPositionCommand;
            int lowModulo = model.LowModulo;
            int highModulo = model.HighModulo;

            // All four values zero means DisableMode.
            if (lowModulo == highModulo && lowPositionCommand == highPositionCommand && lowModulo == lowPositionCommand && lowPositionCommand == 0)
            {
                model.State = MotionLimitsAndModuloState.DisableMode;
                return;
            }

            // MotionLimits needs a non-empty position range, plus a modulo range that is either
            // 0..0 or encloses it. For example, position limits -1000..1000 with XM -1001..1001
            // qualify.
            if (highPositionCommand > lowPositionCommand)
            {
                if ((lowModulo == highModulo && lowModulo == 0) ||
                (lowModulo <= lowPositionCommand && highModulo >= highPositionCommand))
                {
                    model.State = MotionLimitsAndModuloState.MotionLimits;
                    return;
                }
            }
            // Modulo32bit needs a modulo range strictly inside the position range. For example, XM
            // -500..500 inside limits -1000..1000 qualifies.
            if (highModulo > lowModulo && lowModulo > lowPositionCommand && highModulo < highPositionCommand)
            {
                model.State = MotionLimitsAndModuloState.Modulo32bit;
                return;
            }

            // The Error option is added only once so that the combo box can show the state.
            if (PossibleModuloOptions.Count(x => x.Key == MotionLimitsAndModuloState.Error) == 0)
            {
                PossibleModuloOptions.Add(new KeyValuePair<MotionLimitsAndModuloState, string>(MotionLimitsAndModuloState.Error, Resources.MotionLimitsAndModuloState_Error));
            }
            model.State = MotionLimitsAndModuloState.Error;
        }

        /// <summary>
        /// Runs when the user picks a state. It drops the temporary Error option and then rewrites
        /// the bounds that the chosen state derives.
        /// </summary>
        public void UpdateParametersByState()
        {
            if (PossibleModuloOptions.Count(x => x.Key == MotionLimitsAndModuloState.Error) > 0)
            {
                PossibleModuloOptions.Remove(PossibleModuloOptions.First(x => x.Key == MotionLimitsAndModuloState.Error));
            }
            switch (model.State)
            {
                // Discards pending edits of the position limits and reloads them from the drive.
                // Modulo is then placed one count outside each limit, so limits -1000..1000 give
                // XM -1001..1001.
                case MotionLimitsAndModuloState.MotionLimits:
                    if (ShowAdvanced)
                    {
                        model.IgnoreHardwareLimits = false;
                    }
                    model.ModuloMode = ModuloModeEnum.Normal;

                    ToolModel.ChangedParams.RemoveByFullName("VL[3]");
                    ToolModel.ChangedParams.RemoveByFullName("VH[3]");
                    model.LowPositionCommand = ToolModel.GetBestParamValueAsInteger("VL[3]");
                    model.HighPositionCommand = ToolModel.GetBestParamValueAsInteger("VH[3]");
                    model.LowModulo = model.LowPositionCommand - 1;
                    model.HighModulo = model.HighPositionCommand + 1;

                    break;
                // This is the mirror of MotionLimits. The modulo bounds are reloaded and the
                // position limits are set one count outside them, so XM -500..500 gives limits
                // -501..501.
                case MotionLimitsAndModuloState.Modulo32bit:
                    if (ShowAdvanced)
                    {
                        model.IgnoreHardwareLimits = false;
                    }

                    ToolModel.ChangedParams.RemoveByFullName("XM[1]");
                    ToolModel.ChangedParams.RemoveByFullName("XM[2]");
                    model.LowModulo = ToolModel.GetBestParamValueAsInteger("XM[1]");
                    model.HighModulo = ToolModel.GetBestParamValueAsInteger("XM[2]");
                    model.LowPositionCommand = model.LowModulo - 1;
                    model.HighPositionCommand = model.HighModulo + 1;
                    break;
                // Zeroes all four bounds, which is the pattern InitState reads back as
                // DisableMode. With the advanced section shown, hardware limits are also ignored.
                case MotionLimitsAndModuloState.DisableMode:
                    if (ShowAdvanced)
                    {
                        model.IgnoreHardwareLimits = true;
                    }
                    model.ModuloMode = ModuloModeEnum.Normal;
                    model.LowModulo = 0;
                    model.HighModulo = 0;
                    model.LowPositionCommand = 0;
                    model.HighPositionCommand = 0;
                    break;
            }
        }

        private void RegisterModelEvents()
        {
            model.ParameterChanged += Model_ParameterChanged;
            model.PropertyChanged += Model_PropertyChanged;
        }

        private void UnRegisterModelEvents()
        {
            model.ParameterChanged -= Model_ParameterChanged;
            model.PropertyChanged -= Model_PropertyChanged;
        }

        /// <summary>
        /// Only a change of State triggers a rewrite of the bounds.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "State":
                    UpdateParametersByState();
                    break;
            }
        }

        /// <summary>
        /// Called when the user edits a parameter on the model. The value is first passed on, and
        /// then the linked bound is kept one count outside it.
        /// </summary>
        private void Model_ParameterChanged(String ChangedParamName, object value)
        {
            SafelyUpdateParamByFullName(ChangedParamName, value);

            switch (ChangedParamName)
            {
                // In MotionLimits, a new low limit of -800 sets LowModulo to -801. Each case casts
                // value to int.
                case "VL[3]":
                    if (model.State == MotionLimitsAndModuloState.MotionLimits)
                    {
                        model.LowModulo = (int)value - 1;
                    }
                    break;
                case "VH[3]":
                    if (model.State == MotionLimitsAndModuloState.MotionLimits)
                    {
                        model.HighModulo = (int)value + 1;
                    }
                    break;
                // In Modulo32bit, the modulo bounds lead and the position limits follow them.
                case "XM[1]":
                    if (model.State == MotionLimitsAndModuloState.Modulo32bit)
                    {
                        model.LowPositionCommand = (int)value - 1;
                    }
                    break;
                case "XM[2]":
                    if (model.State == MotionLimitsAndModuloState.Modulo32bit)
                    {
                        model.HighPositionCommand = (int)value + 1;
                    }
                    break;
            }
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            // Keeps the model's tool model in step with this page's tuner tool model.
            Model.ToolModel = TunerToolModel;
        }

        /// <summary>
        /// Handles VH[2] only. The update is ignored while this page is current and the tool is
        /// visible.
        /// </summary>
        public override void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            if (IsCurrentPage && ToolModel.Visible)
                return;

            if (args.FullName == "VH[2]" && args.NewValue != null)
            {
                model.MaxVelocityCommand = (int)args.NewValue;
            }
        }

        /// <summary>
        /// Reacts to drive-side parameter updates only while this page is current and visible, and
        /// not when the tool itself is making the change.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
                return;

            // Events are detached so that the incoming value is copied into the model without
            // being sent back out as an edit.
            UnRegisterModelEvents();

            switch (args.FullName)
            {
                case "VL[3]": 
                    model.LowPositionCommand = (int)args.NewValue;
                    // Any change of a limit or modulo bound reclassifies the state. That can add
                    // the Error option but does not rewrite the other bounds.
                    InitState();
                    break;
                case "VH[2]":
                    model.MaxVelocityCommand = (int)args.NewValue;
                    break;
                case "VH[3]":
                    model.HighPositionCommand = (int)args.NewValue;
                    InitState();
                    break;
                case "XM[1]":
                    model.LowModulo = (int)args.NewValue;
                    InitState();
                    break;
                case "XM[2]":
                    model.HighModulo = (int)args.NewValue;
                    InitState();
                    break;
                case "SD":
                    model.StopDeceleration = Convert.ToInt32(args.NewValue);
                    break;
                // PO is read again from the best known value instead of args.NewValue, and then
                // decoded from bits 6 and 7 as in GetDriveData.
                case "PO":
                    int PO = ToolModel.GetBestParamValueAsInteger("PO");
                    model.ModuloMode = (ModuloModeEnum)(Convert.ToInt32(ModelUtils.GetBit(PO, 6)) +
                           Convert.ToInt32(ModelUtils.GetBit(PO, 7)) * 2);
                    break;
                // The XA[4] flags are only applied when the advanced section is visible.
                case "XA[4]":
                    if (ShowAdvanced) {
                        int axisFlags4 = ToolModel.GetBestParamValueAsInteger("XA[4]");
                        model.BypassAccelerationLimiting = ModelUtils.GetBit(axisFlags4, 1);
                        model.IgnoreHardwareLimits = ModelUtils.GetBit(axisFlags4, 2);
                    }
                    break;
            }
            RegisterModelEvents();
        }

        /// <summary>
        /// The page is disabled in HallSensor mode, and also for PositionVelocity axis control on a
        /// connected drive below the voltage command firmware version.
        /// </summary>
        private void SetPageEnabled()
        {
            Enabled = ConfigModel.OperationModeConfig != OperationModeEnum.HallSensor &&
                      !(ConfigModel.AxisControlConfig == AxisControlEnum.PositionVelocity &&
                        (ToolModel.SelectedDrive.Connected && ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.VoltageCommandInitCurrentExpFirmwareVersion));
        }

        #endregion
    }
}
