/*
 * Runs the commutation tuning page: it reads drive parameters through ToolModel, works out which
 * auto-phasing methods the motor and commutation sensor allow, and rebuilds the editable parameter
 * list for the chosen method. GetDriveData calls InitData, which reads sockets, sensor, motor
 * type, encoder type and personality tables before filling the method list, because that list and
 * its display names depend on all of them. Changing the selected method on the model leads to
 * _model_PropertyChanged, then AutoPhasingMethodChanged, then SetParamsListBySelectedMethod. Edits
 * in the list go to the drive through SafelyUpdateParamByFullName, and drive-side changes come
 * back through ParamUpdated. While the page is shown, a feedback thread fills the live readings,
 * and status-register events refresh the three hall indicators.
 */
using SyreLio.Communication.Base;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.DynamicProperty;
using SyreLio.Core.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Command;
using SyreLio.Tuner.Command.Commutation;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AutoTuning;
using SyreLio.Tuner.Model.Commutation;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.ViewModel.Properties;
using DraleLix.Drive.EASComponents.Personality;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows;
using System.Windows.Input;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// Also serves as the page's IPageWithRecorder, handing out the recorder model of the
    /// commutation data. Inherited members such as ToolModel, ConfigModel, IsIdle and Enabled come
    /// from TunerBaseVM.
    /// </summary>
    public class CommutationPageVM : TunerBaseVM, IPageWithRecorder
    {
        #region Constants

        /// <summary>
        /// Single-bit masks tested against the target's status register in UpdateHallStates. A flag
        /// is true only when its bit is set. For example, a register of 0x03000000 gives A and B
        /// true and C false.
        /// </summary>
        private const int HALL_A_STATE = 0x01000000;
        private const int HALL_B_STATE = 0x02000000;
        private const int HALL_C_STATE = 0x04000000;

        #endregion

        #region Members

        /// <summary>
        /// Backing field for Model. The setter keeps exactly one PropertyChanged subscription on
        /// whichever model is current.
        /// </summary>
        private CommutationPageModel _model;
        private RelayCommand _selectedMethodChanged;
        private ICommand _autoPhasingCommand;
        private ICommand _changeHoldStateCommand;
        private ICommand _holdCommand;
        private ICommand _releaseCommand;

        private bool _hallAState;
        private bool _hallBState;
        private bool _hallCState;
        private bool _containsHalls;

        private bool _isDC;
        private bool _isGantrySlaveCommMethod;

        /// <summary>
        /// Created in the constructor with the page model. It is launched on page enter and stopped
        /// on page exit, and it is told the socket numbers and the selected target whenever those
        /// change.
        /// </summary>
        private FeedbackReadingsThread _feedbackReadingsThread;
        /// <summary>
        /// Parameter definitions keyed by index, taken from the drive personality in
        /// GetPersonality. They stay null until a personality containing them is found.
        /// GetDescription and the SC[2] default both read them.
        /// </summary>
        private Dictionary<int, DriveParameterModel> CAArr;
        private Dictionary<int, DriveParameterModel> SCArr;
        /// <summary>
        /// The last target seen by GetPersonality, cast to a single-axis target. It is null when
        /// the selection is not single-axis.
        /// </summary>
        private SingleAxisTargetModel target;

        /// <summary>
        /// Bit 1 of CA[28], refreshed by every GetMotorType call. When it is set, most sensor cases
        /// in FillAutoPhasingMethods leave out the DigitalHalls option.
        /// </summary>
        private bool _isLinear;

        /// <summary>
        /// Encoder type decoded from CA[60]. It is kept only when the raw value is a defined enum
        /// member. GetDisplayName uses it to choose the DigitalHalls label.
        /// </summary>
        private YaskawaEncoderType _yaskawaType;

        /// <summary>
        /// True only while InitData runs. AutoPhasingMethodChanged checks it so that loading the
        /// page never rewrites SC[2] on the drive.
        /// </summary>
        private bool _inInit;
        #endregion

        #region Properties

        public CommutationPageModel Model
        {
            get { return _model; }
            set
            {
                // Unhooking the old model first stops a replaced model from still forwarding its
                // changes to this page.
                if (_model != null)
                {
                    _model.PropertyChanged -= _model_PropertyChanged;
                }

                _model = value;
                RaisePropertyChanged("Model");

                if (_model != null)
                {
                    _model.PropertyChanged += _model_PropertyChanged;
                }
            }
        }

        public override bool KeepIdleWhenParameterChanged
        {
            get { return true; }
        }

        /// <summary>
        /// Bound from the view. Its execute and can-execute delegates are set in the constructor.
        /// </summary>
        public RelayCommand SelectedMethodChanged
        {
            get { return _selectedMethodChanged; }
            set { _selectedMethodChanged = value; }
        }

        public ICommand AutoPhasingCommand
        {
            get { return _autoPhasingCommand; }
        }

        /// <summary>
        /// Each get asks the shared CommandRepository by type, so the view always receives the
        /// repository's instance and not a copy held here.
        /// </summary>
        public ICommand MoveUpCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(MoveUpCommand)); }
        }

        public ICommand MoveUpStoppedCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(MoveUpStoppedCommand)); }
        }

        public ICommand MoveDownCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(MoveDownCommand)); }
        }

        public ICommand MoveDownStoppedCommand
        {
            get { return CommandRepository.Instance.GetCommand(typeof(MoveDownStoppedCommand)); }
        }

        public ICommand ChangeHoldStateCommand
        {
            get { return _changeHoldStateCommand; }
        }

        /// <summary>
        /// Set from the status register in UpdateHallStates. Unlike IsDC, it raises PropertyChanged
        /// on every set, even when the value is unchanged.
        /// </summary>
        public bool HallAState
        {
            get { return _hallAState; }
            set
            {
                _hallAState = value;
                RaisePropertyChanged("HallAState");
            }
        }

        public bool HallBState
        {
            get { return _hallBState; }
            set
            {
                _hallBState = value;
                RaisePropertyChanged("HallBState");
            }
        }

        public bool HallCState
        {
            get { return _hallCState; }
            set
            {
                _hallCState = value;
                RaisePropertyChanged("HallCState");
            }
        }

        /// <summary>
        /// True when DigitalHalls is the selected method or when any of the three loops uses a
        /// Halls sensor. When true, SetParamsListBySelectedMethod adds the hall parameters CA[1] to
        /// CA[6] for several methods.
        /// </summary>
        public bool ContainsHalls
        {
            get { return _containsHalls; }
            set
            {
                _containsHalls = value;
                RaisePropertyChanged("ContainsHalls");
            }
        }

        /// <summary>
        /// Flipped by GetMotorType from bit 0 of CA[28]. It raises only on a real change, so
        /// repeated reads of the same motor type stay silent.
        /// </summary>
        public bool IsDC
        {
            get { return _isDC; }
            set
            {
                if (_isDC != value)
                {
                    _isDC = value;
                    RaisePropertyChanged("IsDC");
                }
            }
        }

        public bool IsGantrySlaveCommMethod
        {
            get { return _isGantrySlaveCommMethod; }
            set
            {
                if (_isGantrySlaveCommMethod != value)
                {
                    _isGantrySlaveCommMethod = value;
                    RaisePropertyChanged("IsGantrySlaveCommMethod");
                }
            }
        }

        /// <summary>
        /// These enable flags only read the model and are false when there is no model. The view
        /// hears of changes because _model_PropertyChanged re-raises the model's notifications
        /// under the same names.
        /// </summary>
        public bool IsAutoPhasingMethodsEnabled
        {
            get { return Model != null && Model.IsAutoPhasingMethodsEnabled; }
        }

        public bool IsCurrentLevelEnabled
        {
            get { return Model != null && Model.IsCurrentLevelEnabled; }
        }

        public bool IsDisplacementEnabled
        {
            get { return Model != null && Model.IsDisplacementEnabled; }
        }

        public bool IsVelocityEnabled
        {
            get { return Model != null && Model.IsVelocityEnabled; }
        }

        public bool IsForceCommutationEnabled
        {
            get { return Model != null && Model.IsForceCommutationEnabled; }
        }

        /// <summary>
        /// The readings pass straight through to the model, where the feedback thread updates them.
        /// They read 0 without a model, and sets are dropped in that case.
        /// </summary>
        public double PositionFeeadback
        {
            get { return Model != null ? Model.PositionFeeadback : 0.0; }
            set
            {
                if (Model != null)
                {
                    Model.PositionFeeadback = value;
                }
            }
        }

        public double VelocityFeedback
        {
            get { return Model != null ? Model.VelocityFeedback : 0.0; }
            set
            {
                if (Model != null)
                {
                    Model.VelocityFeedback = value;
                }
            }
        }

        public double CommutationFeedback
        {
            get { return Model != null ? Model.CommutationFeedback : 0.0; }
            set
            {
                if (Model != null)
                {
                    Model.CommutationFeedback = value;
                }
            }
        }

        public double ActiveCurrent
        {
            get { return Model != null ? Model.ActiveCurrent : 0.0; }
        }

        /// <summary>
        /// Without a model, the getter returns a DigitalHalls pair labelled by GetDisplayName, and
        /// the setter is ignored. With a model, setting this property is what starts the parameter
        /// list rebuild, through the model's change notification.
        /// </summary>
        public KeyValuePair<AutoPhasingID, string> SelectedAutoPhasingMethod
        {
            get { return Model != null ? Model.SelectedAutoPhasingMethod : new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)); }
            set
            {
                if (Model != null)
                {
                    Model.SelectedAutoPhasingMethod = value;
                }
            }
        }

        public int NumberOfMotorPolePair
        {
            get { return Model != null ? Model.NumberOfMotorPolePair : 0; }
            set
            {
                if (Model != null)
                {
                    Model.NumberOfMotorPolePair = value;
                }
            }
        }

        public bool ForceCommutation
        {
            get { return Model != null ? Model.ForceCommutation : false; }
            set
            {
                if (Model != null)
                {
                    Model.ForceCommutation = value;
                }
            }
        }

        /// <summary>
        /// The socket numbers come from CA[45], CA[46] and CA[47] in FindSockets and ParamUpdated.
        /// CommutationSensorID is the sensor found for the commutation socket.
        /// </summary>
        public SensorID CommutationSensorID { get; set; }
        public int CommutationSocketNum { get; set; }

        public SensorID PositionLoopSensorID { get; set; }
        public int PositionLoopSocketNum { get; set; }

        public SensorID VelocityLoopSensorID { get; set; }
        public int VelocityLoopSocketNum { get; set; }

        public SensorID PositionGainScheduleSensorID { get; set; }
        public int PositionGainScheduleSocketNum { get; set; }

        #endregion

        #region C'tor

        /// <summary>
        /// The order matters here. Model must be assigned before the feedback thread is created,
        /// because the thread is handed the model instance that exists at that moment.
        /// </summary>
        public CommutationPageVM()
        {
            _autoPhasingCommand = new AutoPhasingCommand();
            _holdCommand = CommandRepository.Instance.GetCommand(typeof(HoldCommand));
            _releaseCommand = CommandRepository.Instance.GetCommand(typeof(ReleaseCommand));
            TunerPageID = TunerPageModelID.Commutation;
            Model = new CommutationPageModel();
            SelectedMethodChanged = new RelayCommand(SelectedMethodChangedExecute, SelectedMethodChangedCanExecute);
            // Toggles between the hold and release commands, depending on the model's hold state.
            _changeHoldStateCommand = new RelayCommand(ChangeHoldStateExec);
            _feedbackReadingsThread = new FeedbackReadingsThread { PageModel = Model };

            // Property names this page reports to the base class. "ParametersList" is also the key
            // that SetParamsListBySelectedMethod clears from InvalidProperties.
            PropertyNames = new List<string>() { "CurrentLevel", "Displacement", "Velocity", "ParametersList" };
        }
        #endregion

        #region Methods
        /// <summary>
        /// Every handler added here is removed again in UnregisterConfigModelEvents. InitEndedEvent
        /// reuses the axis-control handler, so Enabled is worked out again once configuration
        /// loading finishes.
        /// </summary>
        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent += AxisControlConfigChanged;
            configModel.UnbalancedAxisChangedEvent += UnbalancedAxisChangedEvent;
            configModel.InitEndedEvent += AxisControlConfigChanged;
            configModel.UsingBrakeChangedEvent += OnUsingBrakeChanged;
            configModel.VPFAxisIdentityChangedEvent += VPFAxisIdentityChanged;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);
            configModel.AxisControlConfigChangedEvent -= AxisControlConfigChanged;
            configModel.UnbalancedAxisChangedEvent -= UnbalancedAxisChangedEvent;
            configModel.InitEndedEvent -= AxisControlConfigChanged;
            configModel.UsingBrakeChangedEvent -= OnUsingBrakeChanged;
            configModel.VPFAxisIdentityChangedEvent -= VPFAxisIdentityChanged;
        }

        /// <summary>
        /// The page is disabled for a Gantry axis, and for a VPFAmplifier axis whose identity is
        /// not BASE_AXIS. It is enabled in every other case, including when no config model exists.
        /// For example, VPFAmplifier with BASE_AXIS leaves the page enabled.
        /// </summary>
        private void AxisControlConfigChanged(object sender, EventArgs e)
        {
            if (_configModel != null && (_configModel.AxisControlConfig == AxisControlEnum.Gantry || (_configModel.AxisControlConfig == AxisControlEnum.VPFAmplifier && _configModel.VPFAxisIdentity != VPFAxisIdentityEnum.BASE_AXIS)))
            {
                Enabled = false;
            }
            else
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Runs when the unbalanced-axis setting changes. SC[13] is written only when SC13Supported
        /// allows it, that is, for a displacement method on suitable firmware or with no drive
        /// connected. The matching list item is updated too, so the grid shows the new value
        /// without waiting for a read-back.
        /// </summary>
        private void UnbalancedAxisChangedEvent(object sender, EventArgs e)
        {
            if (SC13Supported())
            {
                SafelyUpdateParamByFullName("SC[13]", ConfigModel.UnbalancedAxis ? 1 : 0);
                var param = Model.ParametersList.FirstOrDefault(x => x.Name == "SC[13]");
                if (param != null)
                {
                    param.SetValue(ConfigModel.UnbalancedAxis);
                }
            }

            // SC[2] is rewritten only when a brake is in use and a displacement method is
            // selected. An unbalanced axis gets 0 where the firmware accepts zero and 0.001
            // otherwise, and a balanced axis gets the personality default.
            if (ConfigModel != null && ConfigModel.UsingBrake)
            {
                if (SelectedAutoPhasingMethod.Key == AutoPhasingID.Displacement ||
                    SelectedAutoPhasingMethod.Key == AutoPhasingID.ClosedLoopDisplacement)
                {
                    // Example: with the axis unbalanced and a connected drive below
                    // ErrorBitMaskFirmwareVersion, the value is 0.001. With no drive connected,
                    // SC2ZeroSupported returns true and the value is 0.
                    var value = ConfigModel.UnbalancedAxis ? (SC2ZeroSupported() ? 0f : 0.001f) : Convert.ToSingle(SCArr[2].DefaultValue);
                    SafelyUpdateParamByFullName("SC[2]", value);
                    var param = Model.ParametersList.FirstOrDefault(x => x.Name == "SC[2]");
                    if (param != null)
                    {
                        param.SetValue(value);
                    }
                }
            }
        }

        /// <summary>
        /// The mirror of the unbalanced-axis rule with the two conditions swapped. It acts only
        /// when the axis is unbalanced and a displacement method is selected, then writes 0 or
        /// 0.001 when the brake is on, or the personality default when it is off.
        /// </summary>
        private void OnUsingBrakeChanged(object sender, EventArgs e)
        {
            if (ConfigModel != null && ConfigModel.UnbalancedAxis &&
                (SelectedAutoPhasingMethod.Key == AutoPhasingID.Displacement ||
                 SelectedAutoPhasingMethod.Key == AutoPhasingID.ClosedLoopDisplacement))
            {
                var value = ConfigModel.UsingBrake ? (SC2ZeroSupported() ? 0f : 0.001f) : Convert.ToSingle(SCArr[2].DefaultValue);
                SafelyUpdateParamByFullName("SC[2]", value);
                var param = Model.ParametersList.FirstOrDefault(x => x.Name == "SC[2]");
                if (param != null)
                {
                    param.SetValue(value);
                }
            }
        }

        /// <summary>
        /// Applies the same enable rule as AxisControlConfigChanged, because the VPF axis identity
        /// is part of that rule.
        /// </summary>
        private void VPFAxisIdentityChanged(object sender, EventArgs e)
        {
            if (_configModel != null && (_configModel.AxisControlConfig == AxisControlEnum.Gantry || (_configModel.AxisControlConfig == AxisControlEnum.VPFAmplifier && _configModel.VPFAxisIdentity != VPFAxisIdentityEnum.BASE_AXIS)))
            {
                Enabled = false;
            }
            else
            {
                Enabled = true;
            }
        }

        /// <summary>
        /// Keeps the page model pointed at the same generic model as the base class, so both work
        /// on the same commutation data.
        /// </summary>
        protected override void OnGenericModelChanged(TunerGenericModel oldModel, TunerGenericModel newModel)
        {
            base.OnGenericModelChanged(oldModel, newModel);
            Model.GenericModel = newModel;
        }

        protected override void GenericModel_StageEnded(object sender, StageEventArgs e)
        {
            // When the auto-tuning commutation stage ends, the page leaves idle and is marked clean.
            if (e.CurrentStage == AutoTuningStageEnum.Commutation)
            {
                IsIdle = false;
                IsDirty = false;
            }
        }

        /// <summary>
        /// The feedback thread starts before the base page-enter logic runs, and the commutation
        /// recorder is made visible for this page.
        /// </summary>
        public override void OnPageEnter()
        {
            _feedbackReadingsThread.Launch();
            Model.GenericModel.CommutationData.RecorderModel.Visible = true;
            base.OnPageEnter();
        }

        /// <summary>
        /// Undoes OnPageEnter in the same order: stop the readings, hide the recorder, then hand
        /// off to the base class.
        /// </summary>
        public override void OnPageExit()
        {
            _feedbackReadingsThread.Stop();
            Model.GenericModel.CommutationData.RecorderModel.Visible = false;
            base.OnPageExit();
        }

        public override void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            base.ChangedParamUpdated(sender, args);

            // The maximum current limit is recalculated only when the peak value is at least the
            // continuous value and the continuous value is positive. For example, CL[1]=5 and
            // PL[1]=10 recalculate, while CL[1]=0 or PL[1]=4 with CL[1]=5 skip it.
            if (args != null)
            {
                if (args.FullName.Equals("CL[1]") || args.FullName.Equals("PL[1]"))
                {
                    var maxCurrentLevel = ToolModel.GetBestParamValueAsDouble("CL[1]");
                    var maxPeakCurrent = ToolModel.GetBestParamValueAsDouble("PL[1]");

                    if (maxPeakCurrent >= maxCurrentLevel && maxCurrentLevel > 0)
                    {
                        Model.CalculateMaxCurrentLevelLimit();
                    }
                }
            }
        }

        /// <summary>
        /// Reloads the whole page state from the drive. GetDriveData calls it only when no
        /// commutation worker is running.
        /// </summary>
        private void InitData()
        {
            _inInit = true;
            // Unhooked for the whole load, so values pushed into the model during initialisation
            // are not sent back to the drive through Model_ParameterChanged. It is hooked again at
            // the end.
            Model.ParameterChanged -= Model_ParameterChanged;
            PositionFeeadback = 0;
            VelocityFeedback = 0;
            CommutationFeedback = 0;
            NumberOfMotorPolePair = 0;
            ForceCommutation = false;
            if (ToolModel != null && ToolModel.SelectedTarget is SingleAxisTargetModel)
            {
                // The hold state is set only for a single-axis target. It is true only when the
                // target is connected and MO reads exactly 1.
                Model.IsHoldState = ToolModel.SelectedTarget.Connected && ToolModel.GetBestParamValueAsInteger("MO") == 1;
            }
            // FindSockets must come first, because the sensor lookup builds its parameter name
            // from CommutationSocketNum.
            FindSockets();
            // Both calls pass onLoad=true so that neither refills the method list. The single
            // FillAutoPhasingMethods below runs once the motor type, linear flag, encoder type and
            // personality tables are all known.
            FindCommutationSensor(true);
            GetMotorType(true);
            GetYaskawa();
            GetPersonality();
            FillAutoPhasingMethods();
            // Worked out after the method list is filled, because it reads the selection that
            // FillAutoPhasingMethods has just made.
            ContainsHalls = SelectedAutoPhasingMethod.Key == AutoPhasingID.DigitalHalls || CheckHallsOnlyUsedAsFeedback();
            UpdateHallStates();
            // A DC motor gets a single fixed DcMotor method, so method selection is turned off.
            Model.IsAutoPhasingMethodsEnabled = !IsDC;
            InitCheckBoxCA16();
            GetMotorPolePair();
            Model.ParameterChanged += Model_ParameterChanged;
            _inInit = false;
        }

        private void GetYaskawa()
        {
            // A CA[60] value that is not a defined member of the encoder enum leaves both the
            // field and the model's encoder type unchanged.
            var val = ToolModel.GetBestParamValueAsInteger("CA[60]");
            if (SyreLio.Core.UI.DynamicProperty.EnumHelper.IsValidValue(typeof(YaskawaEncoderType), val))
            {
                _yaskawaType = (YaskawaEncoderType)val;
                Model.CommutationModel.YaskawaEncoderType = _yaskawaType;
            }
        }

        private void GetMotorPolePair()
        {
            Model.NumberOfMotorPolePair = ToolModel.GetBestParamValueAsInteger("CA[19]");
        }

        private void SelectedMethodChangedExecute()
        {
        }

        private bool SelectedMethodChangedCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Reads the position, velocity and commutation socket numbers from CA[45], CA[46] and
        /// CA[47], and passes all three to the feedback thread in that order.
        /// </summary>
        private void FindSockets()
        {
            PositionLoopSocketNum = ToolModel.GetBestParamValueAsInteger("CA[45]");
            VelocityLoopSocketNum = ToolModel.GetBestParamValueAsInteger("CA[46]");
            CommutationSocketNum = ToolModel.GetBestParamValueAsInteger("CA[47]");

            _feedbackReadingsThread.SetFeedbackParams(PositionLoopSocketNum, VelocityLoopSocketNum, CommutationSocketNum);
        }

        private void FindCommutationSensor(bool onLoad = false)
        {
            // The sensor parameter index is "4" joined to the socket number. For example,
            // commutation socket 2 reads CA[42]. The integer is cast straight to SensorID.
            var value = (SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + CommutationSocketNum + "]");

            // The method list is refilled only when the sensor actually changed, and never during
            // InitData, which fills it once itself.
            if (value != CommutationSensorID)
            {
                CommutationSensorID = value;
                Model.CommutationSensorID = CommutationSensorID;
                if (!onLoad)
                {
                    FillAutoPhasingMethods();
                }
            }
        }

        /// <summary>
        /// Despite the name, this returns true when any of the commutation, velocity or position
        /// sockets reports a Halls sensor. Each socket is looked up the same way, as CA[4n].
        /// </summary>
        private bool CheckHallsOnlyUsedAsFeedback()
        {
            var commFeedback = (SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + CommutationSocketNum + "]");
            var velFeedback = (SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + VelocityLoopSocketNum + "]");
            var posFeedback = (SensorID)ToolModel.GetBestParamValueAsInteger("CA[4" + PositionLoopSocketNum + "]");

            return (commFeedback == SensorID.Halls || velFeedback == SensorID.Halls || posFeedback == SensorID.Halls);
        }

        /// <summary>
        /// The force-commutation checkbox is editable only with a connected target, and then it is
        /// checked only when CA[16] is 1. Without a connection it is cleared and disabled.
        /// </summary>
        private void InitCheckBoxCA16()
        {
            if (ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected)
            {
                Model.ForceCommutation = ToolModel.GetBestParamValueAsInteger("CA[16]") == 1;
                Model.IsForceCommutationEnabled = true;
            }
            else
            {
                Model.ForceCommutation = false;
                Model.IsForceCommutationEnabled = false;
            }
        }

        private void AutoPhasingMethodChanged()
        {
            // Dispatcher.Invoke runs the body synchronously on the UI thread, so the bound
            // properties and the parameter collection are only touched there, and the caller waits
            // until the rebuild is done.
            Application.Current.Dispatcher.Invoke(new VoidDelegate(delegate
            {
                ContainsHalls = SelectedAutoPhasingMethod.Key == AutoPhasingID.DigitalHalls || CheckHallsOnlyUsedAsFeedback();
                // Drives the gantry-slave view state, which is true only for the GantrySlave
                // method.
                IsGantrySlaveCommMethod = SelectedAutoPhasingMethod.Key == AutoPhasingID.GantrySlave;

                if (SC13Supported())
                {
                    SafelyUpdateParamByFullName("SC[13]", ConfigModel.UnbalancedAxis ? 1 : 0);
                }

                // Skipped during InitData, so simply loading a page with a displacement method
                // never writes SC[2]. It applies only when the axis is unbalanced and a brake is
                // used.
                if (ConfigModel != null && ConfigModel.UnbalancedAxis && ConfigModel.UsingBrake && !_inInit)
                {
                    if (SelectedAutoPhasingMethod.Key == AutoPhasingID.Displacement ||
                        SelectedAutoPhasingMethod.Key == AutoPhasingID.ClosedLoopDisplacement)
                    {
                        var value = ConfigModel.UsingBrake ? (SC2ZeroSupported() ? 0f : 0.001f) : Convert.ToSingle(SCArr[2].DefaultValue);
                        SafelyUpdateParamByFullName("SC[2]", value);
                        var param = Model.ParametersList.FirstOrDefault(x => x.Name == "SC[2]");
                        if (param != null)
                        {
                            param.SetValue(value);
                        }
                    }
                }

                // The list is rebuilt last, because it depends on ContainsHalls and on SC values
                // that may have just been written above.
                SetParamsListBySelectedMethod();
            }));
        }

        /// <summary>
        /// Returns true only for Displacement or ClosedLoopDisplacement. A connected drive then
        /// needs a main firmware version of at least PWMDutyCycleFirmwareVersion, while a missing
        /// or disconnected drive is assumed to support it.
        /// </summary>
        private bool SC13Supported()
        {
            if (SelectedAutoPhasingMethod.Key == AutoPhasingID.Displacement ||
                SelectedAutoPhasingMethod.Key == AutoPhasingID.ClosedLoopDisplacement)
            {
                if (ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected)
                    return ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PWMDutyCycleFirmwareVersion;
                else
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A missing or disconnected drive is assumed to accept an SC[2] of zero. A connected drive
        /// must be at ErrorBitMaskFirmwareVersion or later.
        /// </summary>
        private bool SC2ZeroSupported()
        {
            if (ToolModel.SelectedDrive == null || !ToolModel.SelectedDrive.Connected)
                return true;
            return ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.ErrorBitMaskFirmwareVersion;
        }

        private string GetDisplayName(AutoPhasingID value)
        {
            // Methods with no special label, and ClosedLoopDisplacement on a non-stepper axis
            // through its break, fall through to the EnumItemAttribute lookup below.
            switch (value)
            {
                case AutoPhasingID.DigitalHalls:
                    // The DigitalHalls label depends on the sensor. Yaskawa 17-bit types and
                    // Lorvolin encoders get their own names.
                    if (CommutationSensorID == SensorID.QuadratureEncoderYaskawa)
                    {
                        if (_yaskawaType == YaskawaEncoderType.Seventeen || _yaskawaType == YaskawaEncoderType.SeventeenMulti)
                        {
                            return Properties.Resources.YaskawaHalls;
                        }
                    }

                    if (CommutationSensorID == SensorID.QuadratureEncoderLorvolin)
                    {
                        return Properties.Resources.LorvolinHalls;
                    }

                    return Properties.Resources.DigitalHalls;
                case AutoPhasingID.ClosedLoopDisplacement:
                    if (ConfigModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback)
                        return Properties.Resources.StepperClosedLoop;
                    break;
                case AutoPhasingID.AnalogHalls:
                    // The same AnalogHalls entry is labelled as a resolver when the commutation
                    // sensor is a Resolver.
                    if (CommutationSensorID != SensorID.Resolver)
                        return Properties.Resources.AnalogHalls;
                    return Properties.Resources.Resolver;
            }

            // The enum field is found by name through reflection, and the first EnumItemAttribute
            // supplies the label. A value without that attribute gets an empty string.
            FieldInfo field = value.GetType().GetField(value.ToString());
            var attributes = (EnumItemAttribute[])field.GetCustomAttributes(typeof(EnumItemAttribute), false);
            if (attributes != null && attributes.Length > 0)
            {
                return attributes[0].DisplayName;
            }
            return string.Empty;
        }

        /// <summary>
        /// Rebuilds the method choices. A DC motor gets only DcMotor, and a gantry master gets only
        /// GantrySlave. Every other axis gets a list that depends on the commutation sensor, with
        /// all three test-value fields enabled. The selection is then taken from CA[17], or falls
        /// back to the first item.
        /// </summary>
        private void FillAutoPhasingMethods()
        {
            bool commutation = false;
            // A null item collection leaves everything untouched, including the current selection.
            if (Model.AutoPhasingMethodsItems == null)
            {
                return;
            }

            // Empties the collection in place rather than replacing it, so anything bound to this
            // collection keeps the same instance.
            while (Model.AutoPhasingMethodsItems.Count > 0)
            {
                Model.AutoPhasingMethodsItems.RemoveAt(0);
            }

            // The selection is reset to Undefined before repopulating, so it never points at an
            // item from the previous list while the new one is built.
            SelectedAutoPhasingMethod = new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Undefined, GetDisplayName(AutoPhasingID.Undefined));

            if (IsDC)
            {
                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DcMotor, GetDisplayName(AutoPhasingID.DcMotor)));
                Model.IsDisplacementEnabled = false;
                Model.IsVelocityEnabled = false;
                Model.IsCurrentLevelEnabled = true;
            }
            else if (ConfigModel.AxisControlConfig == AxisControlEnum.Gantry && ConfigModel.AxisIdentity == AxisIdentityEnum.Master)
            {
                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.GantrySlave, GetDisplayName(AutoPhasingID.GantrySlave)));
                Model.IsDisplacementEnabled = false;
                Model.IsVelocityEnabled = false;
                Model.IsCurrentLevelEnabled = false;
            }
            else
            {
                Model.IsDisplacementEnabled = true;
                Model.IsVelocityEnabled = true;
                Model.IsCurrentLevelEnabled = true;

                // An undefined sensor adds nothing, which leads to the Undefined placeholder at
                // the end.
                if (CommutationSensorID != SensorID.Undefined)
                {
                    // A stepper with feedback offers only ClosedLoopDisplacement, whatever the
                    // sensor.
                    if (ConfigModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback)
                    {
                        Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                    }
                    else
                    {
                        switch (CommutationSensorID)
                        {
                            case SensorID.AdtlAnalog:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                break;
                            case SensorID.InterpolationSensor:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                break;
                            case SensorID.AnalogHalls:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.AnalogHalls, GetDisplayName(AutoPhasingID.AnalogHalls)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                break;
                            case SensorID.Resolver:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.AnalogHalls, GetDisplayName(AutoPhasingID.AnalogHalls)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                break;
                            case SensorID.Halls:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                break;
                            case SensorID.QuadratureEncoder:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                // On a linear motor, this sensor family offers Resolver and the
                                // two displacement methods but not DigitalHalls.
                                if (!_isLinear)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                break;
                            case SensorID.AbsoluteAnalogEncoder:
                            case SensorID.SwitchedReluctance:
                            case SensorID.AnalogAsMotorTemp:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                if (!_isLinear)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                break;
                            case SensorID.QuadratureEncoderYaskawa:
                                // Bit 2 of CA[60] decides whether this encoder offers the Resolver
                                // method or DigitalHalls, never both. The two displacement methods
                                // are always added after it.
                                commutation = ModelUtils.GetBit(ToolModel.GetBestParamValueAsInteger("CA[60]"), 2);
                                if (commutation)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                }
                                else
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                break;
                            case SensorID.InfraRedWithExtendedIO:
                            case SensorID.InfraRedAM:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                if (!_isLinear)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                break;
                            case SensorID.AbsoluteEnDatHiper:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                if (!_isLinear)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                break;
                            case SensorID.AbsoluteSerialYaskawa:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                if (!_isLinear)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                break;
                            case SensorID.AbsoluteAdtlAnalog:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                break;
                            case SensorID.AbsoluteEnDatBidir:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                break;
                            case SensorID.QuadratureIndexEncoderLorvolin:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.LorvolinHalls, GetDisplayName(AutoPhasingID.LorvolinHalls)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                break;
                            case SensorID.QuadratureIndexEncoderYaskawa:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                if (!_isLinear)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                break;
                            case SensorID.AdtlHalls:
                                // AdtlHalls offers methods only on a dual-loop master axis. Any
                                // other configuration leaves the list empty, so it falls back to
                                // Undefined.
                                if (ConfigModel.AxisControlConfig == AxisControlEnum.DualLoop && ConfigModel.AxisIdentity == AxisIdentityEnum.Master)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                }
                                break;
                            case SensorID.AbsoluteEnDat:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                if (!_isLinear)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                break;
                            case SensorID.AbsoluteBiss:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Resolver, GetDisplayName(AutoPhasingID.Resolver)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                if (!_isLinear)
                                {
                                    Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                }
                                break;
                            case SensorID.QuadratureEncoderLorvolin:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                break;
                            case SensorID.AbsoluteBissBidir:
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Displacement, GetDisplayName(AutoPhasingID.Displacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.ClosedLoopDisplacement, GetDisplayName(AutoPhasingID.ClosedLoopDisplacement)));
                                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.DigitalHalls, GetDisplayName(AutoPhasingID.DigitalHalls)));
                                break;
                        }
                    }
                }
            }

            if (Model.AutoPhasingMethodsItems.Count > 0)
            {
                // CA[17] is cast straight to AutoPhasingID. If that value is not among the offered
                // items, the first item is chosen. For example, a stored GantrySlave on a Halls
                // sensor selects DigitalHalls.
                var selectedValue = (AutoPhasingID)ToolModel.GetBestParamValueAsInteger("CA[17]");
                SelectedAutoPhasingMethod = Model.AutoPhasingMethodsItems.Where(x => x.Key == selectedValue).DefaultIfEmpty(Model.AutoPhasingMethodsItems[0]).First();
            }
            else
            {
                // With nothing offered, a lone Undefined item is added. The selection is already
                // Undefined from the reset above, so only a notification is raised.
                Model.AutoPhasingMethodsItems.Add(new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Undefined, GetDisplayName(AutoPhasingID.Undefined)));
                RaisePropertyChanged("SelectedAutoPhasingMethod");
            }
        }

        /// <summary>
        /// Bit 0 of CA[28] is the DC flag. IsDC is toggled only when it differs from that bit. For
        /// example, IsDC=false and CA[28]=1 make it true, and outside initialisation this also
        /// disables method selection and refills the list.
        /// </summary>
        public void GetMotorType(bool onLoad = false)
        {
            var commutationBits = ToolModel.GetBestParamValueAsInteger("CA[28]");

            if (ModelUtils.GetBit(commutationBits, 0) != IsDC)
            {
                IsDC = !IsDC;
                if (!onLoad)
                {
                    Model.IsAutoPhasingMethodsEnabled = !IsDC;
                    FillAutoPhasingMethods();
                }
            }

            // The linear flag is refreshed on every call, whether or not the DC flag changed.
            _isLinear = ModelUtils.GetBit(commutationBits, 1);
        }

        /// <summary>
        /// Loads the CA and SC definition tables from the personality that matches the target's
        /// device type and firmware. A blank firmware version asks for the "Default" personality. A
        /// missing personality or table keeps whatever tables were loaded before.
        /// </summary>
        private void GetPersonality()
        {
            target = ToolModel.SelectedTarget as SingleAxisTargetModel;

            if (target != null)
            {
                var firmwareVersion = target.FirmwareVersion;

                if (string.IsNullOrWhiteSpace(firmwareVersion))
                {
                    firmwareVersion = "Default";
                }

                var driver = (DrivePersonalityModel)PersonalitiesRepository.Instance.GetPersonality(PersonalityUtils.GetTargetDeviceType(target), firmwareVersion);

                if (driver != null)
                {
                    if (driver.ParametersDictionary.ContainsKey("CA"))
                    {
                        CAArr = (driver.ParametersDictionary["CA"] as DriveStructureArray).DriveParameters;
                    }

                    if (driver.ParametersDictionary.ContainsKey("SC"))
                    {
                        SCArr = (driver.ParametersDictionary["SC"] as DriveStructureArray).DriveParameters;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the tooltip text from the personality description and, if one exists, a units
        /// resource. The units resource key is, for example, "CA_19_Units". When no units are
        /// found, the description is returned unchanged, which may be empty.
        /// </summary>
        private string GetDescription(string command, int index)
        {
            string description = string.Empty;

            if (command.Equals("CA") && CAArr != null)
            {
                description = CAArr[index].Description;
            }
            else if (command.Equals("SC") && SCArr != null && SCArr.Count >= index)
            {
                description = SCArr[index].Description;
            }

            var units = Properties.Resources.ResourceManager.GetString(string.Format("{0}_{1}_Units", command, StringHelper.ToString(index)));

            if (!string.IsNullOrWhiteSpace(units))
                description = string.Format("{0} {1}", description, units);

            return description;
        }

        /// <summary>
        /// Rebuilds the parameter grid for the current method. Old items are unhooked and removed,
        /// new items are read from the drive with each method's bounds, and every new item is
        /// hooked so that edits write through to the drive.
        /// </summary>
        public void SetParamsListBySelectedMethod()
        {
            // The previous list's "ParametersList" entry is dropped from InvalidProperties, and
            // HasInvalidParam is worked out again before the new items exist.
            if (InvalidProperties.Count > 0)
            {
                InvalidProperties.Remove("ParametersList");
            }

            if (InvalidParamsCount() > 0)
            {
                HasInvalidParam = true;
            }
            else
            {
                HasInvalidParam = false;
            }

            if (Model.ParametersList == null)
                return;

            // Both firmware-dependent features are assumed present when no drive is connected. A
            // connected drive turns each one off when its main firmware version is below the
            // matching threshold.
            bool newHall = true;
            bool dutyCycleAuto = true;

            if (ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected)
            {
                if (ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.PWMDutyCycleFirmwareVersion)
                {
                    newHall = false;
                }

                if (ToolModel.SelectedDrive.FirmwareMainVersion < NotationConventions.ErrorBitMaskFirmwareVersion)
                {
                    dutyCycleAuto = false;
                }
            }

            // Removed items must stop writing to the drive, so their value handlers are detached
            // before the list is cleared. The new items are attached at the end.
            Model.ParametersList.ToList().ForEach(model =>
            {
                model.ValueChangedEvent -= model_ValueChangedEvent;
            });

            while (Model.ParametersList.Count > 0)
            {
                Model.ParametersList.RemoveAt(0);
            }

            switch (Model.SelectedAutoPhasingMethod.Key)
            {
                case AutoPhasingID.DcMotor:
                    AddIntPropItem("CA", 25, 0, 1);
                    break;
                case AutoPhasingID.ClosedLoopDisplacement:
                    if (ConfigModel.AxisControlConfig != AxisControlEnum.StepperWithFeedback)
                    {
                        AddFloatPropItem("SC", 1, 0, 100);
                        // SC[2] may go down to 0 only when the firmware supports it. Otherwise its
                        // lower bound is 0.001, the same value the brake logic writes.
                        AddFloatPropItem("SC", 2, dutyCycleAuto ? 0f : 0.001f, 6);
                        AddFloatPropItem("SC", 3, 0.001f, 6);
                        AddFloatPropItem("SC", 5, 0.1f, 10);

                        // Newer firmware shows SC[10], SC[11] and a read-only SC[13]. Older
                        // firmware shows SC[4] instead.
                        if (newHall)
                        {
                            AddFloatPropItem("SC", 10, -180, 180);
                            AddFloatPropItem("SC", 11, 0.01f, 10);
                            AddBoolPropItem("SC", 13, true);
                        }
                        else
                        {
                            AddFloatPropItem("SC", 4, 0.001f, 6);
                        }

                        // FF[4] is added when the drive is disconnected or its firmware is at
                        // least PhaseAdvancedFirmwareVersion. The same test repeats for the other
                        // methods.
                        if (!ToolModel.SelectedDrive.Connected || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
                        {
                            AddFloatPropItem("FF", 4, -30, 30);
                        }
                    }

                    // The hall wiring parameters CA[1] to CA[6] are listed only when halls are in
                    // use, as ContainsHalls reports.
                    if (ContainsHalls)
                    {
                        AddIntPropItem("CA", 1, 0, 1);
                        AddIntPropItem("CA", 2, 0, 1);
                        AddIntPropItem("CA", 3, 0, 1);
                        AddIntPropItem("CA", 4, 1, 3);
                        AddIntPropItem("CA", 5, 1, 3);
                        AddIntPropItem("CA", 6, 1, 3);
                    }
                    AddIntPropItem("CA", 16, 0, 1);
                    AddIntPropItem("CA", 19, 0, int.MaxValue);
                    AddIntPropItem("CA", 25, 0, 1);

                    break;
                case AutoPhasingID.Displacement:
                    AddFloatPropItem("SC", 1, 0, 100);
                    AddFloatPropItem("SC", 2, dutyCycleAuto ? 0f : 0.001f, 6);
                    AddFloatPropItem("SC", 3, 0.001f, 6);
                    AddFloatPropItem("SC", 6, 1, 43);
                    AddFloatPropItem("SC", 7, 0, 180);

                    if (newHall)
                    {
                        // SC[12] is an editable checkbox with a verification handler. Its current
                        // drive value decides whether SC[10], SC[11] and SC[13] are shown: they
                        // are visible only when SC[12] reads 1.
                        AddBoolPropItem("SC", 12, false, true, new VerificationByStepperHandler());
                        bool allowEdit = ToolModel.GetBestParamValueAsInteger("SC[12]") == 1;

                        AddFloatPropItem("SC", 10, -180, 180, allowEdit);
                        AddFloatPropItem("SC", 11, 0.01f, 10, allowEdit);
                        AddBoolPropItem("SC", 13, true, allowEdit);
                    }

                    if (ContainsHalls)
                    {
                        AddIntPropItem("CA", 1, 0, 1);
                        AddIntPropItem("CA", 2, 0, 1);
                        AddIntPropItem("CA", 3, 0, 1);
                        AddIntPropItem("CA", 4, 1, 3);
                        AddIntPropItem("CA", 5, 1, 3);
                        AddIntPropItem("CA", 6, 1, 3);
                    }
                    AddIntPropItem("CA", 16, 0, 1);
                    AddIntPropItem("CA", 19, 0, int.MaxValue);
                    AddIntPropItem("CA", 25, 0, 1);

                    if (ToolModel.SelectedDrive.Connected == false || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
                    {
                        AddFloatPropItem("FF", 4, -30, 30);
                    }
                    break;
                case AutoPhasingID.AnalogHalls:
                    AddIntPropItem("CA", 7, -512, 512);
                    AddIntPropItem("CA", 32, int.MinValue, int.MaxValue);
                    AddIntPropItem("CA", 16, 0, 1);
                    AddIntPropItem("CA", 19, 0, int.MaxValue);
                    AddIntPropItem("CA", 25, 0, 1);

                    if (ToolModel.SelectedDrive.Connected == false || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
                    {
                        AddFloatPropItem("FF", 4, -30, 30);
                    }
                    break;
                case AutoPhasingID.DigitalHalls:
                    AddIntPropItem("CA", 1, 0, 1);
                    AddIntPropItem("CA", 2, 0, 1);
                    AddIntPropItem("CA", 3, 0, 1);
                    AddIntPropItem("CA", 4, 1, 3);
                    AddIntPropItem("CA", 5, 1, 3);
                    AddIntPropItem("CA", 6, 1, 3);
                    AddIntPropItem("CA", 7, -512, 512);
                    AddIntPropItem("CA", 16, 0, 1);
                    AddIntPropItem("CA", 19, 0, int.MaxValue);
                    AddIntPropItem("CA", 25, 0, 1);

                    // Only on a VPF amplifier, an extra checkbox is shown as "CA[28].3" but bound
                    // to the parameter VV[3].
                    if (ConfigModel.AxisControlConfig == AxisControlEnum.VPFAmplifier)
                    {
                        AddBitPropItem("CA[28].3", "VV", 3,
                            Properties.Resources.TrapezoidalFlag);
                    }

                    if (ToolModel.SelectedDrive.Connected == false || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
                    {
                        AddFloatPropItem("FF", 4, -30, 30);
                    }
                    break;
                case AutoPhasingID.Resolver:
                    if (ContainsHalls)
                    {
                        AddIntPropItem("CA", 1, 0, 1);
                        AddIntPropItem("CA", 2, 0, 1);
                        AddIntPropItem("CA", 3, 0, 1);
                        AddIntPropItem("CA", 4, 1, 3);
                        AddIntPropItem("CA", 5, 1, 3);
                        AddIntPropItem("CA", 6, 1, 3);
                    }
                    AddIntPropItem("CA", 7, -512, 512);
                    AddIntPropItem("CA", 16, 0, 1);
                    AddIntPropItem("CA", 19, 0, int.MaxValue);
                    AddIntPropItem("CA", 25, 0, 1);

                    if (ToolModel.SelectedDrive.Connected == false || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
                    {
                        AddFloatPropItem("FF", 4, -30, 30);
                    }
                    break;
                case AutoPhasingID.LorvolinHalls:
                    if (ContainsHalls)
                    {
                        AddIntPropItem("CA", 1, 0, 1);
                        AddIntPropItem("CA", 2, 0, 1);
                        AddIntPropItem("CA", 3, 0, 1);
                        AddIntPropItem("CA", 4, 1, 3);
                        AddIntPropItem("CA", 5, 1, 3);
                        AddIntPropItem("CA", 6, 1, 3);
                    }

                    AddFloatPropItem("SC", 1, 0, 100);
                    // Unlike the displacement cases, this method keeps the SC[2] lower bound at
                    // 0.001, whatever the firmware.
                    AddFloatPropItem("SC", 2, 0.001f, 6);
                    AddFloatPropItem("SC", 3, 0.001f, 6);
                    AddFloatPropItem("SC", 5, 0.1f, 10);
                    AddIntPropItem("CA", 7, -512, 512);
                    AddIntPropItem("CA", 16, 0, 1);
                    AddIntPropItem("CA", 19, 0, int.MaxValue);
                    AddIntPropItem("CA", 25, 0, 1);

                    if (ToolModel.SelectedDrive.Connected == false || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
                    {
                        AddFloatPropItem("FF", 4, -30, 30);
                    }
                    break;
                // A gantry slave exposes only CA[7].
                case AutoPhasingID.GantrySlave:
                    AddIntPropItem("CA", 7, -512, 512);
                    break;
            }
            // Hooks the new items so that user edits reach model_ValueChangedEvent.
            Model.ParametersList.ToList().ForEach(model =>
            {
                model.ValueChangedEvent += model_ValueChangedEvent;
            });
        }

        /// <summary>
        /// Adds a float text box named, for example, "SC[2]". Its value is the tool model's best
        /// known value for that name, and its description comes from GetDescription. The visible
        /// flag controls only whether the item is shown.
        /// </summary>
        private void AddFloatPropItem(string paramName, int index, float min, float max, bool visible = true)
        {
            var fullName = string.Format("{0}[{1}]", paramName, index);
            var value = ToolModel.GetBestParamValueAsFloat(fullName);
            var description = GetDescription(paramName, index);
            Model.ParametersList.Add(new PropItem<float>
            {
                Value = value,
                DisplayName = fullName,
                Name = fullName,
                Type = EPropertyType.TextBox,
                MinValue = min,
                MaxValue = max,
                Description = description,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
                AllowSetErrorValue = true,
                IsPropertyVisible = visible
            });
        }

        /// <summary>
        /// The integer counterpart of AddFloatPropItem. It has no visibility argument, so integer
        /// items are always shown.
        /// </summary>
        private void AddIntPropItem(string paramName, int index, int min, int max)
        {
            var fullName = string.Format("{0}[{1}]", paramName, index);
            var value = ToolModel.GetBestParamValueAsInteger(fullName);
            var description = GetDescription(paramName, index);
            Model.ParametersList.Add(new PropItem<int>
            {
                Value = value,
                DisplayName = fullName,
                Name = fullName,
                Type = EPropertyType.TextBox,
                MinValue = min,
                MaxValue = max,
                Description = description,
                IsDescriptionVisible = true,
                AllowSetErrorText = true,
                AllowSetErrorValue = true
            });
        }

        /// <summary>
        /// The checkbox is checked only when the parameter reads exactly 1, so a value of 2 shows
        /// unchecked. The optional handler is attached to the item unchanged.
        /// </summary>
        private void AddBoolPropItem(string paramName, int index, bool isReadOnly, bool visible = true, IPropItemChangedHandler handler = null)
        {
            var fullName = string.Format("{0}[{1}]", paramName, index);
            var value = ToolModel.GetBestParamValueAsInteger(fullName) == 1;
            var description = GetDescription(paramName, index);
            Model.ParametersList.Add(new PropItem<bool>
            {
                Value = value,
                DisplayName = fullName,
                Name = fullName,
                Type = EPropertyType.CheckBox,
                IsReadOnly = isReadOnly,
                Description = description,
                IsDescriptionVisible = true,
                PropItemChangedHandler = handler,
                IsPropertyVisible = visible
            });
        }

        /// <summary>
        /// The item's Name, which is used for writes and for matching updates, is built from
        /// tempParamName and the bit number. For example, ("VV", 3) gives "VV[3]", while the grid
        /// shows displayName. No personality description is looked up.
        /// </summary>
        private void AddBitPropItem(string displayName, string tempParamName, int bitNum, string description)
        {
            var fullName = string.Format("{0}[{1}]", tempParamName, bitNum);
            var value = ToolModel.GetBestParamValueAsInteger(fullName) == 1;
            Model.ParametersList.Add(new PropItem<bool>
            {
                Value = value,
                DisplayName = displayName,
                Name = fullName,
                Type = EPropertyType.CheckBox,
                Description = description,
                IsDescriptionVisible = true
            });
        }

        void model_ValueChangedEvent(object sender, EventArgs e)
        {
            // A checkbox whose base name, the part before '[', is not a key of BitwiseTempParams
            // is written as 1 or 0. Every other item, including checkboxes under such a key, is
            // written with its own GetValue.
            var propItem = sender as IPropItem;
            if (propItem != null)
            {
                var boolPropItem = propItem as PropItem<bool>;
                if (boolPropItem != null)
                {
                    if (!ToolModel.BitwiseTempParams.ContainsKey(propItem.Name.Split('[')[0]))
                    {
                        SafelyUpdateParamByFullName(propItem.Name, boolPropItem.Value ? 1 : 0);
                        return;
                    }
                }
                SafelyUpdateParamByFullName(propItem.Name, propItem.GetValue());
            }
        }

        /// <summary>
        /// Forwards model-originated parameter changes to the drive. InitData and ParamUpdated
        /// unhook it while they push values into the model.
        /// </summary>
        void Model_ParameterChanged(string ChangedParamName, object value)
        {
            SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        private void ChangeHoldStateExec()
        {
            // The hold state comes from MO in InitData and ParamUpdated, so the button always
            // sends the opposite of the last known state.
            if (Model.IsHoldState)
            {
                _releaseCommand.Execute(Model);
            }
            else
            {
                _holdCommand.Execute(Model);
            }
        }

        /// <summary>
        /// The status-register subscription moves from the old single-axis target to the new one,
        /// so hall indicators follow the selection. The feedback thread is given the new target
        /// even when it is null or not single-axis.
        /// </summary>
        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);

            var oldTarget = eventArgs.OldTarget as SingleAxisTargetModel;
            var newTarget = eventArgs.NewTarget as SingleAxisTargetModel;

            if (oldTarget != null)
            {
                oldTarget.StatusRegisterChangedEvent -= StatusRegisterChanged;
            }

            if (newTarget != null)
            {
                newTarget.StatusRegisterChangedEvent += StatusRegisterChanged;
            }

            _feedbackReadingsThread.SetTarget(newTarget);
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // MO changes affect the hold state only while this page is current. MO updates on
            // other pages match none of the later branches and do nothing.
            if (IsCurrentPage && args.Name.ToUpper() == "MO")
            {
                Model.IsHoldState = ((int)args.NewValue == 1);
            }
            else if (args.FullName.Equals("CA[17]"))
            {
                // Follows a drive-side change of the method, cast straight from the new value. An
                // unknown value selects the first offered item, and an empty list selects
                // Undefined.
                if (Model.AutoPhasingMethodsItems.Count > 0)
                {
                    SelectedAutoPhasingMethod = Model.AutoPhasingMethodsItems.Where(x => x.Key == (AutoPhasingID)args.NewValue).DefaultIfEmpty(Model.AutoPhasingMethodsItems[0]).First();
                }
                else
                {
                    SelectedAutoPhasingMethod = new KeyValuePair<AutoPhasingID, string>(AutoPhasingID.Undefined, GetDisplayName(AutoPhasingID.Undefined));
                }
            }
            else
            {
                // Changes written by the tool itself are ignored here, so the page only reacts to
                // changes made elsewhere in CA, SC or FF[4].
                if (!ToolModel.ParamChangingByTool && (args.Name.Equals("CA") || args.Name.Equals("SC") || args.FullName == "FF[4]"))
                {
                    // CA indices 16 to 60 can change the page's structure. The model's write-back
                    // handler is unhooked while they are applied, so the resulting model updates
                    // are not written back to the drive.
                    if (IsCurrentPage && args.Name.Equals("CA") && args.Index >= 16 && args.Index <= 60)
                    {
                        Model.ParameterChanged -= Model_ParameterChanged;
                        if (args.FullName.Equals("CA[16]"))
                        {
                            InitCheckBoxCA16();
                        }
                        else if (args.FullName.Equals("CA[19]"))
                        {
                            Model.NumberOfMotorPolePair = (int)args.NewValue;
                        }
                        else if (args.FullName.Equals("CA[28]"))
                        {
                            GetMotorType(false);
                        }
                        else if (args.FullName.Equals("CA[41]") || args.FullName.Equals("CA[42]") || args.FullName.Equals("CA[43]") || args.FullName.Equals("CA[44]"))
                        {
                            // Changes in the sensor parameters CA[41] to CA[44] may change the
                            // commutation sensor, and with it the offered methods.
                            CheckHallsOnlyUsedAsFeedback();
                            FindCommutationSensor();
                        }
                        else if (args.FullName.Equals("CA[45]"))
                        {
                            PositionLoopSocketNum = (int)args.NewValue;
                            _feedbackReadingsThread.SetFeedbackParams(PositionLoopSocketNum, VelocityLoopSocketNum, CommutationSocketNum);
                        }
                        else if (args.FullName.Equals("CA[46]"))
                        {
                            VelocityLoopSocketNum = (int)args.NewValue;
                            _feedbackReadingsThread.SetFeedbackParams(PositionLoopSocketNum, VelocityLoopSocketNum, CommutationSocketNum);
                        }
                        else if (args.FullName.Equals("CA[47]"))
                        {
                            // The socket number is updated before FindCommutationSensor, because
                            // that lookup builds CA[4n] from it.
                            CommutationSocketNum = (int)args.NewValue;
                            _feedbackReadingsThread.SetFeedbackParams(PositionLoopSocketNum, VelocityLoopSocketNum, CommutationSocketNum);
                            FindCommutationSensor();
                        }
                        else if (args.FullName.Equals("CA[60]"))
                        {
                            GetYaskawa();
                        }
                        Model.ParameterChanged += Model_ParameterChanged;
                    }
                    else if (IsCurrentPage && !ToolModel.ParamChangingByTool)
                    {
                        // While this page is current, CL[1] and PL[1] changes always recalculate
                        // the limit. Unlike ChangedParamUpdated, there is no comparison first.
                        if (args.FullName.Equals("CL[1]") || args.FullName.Equals("PL[1]"))
                        {
                            Model.CalculateMaxCurrentLevelLimit();
                        }
                    }

                    // Any grid items with the same full name take the new value, so the grid
                    // matches the drive without a rebuild.
                    var item = from m in Model.ParametersList
                               where m.Name == args.FullName
                               select m;

                    if (item.Count() > 0)
                    {
                        foreach (var m in item)
                        {
                            m.SetValue(args.NewValue);
                        }
                    }
                }
            }
        }

        private void StatusRegisterChanged(object sender, EventArgs e)
        {
            UpdateHallStates();
        }

        private void UpdateHallStates()
        {
            var tgt = ToolModel.SelectedTarget as SingleAxisTargetModel;

            if (tgt != null)
            {
                // Each hall flag reads its own bit of the status register, using the masks above.
                // Nothing changes when the selected target is not single-axis.
                int statusRegister = tgt.StatusRegister;
                HallAState = (statusRegister & HALL_A_STATE) == HALL_A_STATE;
                HallBState = (statusRegister & HALL_B_STATE) == HALL_B_STATE;
                HallCState = (statusRegister & HALL_C_STATE) == HALL_C_STATE;
            }
        }

        protected override void ResetCalled(object sender, EventArgs e)
        {
            ClearCharts();
        }

        /// <summary>
        /// Clears every chart in the commutation recorder's display data and marks the page as
        /// having no charts. ResetCalled uses this too.
        /// </summary>
        public override void ClearCharts()
        {
            foreach (ChartData cd in TunerToolModel.GenericModel.CommutationData.RecorderModel.DispData.ChartDataList.Values)
            {
                ChartingHelper.ClearChart(cd);
            }
            HasCharts = false;
        }

        /// <summary>
        /// Moves the auto-phasing done and partially-recorded handlers from the old tunable tool
        /// model to the new one. The page model and the feedback thread are also pointed at the new
        /// tool model, even when it is null.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            if (oldValue is TunerToolModel)
            {
                TunerToolModel oldToolModel = oldValue as TunerToolModel;
                oldToolModel.GenericModel.CommutationData.AutoPhasingDoneEvent -= AutoPhasingDone;
                oldToolModel.GenericModel.CommutationData.AutoPhasingPartiallyRecordedEvent -= AutoPhasingPartiallyRecorded;
            }

            Model.ToolModel = TunerToolModel;
            if (TunerToolModel != null)
            {
                TunerToolModel.GenericModel.CommutationData.AutoPhasingDoneEvent += AutoPhasingDone;
                TunerToolModel.GenericModel.CommutationData.AutoPhasingPartiallyRecordedEvent += AutoPhasingPartiallyRecorded;
            }

            _feedbackReadingsThread.TunerToolModel = TunerToolModel;

        }

        private void AutoPhasingDone(object sender, EventArgs e)
        {
            // Ending an idle state first reports the apply as ended. After that, the
            // changed-parameter set is cleared and the grid is rebuilt, so it shows the values
            // auto-phasing wrote.
            if (IsIdle)
            {
                IsIdle = false;
                OnApplyEnded();
            }
            ClearChangedParams();
            ToolModel.UpdateApplyRevert();
            SetParamsListBySelectedMethod();
            HasCharts = true;
        }

        private void AutoPhasingPartiallyRecorded(object sender, EventArgs e)
        {
            HasCharts = true;
        }

        private void _model_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // Re-raises model notifications under the same names so bindings on this page refresh.
            // A method change first rebuilds the parameter list through AutoPhasingMethodChanged,
            // and only then announces the new selection.
            switch (e.PropertyName)
            {
                case "IsAutoPhasingMethodsEnabled":
                    RaisePropertyChanged("IsAutoPhasingMethodsEnabled");
                    break;
                case "IsCurrentLevelEnabled":
                    RaisePropertyChanged("IsCurrentLevelEnabled");
                    break;
                case "IsDisplacementEnabled":
                    RaisePropertyChanged("IsDisplacementEnabled");
                    break;
                case "IsVelocityEnabled":
                    RaisePropertyChanged("IsVelocityEnabled");
                    break;
                case "IsForceCommutationEnabled":
                    RaisePropertyChanged("IsForceCommutationEnabled");
                    break;
                case "PositionFeeadback":
                    RaisePropertyChanged("PositionFeeadback");
                    break;
                case "VelocityFeedback":
                    RaisePropertyChanged("VelocityFeedback");
                    break;
                case "CommutationFeedback":
                    RaisePropertyChanged("CommutationFeedback");
                    break;
                case "NumberOfMotorPolePair":
                    RaisePropertyChanged("NumberOfMotorPolePair");
                    break;
                case "ForceCommutation":
                    RaisePropertyChanged("ForceCommutation");
                    break;
                case "ActiveCurrent":
                    RaisePropertyChanged("ActiveCurrent");
                    break;
                case "SelectedAutoPhasingMethod":
                    AutoPhasingMethodChanged();
                    RaisePropertyChanged("SelectedAutoPhasingMethod");
                    break;
            }
        }
        #endregion

        #region IPageWithRecorder

        public override void GetDriveData(UpdateSource source)
        {
            // Reloading is skipped while the commutation worker runs, so an auto-phasing run in
            // progress does not have its page state reset under it.
            if (GenericModel != null && !GenericModel.CommutationData.WorkerRunning)
            {
                InitData();
            }
        }

        public RecorderToolModel GetRecorderToolModel()
        {
            return GenericModel.CommutationData.RecorderModel;
        }
        #endregion

        /// <summary>
        /// Used to wrap the anonymous method passed to Dispatcher.Invoke in
        /// AutoPhasingMethodChanged.
        /// </summary>
        private delegate void VoidDelegate();
    }
}
