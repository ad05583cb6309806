/*
 * Backs a single-axis drive motion tool screen by wiring a SingleAxisMotionToolModel to a
 * SingleAxisMotionToolViewBL, launching or stopping that logic as the tool becomes visible, active
 * or busy loading data. When the tool is shown or activated, the per-target motion model is
 * loaded; when it is hidden or deactivated, the model is saved, in both cases under a path built
 * from PathState and the target name. Target selection is restricted to drive targets, falling
 * back to the previous or first workspace drive. Whenever a target is selected or connects, it
 * also recomputes whether modulo mode is enabled and which homing-on-block methods are offered,
 * from firmware version and drive parameters.
 */
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Command.Drive;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.Drive;
using SyreLio.Tools.Model.SineTester;
using SyreLio.View.Model.Common;
using SyreLio.View.Model.Properties;
using SyreLio.Workspace.Model;
using System.Reflection;
using GalaSoft.MvvmLight.Command;
using Microsoft.Practices.Prism.Events;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace SyreLio.View.Model.Drive
{
    public class SingleAxisMotionViewModel : MotionViewModel, INotifyPropertyChanged
    {
        /// <summary>
        /// Recreated for every new tool model in the ToolModel setter; must be stopped before it is
        /// replaced so that two instances never run at once.
        /// </summary>
        private SingleAxisMotionToolViewBL _businessLogic;

        /// <summary>
        /// Holds the tool model only when it is a SingleAxisMotionToolModel; assigning any other
        /// IToolModel leaves this null.
        /// </summary>
        private SingleAxisMotionToolModel _toolModel;
        private ObservableCollection<HomingMethodEnum> _homingMethodAvailableValues;
        /// <summary>
        /// The value half of the pair is the anonymous display-text object built by
        /// GetDisplayTexts.
        /// </summary>
        private KeyValuePair<ModuloModeEnum, object> _selectedModuloMode;
        private bool _moduloModeEnabled;
        private bool _isVersionSupportDetectionLimits;
        private string _sineCommandText;

        /// <summary>
        /// Both value lists are filled before the communication subscription, so a Connect event
        /// never meets an empty HomingMethodAvailableValues.
        /// </summary>
        public SingleAxisMotionViewModel() : base()
        {
            SingleJoggingRunHeldLeft = new DriveJoggingRunHeldLeft();
            SingleJoggingRunHeldRight = new DriveJoggingRunHeldRight();
            SingleTorqueCommand1 = new SingleTorqueCommand1();
            SingleTorqueCommand2 = new SingleTorqueCommand2();
            SingleTorqueCommand3 = new SingleTorqueCommand3();
            SingleTorqueCommand4 = new SingleTorqueCommand4();
            SingleTorqueCommand5 = new SingleTorqueCommand5();
            SineStartCommand = new SineStartCommand();
            SineStopCommand = new SineStopCommand();
            SineConfigureCommand = new SineConfigureCommand();

            InitModuloModeAvailableValues();
            InitHomingMethodAvailableValues();

            // Delivered on the UI thread because the handler updates bound properties and the
            // HomingMethodAvailableValues collection.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(NewTarget_CommunicationEvent, ThreadOption.UIThread);
        }

        #region Commands

        public ICommand SingleJoggingRunHeldLeft { get; set; }

        public ICommand SingleJoggingRunHeldRight { get; set; }

        public ICommand SingleTorqueCommand1 { get; set; }

        public ICommand SingleTorqueCommand2 { get; set; }

        public ICommand SingleTorqueCommand3 { get; set; }

        public ICommand SingleTorqueCommand4 { get; set; }

        public ICommand SingleTorqueCommand5 { get; set; }

        public ICommand SineStartCommand { get; set; }

        public ICommand SineStopCommand { get; set; }

        public ICommand SineConfigureCommand { get; set; }

        #endregion

        #region Properties

        public IToolModel ToolModel
        {
            get { return _toolModel; }
            // Swapping the model unhooks the old model's events and stops the old business logic
            // first, so no handlers or logic stay attached to a model the view no longer shows.
            set
            {
                if (_toolModel != value)
                {
                    if (_toolModel != null)
                        UnregisterToToolModelEvents();

                    if (_businessLogic != null)
                    {
                        _businessLogic.Stop();
                    }
                    // The "as" cast turns a model of another type into null; the old, already
                    // stopped business logic then stays in place and nothing is re-registered.
                    _toolModel = value as SingleAxisMotionToolModel;
                    if (_toolModel != null)
                    {
                        _businessLogic = new SingleAxisMotionToolViewBL(_toolModel);
                        // The new logic is launched right away only if the view was already
                        // active; otherwise Activate launches it later.
                        if (IsActive)
                        {
                            _businessLogic.Launch();
                        }
                        RegisterToToolModelEvents();
                    }
                    NotifyPropertyChanged("ToolModel");
                }
            }
        }

        public ObservableCollection<HomingMethodEnum> HomingMethodAvailableValues
        {
            get { return _homingMethodAvailableValues; }
            set
            {
                _homingMethodAvailableValues = value;
                NotifyPropertyChanged("HomingMethodAvailableValues");
            }
        }

        public List<KeyValuePair<ModuloModeEnum, object>> ModuloModeAvailableValues { get; set; }

        /// <summary>
        /// Raises a change notification on every assignment, even when the same pair is set again.
        /// </summary>
        public KeyValuePair<ModuloModeEnum, object> SelectedModuloMode
        {
            get { return _selectedModuloMode; }
            set { _selectedModuloMode = value; NotifyPropertyChanged("SelectedModuloMode"); }
        }

        /// <summary>
        /// Notifies only on an actual change; CheckModuloModeEnabled assigns it on every target
        /// change or connect.
        /// </summary>
        public bool ModuloModeEnabled
        {
            get { return _moduloModeEnabled; }
            set
            {
                if (_moduloModeEnabled != value)
                {
                    _moduloModeEnabled = value;
                    NotifyPropertyChanged("ModuloModeEnabled");
                }
            }
        }

        /// <summary>
        /// Refreshed from the selected drive on target selection and on Connect.
        /// </summary>
        public bool IsVersionSupportDetectionLimits
        {
            get { return _isVersionSupportDetectionLimits; }
            set
            {
                _isVersionSupportDetectionLimits = value;
                NotifyPropertyChanged("IsVersionSupportDetectionLimits");
            }
        }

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
        #endregion

        #region Private methods

        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when a handler is attached; with no subscribers the call
        /// does nothing.
        /// </summary>
        private void NotifyPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Must remove exactly the handlers added by RegisterToToolModelEvents; the setter calls it
        /// before replacing _toolModel, so the old model stops calling into this view.
        /// </summary>
        public override void UnregisterToToolModelEvents()
        {
            _toolModel.VisibleChanged -= _toolModel_VisibleChanged;
            _toolModel.ActiveChanged -= _toolModel_ActiveChanged;
            _toolModel.SelectedTargetChanged -= _toolModel_SelectedTargetChanged;
            _toolModel.HomeDS402StopEvent -= _toolModel_HomeDS402StopEvent;
            _toolModel.SineCommandChangedEvent -= _toolModel_SineCommandChangedEvent;
            _toolModel.DataLoadOnChanged -= _toolModel_DataLoadOnChanged;
            _toolModel.ResetSineEvent -= _toolModel_ResetSineEvent;
        }

        private void _toolModel_DataLoadOnChanged(object sender, EventArgs e)
        {
            // Casts the selected target directly, so it expects a SingleAxisTargetModel to be
            // selected. Turning data loading on stops the logic; turning it off restarts it only
            // while the tool is visible.
            if (((SingleAxisTargetModel)_toolModel.SelectedTarget).DataLoadOn)
                Deactivate();
            else
            {
                if (ToolModel.Visible)
                    Activate();
            }
               
        }
         
        private void _businessLogic_StopParametersUpdaterCompletedEvent(object sender, EventArgs e)
        {
            _toolModel.DriveStatus = AxisState.NotInUse;
        }

        /// <summary>
        /// Subscribes to the same seven events that UnregisterToToolModelEvents removes.
        /// </summary>
        public override void RegisterToToolModelEvents()
        {
            _toolModel.VisibleChanged += _toolModel_VisibleChanged;
            _toolModel.ActiveChanged += _toolModel_ActiveChanged;
            _toolModel.SelectedTargetChanged += _toolModel_SelectedTargetChanged;
            _toolModel.HomeDS402StopEvent += _toolModel_HomeDS402StopEvent;
            _toolModel.SineCommandChangedEvent += _toolModel_SineCommandChangedEvent;
            _toolModel.DataLoadOnChanged += _toolModel_DataLoadOnChanged;
            _toolModel.ResetSineEvent += _toolModel_ResetSineEvent;
        }

        /// <summary>
        /// Looks up two resource strings for a modulo mode: for a member named X the keys are
        /// "ModuloModeEnum_X" and "ModuloModeEnum_X_Detailed". The result is an anonymous object,
        /// so consumers reach DisplayText and DetailedDisplayText by property name.
        /// </summary>
        private object GetDisplayTexts(ModuloModeEnum moduloMode)
        {
            var fullName=typeof(ModuloModeEnum).FullName;
            // Strips the namespace from the full type name, keeping only the text after the last
            // dot.
            var enumTypeName = fullName.Substring(fullName.LastIndexOf('.') + 1);
            var moduloModeString = Enum.GetName(moduloMode.GetType(), moduloMode);

            var resourceKey = string.Format("{0}_{1}", enumTypeName, moduloModeString);
            var displayText = Resources.ResourceManager.GetString(resourceKey);
            resourceKey = string.Format("{0}_Detailed", resourceKey);
            var detailedDisplay = Resources.ResourceManager.GetString(resourceKey);
            var result = new {DisplayText = displayText, DetailedDisplayText = detailedDisplay };
            return result;
        }

        protected void InitModuloModeAvailableValues()
        {
            ModuloModeAvailableValues = new List<KeyValuePair<ModuloModeEnum, object>>();
            // Builds one entry per ModuloModeEnum member, in the order Enum.GetValues returns
            // them.
            foreach (var moduloModeValue in Enum.GetValues(typeof(ModuloModeEnum)))
            {
                var modeValue = (ModuloModeEnum) moduloModeValue;
                ModuloModeAvailableValues.Add(new KeyValuePair<ModuloModeEnum, object>(modeValue, GetDisplayTexts(modeValue)));
            }
        }

        /// <summary>
        /// Lists homing methods sorted by enum value, keeping those with no EnumItemAttribute and
        /// those whose first EnumItemAttribute is Browsable.
        /// </summary>
        private void InitHomingMethodAvailableValues()
        {
            var arrayObject = Enum.GetValues(typeof(HomingMethodEnum));
            var arr = (HomingMethodEnum[])arrayObject;
            HomingMethodAvailableValues =
                new ObservableCollection<HomingMethodEnum>();
            foreach (var item in arr.OrderBy(x => x))
            {
                // Looks up the enum field by its name, so attributes can be read from the member
                // declaration.
                var fi = typeof(HomingMethodEnum).GetField(item.ToString());

                if (null != fi)
                {
                    var attributes =
                        fi.GetCustomAttributes(typeof(EnumItemAttribute), true) as EnumItemAttribute[];

                    if (attributes.Length <= 0 || attributes[0].Browsable)
                        HomingMethodAvailableValues.Add(item);
                }
            }
        }

        /// <summary>
        /// Unconditional: stops the logic and clears IsActive even if the view was already
        /// inactive.
        /// </summary>
        private void Deactivate()
        {
            _businessLogic.Stop();
            IsActive = false;
        }

        /// <summary>
        /// Does nothing if already active. The logic is launched when no target is selected or the
        /// target is not loading data; otherwise the drive is marked NotInUse and IsActive stays
        /// false.
        /// </summary>
        private void Activate()
        {
            if (!IsActive)
            {
                if (ToolModel.SelectedTarget == null || !((SingleAxisTargetModel)ToolModel.SelectedTarget).DataLoadOn)
                {
                    _businessLogic.Launch();
                    IsActive = true;
                }
                else
                    _toolModel.DriveStatus = AxisState.NotInUse;
            }
        }

        /// <summary>
        /// SineCommand values outside the four cases leave SineCommandText unchanged.
        /// </summary>
        private void SetSineCommandText()
        {
            switch (_toolModel.SineCommand)
            {
                case SineCommands.Position:
                    SineCommandText = Resources.SINE_COMMAND_POSITION;
                    break;
                case SineCommands.Velocity:
                    SineCommandText = Resources.SINE_COMMAND_VELOCITY;
                    break;
                case SineCommands.Current:
                    SineCommandText = Resources.SINE_COMMAND_CURRENT;
                    break;
                case SineCommands.None:
                    SineCommandText = Resources.SINE_COMMAND_NONE;
                    break;
            }
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Reads the selected target before any change; showing the tool activates it and then
        /// loads that target's motion model, while hiding deactivates it and saves the model.
        /// Example: with PathState "S/" and target "Axis1" the key is "S/Axis1/MotionModel".
        /// </summary>
        private void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            var oldTarget = _toolModel.SelectedTarget as SingleAxisTargetModel;
            // Called before PathState is read to build the load or save path.
            CheckPathState();
            if (ToolModel.Visible)
            {
                Activate();
                if (oldTarget != null )
                {
                    LoadMotionModel(PathState + oldTarget.Name + "/" + "MotionModel", oldTarget);
                    // Modulo and homing checks run after the load, so they act on the target's
                    // current values.
                    CheckModuloModeEnabled(oldTarget);
                    CheckHomingOnBlockMethodsVisible(oldTarget);    
                }
            }
            else
            {
                Deactivate();
                if (oldTarget != null )
                {
                    SaveMotionModel(PathState + oldTarget.Name + "/" + "MotionModel", oldTarget);
                }
            }
        }

        /// <summary>
        /// Mirrors the visibility handler, keyed on Active instead of Visible.
        /// </summary>
        private void _toolModel_ActiveChanged(object sender, EventArgs e)
        {
            var oldTarget = _toolModel.SelectedTarget as SingleAxisTargetModel;
            CheckPathState();
            if (ToolModel.Active)
            {
                Activate();
                if (oldTarget != null )
                {
                    LoadMotionModel(PathState + oldTarget.Name + "/" + "MotionModel", oldTarget);
                    CheckModuloModeEnabled(oldTarget);
                    CheckHomingOnBlockMethodsVisible(oldTarget);    
                }
            }
            else
            {
                Deactivate();
                if (oldTarget != null )
                {
                    SaveMotionModel(PathState + oldTarget.Name + "/" + "MotionModel", oldTarget);
                }
               
            }
        }

        /// <summary>
        /// Only these four target types count as drives for this tool.
        /// </summary>
        private static bool IsDrive(TargetType type)
        {
            return type == TargetType.DriveSimpleIQ ||
                   type == TargetType.DriveNG ||
                   type == TargetType.DriveNGGMASHost ||
                   type == TargetType.DriveSimpleIQGMASHost;
        }

        /// <summary>
        /// A non-drive selection is replaced by the previous target, or, if there was none, by the
        /// first drive in the workspace, or by null when the workspace has no drive.
        /// </summary>
        private void _toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            TargetModel newTarget = eventArgs.NewTarget;
            if (eventArgs.NewTarget != null && !IsDrive(eventArgs.NewTarget.TargetType))
            {
                newTarget = null;
                if (eventArgs.OldTarget != null)
                {
                    newTarget = eventArgs.OldTarget;
                }
                else
                {
                    foreach (var workspaceTarget in MainModel.Instance.Workspace.Targets)
                    {
                        if (IsDrive(workspaceTarget.TargetType))
                        {
                            newTarget = workspaceTarget;
                            break;
                        }
                    }
                }
                // The handler is detached while SelectedTarget is written back, so the write does
                // not re-enter this method.
                _toolModel.SelectedTargetChanged -= _toolModel_SelectedTargetChanged;
                _toolModel.SelectedTarget = newTarget;
                _toolModel.SelectedTargetChanged += _toolModel_SelectedTargetChanged;
            }
            var target = newTarget as SingleAxisTargetModel;

            // Stops here when the resulting target is null or not a SingleAxisTargetModel, so
            // neither the business logic nor the saved models are touched.
            if (target == null) return;

            _businessLogic.SetTarget(target);
            if (target.DataLoadOn)
            {
                // Only clears the flag; the business logic is not stopped here.
                IsActive = false;
            }

            CheckPathState();

            // The old target's model is saved before the new one is loaded; when the selection
            // fell back to the old target, both paths name the same target.
            if (eventArgs.OldTarget != null )
            {
                SaveMotionModel(PathState + eventArgs.OldTarget.Name + "/" + "MotionModel", eventArgs.OldTarget as SingleAxisTargetModel );
            }

            if (newTarget != null )
            {
                CheckModuloModeEnabled(target);
                LoadMotionModel(PathState + newTarget.Name + "/" + "MotionModel", target);
                CheckHomingOnBlockMethodsVisible(target);
                // The new target is asked directly whether it has detection limits.
                IsVersionSupportDetectionLimits = target.IsHasDetectionLimits();

            }
            
        }

        private void _toolModel_SineCommandChangedEvent(object sender, EventArgs e)
        {
            SetSineCommandText();
        }

        /// <summary>
        /// Acts only while the view is active. Both configuration flags are cleared even when the
        /// reset command cannot execute.
        /// </summary>
        private void _toolModel_ResetSineEvent(object sender, EventArgs e)
        {
            if (!IsActive) return;
            var command = (SineResetCommand)CommandRepository.Instance.GetCommand(typeof(SineResetCommand));
            if (command.CanExecute(ToolModel))
            {
                command.Execute(ToolModel);
            }
            _toolModel.IsConfigSineOnMotorOn = false;
            _toolModel.IsConfigSineOnStart = false;
        }

        #endregion

        /// <summary>
        /// Reacts only to Connect events for the currently selected target; after connecting,
        /// firmware version and parameters are known, so the three capability checks are
        /// recomputed.
        /// </summary>
        private void NewTarget_CommunicationEvent(CommunicationEventData data)
        {
            if (data.CommunicationEventType == CommunicationEventType.Connect &&
                data.TargetModel != null && data.TargetModel == _toolModel.SelectedTarget)
            {
                IsVersionSupportDetectionLimits = _toolModel.SelectedDrive.IsHasDetectionLimits();
                CheckModuloModeEnabled(_toolModel.SelectedDrive);
                CheckHomingOnBlockMethodsVisible(_toolModel.SelectedDrive);


            }
        }
        /// <summary>
        /// A connected drive with firmware below PU_VU_FirmwareVersion never gets modulo mode; a
        /// disconnected target skips this check and goes straight to the parameter values.
        /// </summary>
        private void CheckModuloModeEnabled(SingleAxisTargetModel target)
        {
            if (target.Connected && target.FirmwareMainVersion < NotationConventions.PU_VU_FirmwareVersion)
            {
                ModuloModeEnabled = false;
                return;
            }
            // VL[3] and VH[3] act as lower and upper bounds, and XM[1] and XM[2] as the modulo
            // range start and end, read through GetBestParamValueAsInteger.
            var vl = target.GetBestParamValueAsInteger("VL[3]");
            var vh = target.GetBestParamValueAsInteger("VH[3]");

            var u = target.GetBestParamValueAsInteger("XM[1]");
            var p = target.GetBestParamValueAsInteger("XM[2]");


            // All four values zero means no limits and no range are configured, so modulo mode is
            // disabled.
            if (u == p && vl == vh && u == vl && vl == 0)
            {
                ModuloModeEnabled = false;
                return;
            }
            if (vh > vl)
            {
                // Since && binds tighter than ||, this reads (u == p and u == 0) or (u <= vl and p
                // >= vh): a zero-width range at zero, or a range covering the whole span, disables
                // the mode.
                if (u == p && (u == 0) || (u <= vl && p >= vh))
                {
                    ModuloModeEnabled = false;
                    return;
                }
            }
           
            
            // Enabled only when vl < u < p < vh. Example: vl=-1000, vh=1000, u=-500, p=500 gives
            // true; u=-1000 fails u > vl and gives false.
            if (p > u && u > vl && p < vh)
            {
                ModuloModeEnabled = true;
            }
            else
                ModuloModeEnabled = false;

        }

        /// <summary>
        /// Adds or removes the four homing-on-block methods by firmware version, treating a
        /// disconnected target as supporting all of them. The helpers skip duplicates and absent
        /// items.
        /// </summary>
        private void CheckHomingOnBlockMethodsVisible(SingleAxisTargetModel target)
        {
            Action<HomingMethodEnum> addHomingMethodValue = item =>
            {
                if (!HomingMethodAvailableValues.Contains(item))
                    HomingMethodAvailableValues.Add(item);
            };
            Action<HomingMethodEnum> removeHomingMethodValue = item =>
            {
                if (HomingMethodAvailableValues.Contains(item))
                    HomingMethodAvailableValues.Remove(item);
            };
            // Blocks 1 and 2 depend on LorvolinIncrementalFirmwareVersion; blocks 3 and 4 use the
            // separate Homing_3_4Supported threshold.
            var condition1 = !target.Connected || target.FirmwareMainVersion >= NotationConventions.LorvolinIncrementalFirmwareVersion;
            if (condition1)
            {
                addHomingMethodValue(HomingMethodEnum.HomingOnBlock1);
                addHomingMethodValue(HomingMethodEnum.HomingOnBlock2);
            }
            else
            {
                removeHomingMethodValue(HomingMethodEnum.HomingOnBlock1);
                removeHomingMethodValue(HomingMethodEnum.HomingOnBlock2);
            }
            var condition2 = !target.Connected || target.FirmwareMainVersion >= NotationConventions.Homing_3_4Supported;
            if (condition2)
            {
                addHomingMethodValue(HomingMethodEnum.HomingOnBlock3);
                addHomingMethodValue(HomingMethodEnum.HomingOnBlock4);
            }
            else
            {
                removeHomingMethodValue(HomingMethodEnum.HomingOnBlock3);
                removeHomingMethodValue(HomingMethodEnum.HomingOnBlock4);
            }
            // Replaces the collection with a sorted copy, because added items land at the end. The
            // setter raises HomingMethodAvailableValues, so bindings pick up the new instance.
            HomingMethodAvailableValues = new ObservableCollection<HomingMethodEnum>(HomingMethodAvailableValues.OrderBy(x => x));
        }
    }
}
