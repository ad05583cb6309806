/*
 * Shows and edits the direct reference command page, which maps drive parameters to a model and
 * picks where the reference is injected. GetDriveData loads the ratio parameters and the injection
 * point from the tool model, rebuilds the injection point options from the mode of operation, and
 * then attaches the model handlers. Later edits reach the model's events: a parameter edit is
 * written straight to the drive, and an injection point change moves the socket value from the old
 * parameter to the new one. ParamUpdated keeps the model in step with changes made outside this
 * page. The base class's socket checks and messages are tailored here for this page.
 */
using System;
using System.Linq;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Windows.Threading;
using System.Windows.Forms;
using System.Windows;
using SyreLio.Core.WPF;
using SyreLio.Tuner.Model;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.ApplicationTools.Model;
using SyreLio.ApplicationTools.Model.ExternalReference;
using SyreLio.ErrorProcessing;
using SyreLio.ApplicationTools.ViewModel.Properties;
using SyreLio.Target.Model;

namespace SyreLio.ApplicationTools.ViewModel.ExternalReference
{
    /// <summary>
    /// Page view model for direct reference commands, built on the shared sensor setting base so
    /// that socket and sensor handling comes from there.
    /// </summary>
    public class DirectReferenceCommandPageVM : SensorSettingBaseVM
    {
        #region Fields

        /// <summary>
        /// Holds numerator, denominator and injection point; its events are handled only between
        /// RegisterModelEvents and the next UnRegisterModelEvents.
        /// </summary>
        private DirectReferenceCommandPageModel _model;
        /// <summary>
        /// Combo box items for the injection point, kept in order by AddInjectionPointOption and
        /// trimmed by UpdateInjectionPointOptions.
        /// </summary>
        private ObservableCollection<Core.Base.Utils.ComboObject> _injectionPointOptions;

        /// <summary>
        /// The socket parameter that UpdateParamsByInjectionPoint makes the page's ParamName for
        /// each injection point; None maps to an empty name.
        /// </summary>
        private const string PositionParamName = "CA[68]";
        private const string VelocityParamName = "CA[69]";
        private const string CurrentParamName = "CA[26]";
        private const string YawParamName = "CA[97]";

        #endregion Fields

        #region Constructors

        public DirectReferenceCommandPageVM()
            : base()
        {
            _model = new DirectReferenceCommandPageModel();
            _injectionPointOptions = new ObservableCollection<Core.Base.Utils.ComboObject>();
            ApplicationToolsPageID = ApplicationToolsPageID.ExternalRefDirecteRefCommand;

            // Update PropertyNames
            PropertyNames = new List<string>() { "Numerator", "Denominator", "InjectionPoint", SensorProperties_PROP };
        }

        #endregion Constructors

        #region Properties

        public DirectReferenceCommandPageModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        public ObservableCollection<Core.Base.Utils.ComboObject> InjectionPointOptions
        {
            get
            {
                return _injectionPointOptions;
            }

            set
            {
                if (_injectionPointOptions != value)
                {
                    _injectionPointOptions = value;
                    RaisePropertyChanged("InjectionPointOptions");
                }
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Handlers are detached first so the model's events are not handled here while the drive
        /// values are copied in, and none of them are written back to the drive.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {
            UnRegisterModelEvents();
            _model.Numerator = ToolModel.GetBestParamValueAsInteger("CA[14]");
            _model.Denominator = ToolModel.GetBestParamValueAsInteger("CA[15]");
            // The raw value is cast without a check, so it may not be a defined InjectionPoint;
            // that case is handled after the handlers are attached again.
            _model.InjectionPoint = (InjectionPoint)ToolModel.GetBestParamValueAsInteger("ZI[12]");

            // Sets ParamName and the sensor reading for the loaded point before the filter flags
            // and options are built from it.
            UpdateParamsByInjectionPoint(_model.InjectionPoint);

            SensorFilterList.IsCurrent = (_model.InjectionPoint == InjectionPoint.Current);
            SensorFilterList.IsPositionUnits = (_model.InjectionPoint == InjectionPoint.Position ||
                _model.InjectionPoint == InjectionPoint.Yaw);

            UpdateInjectionPointOptions();
            RegisterModelEvents();

            // An undefined point is replaced by the mode default only when the page is shown and
            // current, the load is not a read-all (TargetConnection while the target is
            // disconnected), and the load does not come from a revert.
            if (!Enum.IsDefined(typeof(InjectionPoint), _model.InjectionPoint))
            {
                bool isReadAll = (source == UpdateSource.TargetConnection && !ToolModel.SelectedTarget.Connected);
                if (ToolModel.Visible && IsCurrentPage && !isReadAll && (source != UpdateSource.RevertCalled))
                {
                    UpdateInjectionPointByModeOfOperation();
                }
            }
            else if (!InjectionPointOptions.Select(x => x.EnumValue).Contains(Model.InjectionPoint))
            {
                // A defined point that the current mode does not offer is also replaced by the
                // mode default.
                UpdateInjectionPointByModeOfOperation();
            }

            base.GetDriveData(source);
        }

        /// <summary>
        /// Keeps the model's ToolModel the same as the page's after the base class has swapped it.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            Model.ToolModel = ToolModel;
        }

        private void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;
            _model.InjectionPointChanging += Model_InjectionPointChanging;
        }

        private void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
            _model.InjectionPointChanging -= Model_InjectionPointChanging;
        }

        /// <summary>
        /// Runs before the model takes a new injection point, and moves the socket from the old
        /// point's parameter to the new one. Setting e.Cancel keeps the old point.
        /// </summary>
        private void Model_InjectionPointChanging(object sender, InjectionPointChangingEventArgs e)
        {
            var currentFreeSocket = ToolModel.GetBestParamValueAsInteger("ZI[16]");
            int paramValue = 0;
            // The socket to carry over is the one held by the current point's parameter; with no
            // current point (None) it is the first free socket, or 0 if there is none.
            if (!string.IsNullOrEmpty(ParamName))
            {
                paramValue = ToolModel.GetBestParamValueAsInteger(ParamName);
            }
            else
            {
                paramValue = FindFirstFreeSocket();
            }

            var socketOfOtherParam = GetParamNameByInjectionPoint(e.NewInjectionPoint);
            var socketOfOther = 0;
            if (!string.IsNullOrEmpty(socketOfOtherParam))
            {
                socketOfOther = ToolModel.GetBestParamValueAsInteger(socketOfOtherParam);
            }
            // A nonzero socket already held by the new point's parameter that differs from the one
            // being carried over counts as a conflict, and the user must confirm overwriting it.
            if ((socketOfOther != 0) && (socketOfOther != paramValue))
            {
                if (MessagePanel.ShowQuestionMessagePanel("", Properties.Resources.DirectRefInjectionPointAlreadyInUseWarning, MessageBoxButtons.YesNo) == DialogResult.No)
                {
                    e.Cancel = true;
                    var myDelegate = new Action(() =>
                        {
                            // Refresh the combobox field
                            this.Model.OnPropertyChanged("InjectionPoint", true);
                        });
                    // The refresh is queued at ContextIdle so that it runs after the cancelled
                    // change has unwound, and the combo box reads the old point again.
                    System.Windows.Application.Current.Dispatcher.BeginInvoke(myDelegate, DispatcherPriority.ContextIdle, null);
                    return;
                }
            }

            // Adjust old socket to free from DirectRef
            if (!string.IsNullOrEmpty(ParamName) && paramValue != 0)
            {
                if (e.NewInjectionPoint == InjectionPoint.None)
                {
                    SelectedSensor = SensorsVM[SensorID.EmulationFeedbackQuadPortA].Model as SensorBaseModel;
                }
                SafelyUpdateParamByFullName(ParamName, 0);
            }

            // This changes ParamName to the new point's parameter, so it must stay between
            // clearing the old one and writing the new one.
            UpdateParamsByInjectionPoint(e.NewInjectionPoint);

            // Adjust new socket to DirectRef
            if (!string.IsNullOrEmpty(ParamName))
            {
                // With no sensor selected, the new parameter gets 0 and no socket is assigned.
                if (SelectedSensor == null)
                {
                    paramValue = 0;
                }

                SafelyUpdateParamByFullName(ParamName, paramValue);
            }

            SensorFilterList.IsCurrent = (e.NewInjectionPoint == InjectionPoint.Current);
            SensorFilterList.IsPositionUnits = (e.NewInjectionPoint == InjectionPoint.Position ||
                e.NewInjectionPoint == InjectionPoint.Yaw);

            SafelyUpdateParamByFullName("FF[1]", 0);
        }

        /// <summary>
        /// Tries sockets 1 to 4 in order and reads CA[41] to CA[44]. A socket qualifies when that
        /// value is 0 and both base checks pass. A return of 0 means no socket was found.
        /// </summary>
        private int FindFirstFreeSocket()
        {
            // Check 1 - find a socket that is free from all control functions
            for (int i = 1; i < 5; i++)
            {
                int socketInUse = ToolModel.GetBestParamValueAsInteger("CA[4" + i + "]");
                int param;
                string paramName;
                if ((socketInUse == 0) && IsFreeFromControlFunctions(i, out param) && IsFreeFromOthers(i, out paramName))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// Each model parameter edit goes straight to the drive under the given full name.
        /// </summary>
        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            SafelyUpdateParamByFullName(ChangedParamName, value);
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            base.ParamUpdated(args);

            // Ignores updates while the page is hidden or not current, and any change that the
            // tool itself is making, because these are already in the model.
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
            {
                return;
            }

            switch (args.FullName)
            {
                case "CA[14]":
                    // NewValue is unboxed straight to int, so these parameters must arrive as
                    // boxed ints.
                    _model.Numerator = (int)args.NewValue;
                    break;
                case "CA[15]":
                    _model.Denominator = (int)args.NewValue;
                    break;
                case "ZI[12]":
                    _model.InjectionPoint = (InjectionPoint)args.NewValue;
                    // An undefined point from the drive is replaced by the mode default. The
                    // replacement is set on the model while its handlers are attached.
                    if (!Enum.IsDefined(typeof(InjectionPoint), _model.InjectionPoint))
                    {
                        UpdateInjectionPointByModeOfOperation();
                    }
                    break;
                // Mode of operation and the CA[82] flag both decide which points are offered, so
                // either change rebuilds the list.
                case "ZI[16]":
                    UpdateInjectionPointOptions();
                    break;
                case "CA[82]":
                    UpdateInjectionPointOptions();
                    break;
            }
        }

        /// <summary>
        /// Adds and removes entries in place rather than rebuilding the list, so items that stay
        /// keep their identity in the bound combo box. None is always kept.
        /// </summary>
        private void UpdateInjectionPointOptions()
        {
            OperationModeEnum modeOfOperation = (OperationModeEnum)ToolModel.GetBestParamValueAsInteger("ZI[16]");
            bool cam3Configured = (ToolModel.GetBestParamValueAsInteger("CA[82]") == 1);

            AddInjectionPointOption(InjectionPoint.None);

            switch (modeOfOperation)
            {
                case OperationModeEnum.MotionControlPWMOutputFrequency:
                case OperationModeEnum.MotionControlPWMSignMagnitude:
                    AddInjectionPointOption(InjectionPoint.Current);
                    RemoveInjectionPointOption(InjectionPoint.Position);
                    RemoveInjectionPointOption(InjectionPoint.Velocity);
                    RemoveInjectionPointOption(InjectionPoint.Yaw);
                    break;
                case OperationModeEnum.Current:
                    AddInjectionPointOption(InjectionPoint.Current);
                    AddInjectionPointOption(InjectionPoint.Velocity);
                    RemoveInjectionPointOption(InjectionPoint.Position);
                    RemoveInjectionPointOption(InjectionPoint.Yaw);
                    break;
                case OperationModeEnum.Position:
                    AddInjectionPointOption(InjectionPoint.Current);
                    AddInjectionPointOption(InjectionPoint.Velocity);
                    AddInjectionPointOption(InjectionPoint.Position);
                    // Yaw is offered in Position mode only when CA[82] equals 1.
                    if (cam3Configured)
                    {
                        AddInjectionPointOption(InjectionPoint.Yaw);
                    }
                    else
                    {
                        RemoveInjectionPointOption(InjectionPoint.Yaw);
                    }
                    break;
                // Any other mode leaves only None.
                default:
                    RemoveInjectionPointOption(InjectionPoint.Current);
                    RemoveInjectionPointOption(InjectionPoint.Velocity);
                    RemoveInjectionPointOption(InjectionPoint.Position);
                    RemoveInjectionPointOption(InjectionPoint.Yaw);
                    break;
            }

            // Raised by hand because changes to the collection's contents do not change the
            // property itself.
            RaisePropertyChanged("InjectionPointOptions");
        }

        /// <summary>
        /// Ignores duplicates. Compares only with the last entry: the new item is appended if the
        /// list is empty, the last entry is None, or the new value is larger. Otherwise it goes
        /// just before the last entry. For example, if the last entry is Position and Velocity has
        /// a smaller value, Velocity is inserted in front of Position.
        /// </summary>
        private void AddInjectionPointOption(InjectionPoint injPoint)
        {
            // Only add the new option if it doesn't exist yet
            if (InjectionPointOptions.Where(x => (InjectionPoint)x.EnumValue == injPoint).Count() == 0)
            {
                ComboObject prevInjPoint = InjectionPointOptions.LastOrDefault();
                if ((prevInjPoint == null) || ((InjectionPoint)prevInjPoint.EnumValue == InjectionPoint.None) || ((int)(InjectionPoint)prevInjPoint.EnumValue < (int)injPoint))
                {
                    InjectionPointOptions.Add(new ComboObject(injPoint, Properties.Resources.ResourceManager));
                }
                else
                {
                    InjectionPointOptions.Insert(InjectionPointOptions.Count - 1, new ComboObject(injPoint, Properties.Resources.ResourceManager));
                }
            }
        }

        /// <summary>
        /// Does nothing when the option is absent.
        /// </summary>
        private void RemoveInjectionPointOption(InjectionPoint injPoint)
        {
            ComboObject injPointToRemove = InjectionPointOptions.FirstOrDefault(x => (InjectionPoint)x.EnumValue == injPoint);
            if (injPointToRemove != null)
            {
                InjectionPointOptions.Remove(injPointToRemove);
            }
        }

        /// <summary>
        /// Picks a default point for the mode: Current mode gives Velocity, Position mode gives
        /// Position, and either PWM mode gives Current. Other modes leave the point unchanged.
        /// Setting Model.InjectionPoint may go through Model_InjectionPointChanging when handlers
        /// are attached.
        /// </summary>
        private void UpdateInjectionPointByModeOfOperation()
        {
            OperationModeEnum modeOfOperation = (OperationModeEnum)ToolModel.GetBestParamValueAsInteger("ZI[16]");
            switch (modeOfOperation)
            {
                case OperationModeEnum.Current:
                    Model.InjectionPoint = InjectionPoint.Velocity;
                    break;
                case OperationModeEnum.Position:
                    Model.InjectionPoint = InjectionPoint.Position;
                    break;
                case OperationModeEnum.MotionControlPWMSignMagnitude:
                    Model.InjectionPoint = InjectionPoint.Current;
                    break;
                case OperationModeEnum.MotionControlPWMOutputFrequency:
                    Model.InjectionPoint = InjectionPoint.Current;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Looks up a point's socket parameter without changing page state; used to check the
        /// target point before switching.
        /// </summary>
        private string GetParamNameByInjectionPoint(InjectionPoint injectionPoint)
        {
            switch (injectionPoint)
            {
                case InjectionPoint.Position:
                    return PositionParamName;
                case InjectionPoint.Velocity:
                    return VelocityParamName;
                case InjectionPoint.Current:
                    return CurrentParamName;
                case InjectionPoint.Yaw:
                    return YawParamName;
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Sets which value the sensor position updater reads, the page's ParamName, and the analog
        /// input signal type for each point. PWM reference units are set only for Velocity and
        /// Current. None clears the reader and ParamName and leaves the generic model unchanged.
        /// </summary>
        private void UpdateParamsByInjectionPoint(InjectionPoint injectionPoint)
        {
            switch (injectionPoint)
            {
                case InjectionPoint.None:
                    sensorPositionUpdater.ParamToRead = null;
                    ParamName = string.Empty;
                    break;
                case InjectionPoint.Position:
                    sensorPositionUpdater.ParamToRead = "FP";
                    ParamName = PositionParamName;
                    _sensorGenericModel.AnalogInput1SignalTypeByInjectionPoint = AnalogInputSignalType.Position;
                    break;
                case InjectionPoint.Velocity:
                    sensorPositionUpdater.ParamToRead = "FV";
                    ParamName = VelocityParamName;
                    _sensorGenericModel.AnalogInput1SignalTypeByInjectionPoint = AnalogInputSignalType.Velocity;
                    _sensorGenericModel.PWMReferenceUnitsByInjectionPoint = PWMReferenceUnits.Velocity;
                    break;
                case InjectionPoint.Current:
                    sensorPositionUpdater.ParamToRead = null;
                    ParamName = CurrentParamName;
                    _sensorGenericModel.AnalogInput1SignalTypeByInjectionPoint = AnalogInputSignalType.Current;
                    _sensorGenericModel.PWMReferenceUnitsByInjectionPoint = PWMReferenceUnits.Current;
                    break;
                case InjectionPoint.Yaw:
                    sensorPositionUpdater.ParamToRead = "FP";
                    ParamName = YawParamName;
                    _sensorGenericModel.AnalogInput1SignalTypeByInjectionPoint = AnalogInputSignalType.Position;
                    break;
            }
        }

        /// <summary>
        /// Shown only while this page is current, so hidden pages do not raise the warning.
        /// </summary>
        protected override void RaiseNoFreeSocketMessage()
        {
            if (!IsCurrentPage)
            {
                return;
            }

            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true, "ExternalReferenceNoFreeSocketDirectRef", new string[0]);
        }

        /// <summary>
        /// Warns with this page's parameter and the conflicting one, then calls the base
        /// SetFirstFreeSocket to move to another socket.
        /// </summary>
        protected override void RaiseSetNewFreeSocketMessage(string param)
        {
            if (!IsCurrentPage)
            {
                return;
            }

            MessagePanel.ShowWarningMessagePanel("", String.Format(Properties.Resources.DirectRefSocketAlreadyUsedWarninng, ParamName, param), System.Windows.Forms.MessageBoxButtons.OK);
            SetFirstFreeSocket();
        }

        /// <summary>
        /// Only socket 8 counts as holding a sine socket for this page.
        /// </summary>
        protected override bool IsContainSineSocket(int param)
        {
            return param == 8;
        }

        /// <summary>
        /// Whatever paramName is passed in, the base check always runs against CA[79].
        /// </summary>
        protected override bool IsFreeFromOthers(int socket, out string param, string paramName = "")
        {
            paramName = "CA[79]";
            return base.IsFreeFromOthers(socket, out param, paramName);
        }

        /// <summary>
        /// Also records the sensor as the direct reference sensor in the generic model.
        /// </summary>
        protected override void UpdateSensorInSensorGenericModel(SensorID sensorID)
        {
            base.UpdateSensorInSensorGenericModel(sensorID);
            _sensorGenericModel.DirectReferenceSensorID = sensorID;
        }

        #endregion Methods
    }
}
