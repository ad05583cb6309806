/*
 * Coordinates the multi-axis motion tool by owning a status model, a single-axis commands model
 * and a group commands model, and keeping them in step. Changes raised by the status model flow
 * outward. Its selected target is pushed into both commands models, and its motion mode is copied
 * to the commands model and used to switch the Move and Jogging controls on or off. Its axis
 * events are re-raised by this class. Axis status, group status and the group flag live on the
 * status model and are only mirrored here with change notifications. Tool settings are fetched
 * lazily from the global settings store under the tool ID.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Collections.ObjectModel;

using Common.Logging;

using SyreLio.Target.Model.TargetDevices;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Model.Drive;
using SyreLio.Core.Model;
using SyreLio.Settings.Model;

using GMAS_MotionMode = DraleLix.GMAS.MMCLibDotNET.OPM402;
using SyreLio.Target.Model;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class GmasAxisMotionToolModel : GmasAxisMotionBaseToolModel
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(GmasAxisMotionToolModel));


        /// <summary>
        /// Event that triggered on begin of action ApplyToAllAxes.
        /// </summary>
        public event EventHandler ApplyToAllAxesEvent;

        /// <summary>
        /// Raised by RaiseGroupParametersChangedEvent with null event args.
        /// </summary>
        public event EventHandler GroupParametersChanged;

        public event EventHandler CancelParametersEvent;

        /// <summary>
        /// The status model is assigned through its property, which attaches the property,
        /// axis-type and axis handlers; the selected-target handler is attached separately on the
        /// field. The commands model is set on the field, so no CommandsToolModel change is
        /// announced, while the group model goes through its notifying property.
        /// </summary>
        public GmasAxisMotionToolModel()
            : base()
        {
            StatusToolModel = new GmasAxisStatusModel();

            _statusToolModel.SelectedTargetChanged += new SyreLio.Target.Model.TargetSelectionChangeHandler(_statusToolModel_SelectedTargetChanged);
            _commandsToolModel = new GmasAxisCommandsModel();
            GroupCommandsToolModel = new GmasGroupCommandsToolModel();
        }

        /// <summary>
        /// Runs for every property change on the status model. The motion mode is copied to the
        /// commands model each time, but the Move and Jogging flags are recomputed only when the
        /// changed property is MotionMode.
        /// </summary>
        void _statusToolModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            CommandsToolModel.MotionMode = StatusToolModel.MotionMode;
            if (e.PropertyName == "MotionMode")
            {
                SetEnableByMotion(StatusToolModel.MotionMode);
            }
        }

        /// <summary>
        /// Hands the new target to both commands models before updating this tool's own
        /// SelectedTarget from the status model.
        /// </summary>
        void _statusToolModel_SelectedTargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            _commandsToolModel.SelectedTarget = eventArgs.NewTarget;
            _groupCommandsToolModel.SelectedTarget = eventArgs.NewTarget;
            SelectedTarget = StatusToolModel.SelectedTarget;
        }

        /// <summary>
        /// Re-raises status model axis events so listeners of this tool do not need to subscribe to
        /// the status model directly.
        /// </summary>
        void _statusToolModel_SelectedAxisTypeChangedEvent(object sender, EventArgs e)
        {
            RaiseSelectedAxisTypeChanged();
        }

        void _statusToolModel_SelectedAxisChangedEvent(object sender, EventArgs e)
        {
            RaiseSelectedAxisChanged();
        }


        /// <summary>
        /// Replacing the collection announces GroupAxes; adds and removes inside it are reported
        /// only by the collection itself.
        /// </summary>
        private ObservableCollection<GMASNetworkTargetModel> _groupAxes = new ObservableCollection<GMASNetworkTargetModel>();
        public ObservableCollection<GMASNetworkTargetModel> GroupAxes
        {
            get { return _groupAxes; }
            set
            {
                _groupAxes = value;
                NotifyPropertyChanged("GroupAxes");
            }
        }

        #region Properties

        /// <summary>
        /// Plain storage with no change notification; the value is assigned from outside this
        /// class.
        /// </summary>
        private TargetMotionToolParametersModel<GmasAxisCommandsModel> _motionParametersModel;
        public TargetMotionToolParametersModel<GmasAxisCommandsModel> MotionParametersModel
        {
            get { return _motionParametersModel; }
            set
            {
                _motionParametersModel = value;
            }
        }

        private TargetMotionToolParametersModel<GmasAxisCommandsModel> _homing402ParametersModel;
        public TargetMotionToolParametersModel<GmasAxisCommandsModel> Homing402ParametersModel
        {
            get { return _homing402ParametersModel; }
            set
            {
                _homing402ParametersModel = value;
            }
        }


        private TargetMotionToolParametersModel<GmasGroupCommandsToolModel> _groupParametersModel;
        public TargetMotionToolParametersModel<GmasGroupCommandsToolModel> GroupParametersModel
        {
            get { return _groupParametersModel; }
            set
            {
                _groupParametersModel = value;
            }
        }

        private int _selectedIndexTab;
        public int SelectedIndexTab
        {
            get { return _selectedIndexTab; }
            set { _selectedIndexTab = value; }
        }


        /// <summary>
        /// Stored on the status model. A notification is raised only when the value actually
        /// changes, so repeated equal sets raise nothing.
        /// </summary>
        public bool IsGroup
        {
            get { return StatusToolModel.IsGroup; }
            set
            {
                if (value != StatusToolModel.IsGroup)
                {
                    StatusToolModel.IsGroup = value;
                    NotifyPropertyChanged("IsGroup");
                }

            }
        }

        /// <summary>
        /// Same pattern as IsGroup: the status model holds the state, and this override adds a
        /// notification only when the value differs.
        /// </summary>
        public override AxisState AxisStatus
        {
            get { return StatusToolModel.AxisStatus; }
            set
            {
                if (StatusToolModel.AxisStatus != value)
                {
                    StatusToolModel.AxisStatus = value;
                    NotifyPropertyChanged("AxisStatus");
                }
            }
        }
        public override AxisGroupState AxisGroupStatus
        {
            get
            {
                return StatusToolModel.AxisGroupStatus;
            }
            set
            {
                if (value!= StatusToolModel.AxisGroupStatus)
                {
                    StatusToolModel.AxisGroupStatus = value;
                    NotifyPropertyChanged("AxisGroupStatus");
                }

            }
        }

        /// <summary>
        /// Write-only. The flag is pushed to both commands models and is not stored here.
        /// </summary>
        public bool IsInGSM
        {
            set 
            {
                CommandsToolModel.IsInGSM = value;

                GroupCommandsToolModel.IsInGSM = value;
            }
        }
      
        private GmasAxisStatusModel _statusToolModel;

        /// <summary>
        /// The setter detaches the three handlers from the previous model before attaching them to
        /// the new one, so a replaced model no longer drives this tool and handlers are never added
        /// twice. Null is allowed on either side. The SelectedTargetChanged handler wired in the
        /// constructor is not part of this swap.
        /// </summary>
        public GmasAxisStatusModel StatusToolModel
        {
            get { return _statusToolModel; }
            set
            {
                if (_statusToolModel != null)
                {
                    _statusToolModel.PropertyChanged -= _statusToolModel_PropertyChanged;
                    _statusToolModel.SelectedAxisTypeChangedEvent -= _statusToolModel_SelectedAxisTypeChangedEvent;
                    _statusToolModel.SelectedAxisChanged -= _statusToolModel_SelectedAxisChangedEvent;
                }
                _statusToolModel = value;
                if (_statusToolModel != null)
                {
                    _statusToolModel.PropertyChanged += _statusToolModel_PropertyChanged;
                    _statusToolModel.SelectedAxisTypeChangedEvent += _statusToolModel_SelectedAxisTypeChangedEvent;
                    _statusToolModel.SelectedAxisChanged += _statusToolModel_SelectedAxisChangedEvent;
                }
            }
        }

        private GmasAxisCommandsModel _commandsToolModel;

        /// <summary>
        /// Assigning a new commands model does not copy the current target, GmasTarget or motion
        /// mode into it; those arrive only with the next change from the status model.
        /// </summary>
        public GmasAxisCommandsModel CommandsToolModel
        {
            get { return _commandsToolModel; }
            set 
            { 
                _commandsToolModel = value;
                NotifyPropertyChanged("CommandsToolModel");
            }
        }
        
        private GmasGroupCommandsToolModel _groupCommandsToolModel;

        public GmasGroupCommandsToolModel GroupCommandsToolModel
        {
            get { return _groupCommandsToolModel; }
            set
            {
                _groupCommandsToolModel = value;
                NotifyPropertyChanged("GroupCommandsToolModel");
            }
        }


        private GamsAxesMotionToolSettingsModel _settingsModel;
        /// <summary>
        /// Use it to save settings in the user-file
        /// </summary>
        public override ToolSettingsModel SettingsModel
        {
            // On first read, looks the tool ID up in the application's current settings. If it is
            // absent, creates new settings, resets their folders from the user-file settings and
            // stores them under the ID, so later reads share that instance. An entry of another
            // type casts to null, so the lookup runs again on the next read.
            get
            {
                if (_settingsModel == null)
                {
                    SettingsModel globalSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (globalSettingsModel.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = globalSettingsModel.ToolSettings[ID] as GamsAxesMotionToolSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new GamsAxesMotionToolSettingsModel();
                        _settingsModel.ResetFolders(globalSettingsModel.UserFilesSettings);
                        globalSettingsModel.ToolSettings[ID] = _settingsModel;
                    }
                }
                return _settingsModel;
            }
            set
            {
                // The value is cast, so an object that is not a GamsAxesMotionToolSettingsModel
                // clears the cache and the next get reloads from the global settings.
                _settingsModel = value as GamsAxesMotionToolSettingsModel;
            }
        }
       
        public override MaestroTargetModel GmasTarget
        {
            get
            {
                return base.GmasTarget;
            }
            // The target goes to the commands and status models but not to the group commands
            // model, which gets targets only through the status model's SelectedTargetChanged.
            set
            {
                base.GmasTarget = value;
                _commandsToolModel.GmasTarget = value;
                _statusToolModel.GmasTarget = value;
            }
        }

        /// <summary>
        /// Both flags start true and are overwritten by SetEnableByMotion. Each set raises a
        /// notification, even when the value is unchanged.
        /// </summary>
        private bool _isJoggingEnable = true;
        public bool IsJoggingEnable
        {
            get
            {
                return _isJoggingEnable;
            }
            set
            {
                _isJoggingEnable = value;
                NotifyPropertyChanged("IsJoggingEnable");
            }
        }

        private bool _isMoveEnable = true;
        public bool IsMoveEnable
        {
            get
            {
                return _isMoveEnable;
            }
            set
            {
                _isMoveEnable = value;
                NotifyPropertyChanged("IsMoveEnable");
            }
        }

        #endregion

        /// <summary>
        /// The child models are updated before base is called, so anything the base raises sees the
        /// commands and status models already on the new target.
        /// </summary>
        protected override void OnSelectedTargetChanged(SyreLio.Target.Model.TargetSelectionEventArgs e)
        {
            _commandsToolModel.SelectedTarget = SelectedTarget;
            _statusToolModel.SelectedTarget = SelectedTarget;

            base.OnSelectedTargetChanged(e);
        }
       
        #region Methods

        /// <summary>
        /// Raised with null event args, so handlers must not rely on the args parameter.
        /// </summary>
        public void RaiseApplyAllAxesEvent()
        {
            if (ApplyToAllAxesEvent != null)
            {
                ApplyToAllAxesEvent(this, null);
            }
        }

        public override void RemoveTool()
        {
            // The status model is removed before the base tool.
            _statusToolModel.RemoveTool();
            base.RemoveTool();
        }

        public void RaiseGroupParametersChangedEvent()
        {
            if (GroupParametersChanged != null)
                GroupParametersChanged(this, null);
        }
      
        /// <summary>
        /// Does nothing until a target is set. The two branches differ only in which combined modes
        /// enable both controls. When IsCanMaestro is true, that is OPM402_BOTH_VELTRQ_MOTION_MODE;
        /// otherwise it is the two position-based combined modes. Any mode not listed disables both
        /// controls. For example, a target without IsCanMaestro that reports
        /// OPM402_BOTH_VELTRQ_MOTION_MODE falls to default and gets Move and Jogging off.
        /// </summary>
        private void SetEnableByMotion(GMAS_MotionMode motionMode)
        {
            if (GmasTarget == null)
            {
                return;
            }
            if (GmasTarget.IsCanMaestro())
            {
                switch (motionMode)
                {
                    //Velocity
                    case GMAS_MotionMode.OPM402_VELOCITY:
                        {
                            IsMoveEnable = true;
                            IsJoggingEnable = false;
                            break;
                        }
                    //Cyclic torque
                    case GMAS_MotionMode.OPM402_CYCTORQUE:
                        {
                            IsMoveEnable = false;
                            IsJoggingEnable = true;
                            break;
                        }
                    //Blocked motion
                    case GMAS_MotionMode.OPM402_MOTION_MODE_BLOCKED:
                        {
                            IsMoveEnable = false;
                            IsJoggingEnable = false;
                            break;
                        }
                    // Both
                    case GMAS_MotionMode.OPM402_BOTH_VELTRQ_MOTION_MODE:
                        {
                            IsMoveEnable = true;
                            IsJoggingEnable = true;
                            break;
                        }
                    default:
                        {
                            IsMoveEnable = false;
                            IsJoggingEnable = false;
                            break;
                        }
                }
            }
            else
            {
                switch (motionMode)
                {
                    //Velocity
                    case GMAS_MotionMode.OPM402_VELOCITY:
                        {
                            IsMoveEnable = true;
                            IsJoggingEnable = false;
                            break;
                        }
                    //Cyclic torque
                    case GMAS_MotionMode.OPM402_CYCTORQUE:
                        {
                            IsMoveEnable = false;
                            IsJoggingEnable = true;
                            break;
                        }
                    //Blocked motion
                    case GMAS_MotionMode.OPM402_MOTION_MODE_BLOCKED:
                        {
                            IsMoveEnable = false;
                            IsJoggingEnable = false;
                            break;
                        }
                    // Both
                    case GMAS_MotionMode.OPM402_BOTH_POS_VEL_MOTION_MODE:
                        {
                            IsMoveEnable = true;
                            IsJoggingEnable = true;
                            break;
                        }
                    // Both
                    case GMAS_MotionMode.OPM402_BOTH_POS_VELTRQ_MOTION_MODE:
                        {
                            // This combined mode allows both Move and jogging.
                            IsMoveEnable = true;
                            IsJoggingEnable = true;
                            break;
                        }
                    default:
                        {
                            IsMoveEnable = false;
                            IsJoggingEnable = false;
                            break;
                        }
                }
            }



            }

        #endregion

        /// <summary>
        /// Floating windows get their own help key, chosen from IsFloating on each read.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                if (IsFloating)
                {
                    return "FloatingGmasMultiAxesMotionToolModel";
                }
                else
                {
                    return "GmasMultiAxesMotionToolModel";
                }
            }
        }
    }
}
