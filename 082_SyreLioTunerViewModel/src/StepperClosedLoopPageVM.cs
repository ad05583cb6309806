/*
 * View model for the closed-loop stepper tuner page, which keeps a page model in sync with drive
 * parameters in both directions. GetDriveData fills the model from the tool model's best values
 * and rebuilds the filter list, while ParamUpdated pushes individual parameter changes back into
 * it. Model and filter edits are written out through SafelyUpdateParamByFullName. The _onLoading
 * flag and ToolModel.ParamChangingByTool are shared between these paths so that loading does not
 * reset filter defaults and tool-made writes are not echoed back. Page enter and exit attach or
 * detach the motion and recorder sub tool models and start or stop the motion business logic.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.CurrentPageModel;
using SyreLio.Tuner.Model;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Core.Model;
using SyreLio.Target.Model.TargetDevices;
using GalaSoft.MvvmLight.Command;
using DraleLix.Drive.EASComponents;
using System.Linq;
using SyreLio.Core.Base.Prism;
using SyreLio.Tools.Command.Drive;
using SyreLio.Controller.Command;
using SyreLio.Tools.Model.Drive;
using SyreLio.Recorder.Model;
using SyreLio.Tuner.A.AB;
using FilterType = SyreLio.Tuner.A.AB.FilterType;

namespace SyreLio.Tuner.ViewModel
{
    public class StepperClosedLoopPageVM : TunerBaseVM, IPageWithRecorder
    {
        /// <summary>
        /// True while values are being loaded into the model; FilterTypeChanged checks it so that
        /// filter types set during loading keep their drive parameters instead of being reset to
        /// defaults.
        /// </summary>
        private Boolean _onLoading = false;

        public override bool IsApplayToDrive { get { return true; } }

        private AxisMotionToolModelBL _businessLogic;
        private StepperClosedLoopPageModel _model;
        public StepperClosedLoopPageModel Model
        {
            get { return _model; }
            set
            {
                // Handlers move with the instance: the old model is unsubscribed before the swap
                // and the new one subscribed after, so only the current model drives
                // Model_ParameterChanged.
                if (_model != value)
                {
                    if (_model != null)
                        UnRegisterModelEvents();

                    _model = value;

                    if (_model != null)
                        RegisterModelEvents();

                    RaisePropertyChanged("Model");
                }
            }
        }

        private TunerAxisMotionToolModel _motionToolModel;
        public TunerAxisMotionToolModel MotionToolModel
        {
            get { return _motionToolModel; }
            set
            {
                if (_motionToolModel != value)
                {
                    // The business logic is tied to one motion model, so it is stopped and then
                    // rebuilt around the new instance; with a null value the old, stopped object
                    // stays in _businessLogic.
                    if (_businessLogic != null)
                        _businessLogic.Stop();

                    if (_motionToolModel != null)
                        _motionToolModel.DataLoadOnChanged -= MotionToolModel_DataLoadOnChanged;

                    _motionToolModel = value;

                    if (_motionToolModel != null)
                    { 
                        _businessLogic = new AxisMotionToolModelBL(_motionToolModel);

                        _motionToolModel.DataLoadOnChanged += MotionToolModel_DataLoadOnChanged;
                    }

                    RaisePropertyChanged("MotionToolModel");
                }
            }
        }

        private RecorderToolModel _recorderToolModel;
        public RecorderToolModel RecorderToolModel
        {
            get { return _recorderToolModel; }
            set
            {
                if (_recorderToolModel != value)
                {
                    _recorderToolModel = value;

                    if (_recorderToolModel != null)
                    {
                        // The recorder is given its type name as ID and marked as a tuner recorder
                        // before it is added as a sub tool model in OnPageEnter.
                        _recorderToolModel.ID = _recorderToolModel.GetType().Name;
                        _recorderToolModel.IsTuner = true;
                    }
                }
            }
        }
        
        private Boolean _filtersDisabled;
        public Boolean FiltersDisabled
        {
            get { return _filtersDisabled; }
            set
            {
                _filtersDisabled = value;
                RaisePropertyChanged("FiltersDisabled");
            }
        }

        public StepperClosedLoopPageVM()
            : base()
        {
            TunerPageID = TunerPageModelID.StepperClosedLoop;

            Model = new StepperClosedLoopPageModel();

            // Page model property names this page exposes; the two filter entries are the ones
            // whose invalid state RefreshFilters clears on every rebuild.
            PropertyNames = new List<string>()
            {
                "VelocityGain", "VelocityIntegral", "PositionGain", "VelocityFeedForward", "HoldingTorqueInStandStill",
                "TorqueWhileInConstantSpeed", "TorqueWhileAccelerating", "AccelerationCurrentFeedForward", "VelocityCurrentFeedForward", "FirstStepperFilter", "SecondStepperFilter"
            };

            MotionToolModel = new TunerAxisMotionToolModel();
            RecorderToolModel = new RecorderToolModel();
        }

        // Subscribe to events that the config model registers
        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);

            // The same handler serves both events, so the Enabled state is set once at the end of
            // init and again on every later axis control change.
            configModel.AxisControlConfigChangedEvent += AxisControlConfigChanged;

            // Subscribe to the end of init
            configModel.InitEndedEvent += AxisControlConfigChanged;
        }

        // Unsubscribe to events that the config model registers
        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);

            configModel.AxisControlConfigChangedEvent -= AxisControlConfigChanged;
            configModel.InitEndedEvent -= AxisControlConfigChanged;
        }

        // handle an AxisControlConfig change
        private void AxisControlConfigChanged(object sender, EventArgs args)
        {
            // The page is only enabled for stepper-with-feedback axis control; every other mode
            // disables it.
            Enabled = ConfigModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback;
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);

            // Keeps the page model pointed at the current tuner tool model after the base class
            // swaps it.
            Model.ToolModel = TunerToolModel;
        }

        private void RegisterModelEvents()
        {
            Model.ParameterChanged += Model_ParameterChanged;
        }

        private void UnRegisterModelEvents()
        {
            Model.ParameterChanged -= Model_ParameterChanged;
        }

        private void Model_ParameterChanged(String changedParamName, object value)
        {
            // Edits are ignored unless this page is the one shown.
            if (!IsCurrentPage)
                return;

            SafelyUpdateParamByFullName(changedParamName, value);

            // When the tool itself is writing parameters, dependency updates are skipped to avoid
            // feeding back into the write that caused them.
            if (ToolModel.ParamChangingByTool)
                return;

            // Update dependencies
            if (changedParamName.IndexOf('[') > 0)
            {
                // For "KV[85]", trimming ']' gives "KV[85" and splitting on '[' gives "KV" and
                // "85", which are passed as name and index; only a positive KV index returned by
                // the helper is refreshed.
                String[] paramNameWithIndex = changedParamName.Trim(new char[] { ']' }).Split(new char[] { '[' });

                Int32 kvIndex = FiltersHelper.GetKvIndexToUpdateByChangedParam(paramNameWithIndex[0], Int32.Parse(paramNameWithIndex[1]), ToolModel);
                if (kvIndex > 0)
                    ForceUpdateParam("KV[" + kvIndex + "]");
            }
        }
        
        public override void GetDriveData(UpdateSource source)
        {
            // With a connected drive whose main firmware version is below the NotationConventions
            // threshold, nothing is loaded and the model keeps its previous values.
            if (ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.Connected && ToolModel.SelectedDrive.FirmwareMainVersion < Core.Base.Strings.NotationConventions.VoltageCommandInitCurrentExpFirmwareVersion)
                return;

            _onLoading = true;

            // Each model property reads one drive parameter, such as velocity gain from KP[4] and
            // position gain from KP[5]; ParamUpdated applies later changes through the same
            // mapping.
            Model.VelocityGain = ToolModel.GetBestParamValueAsDouble("KP[4]");
            Model.VelocityIntegral = ToolModel.GetBestParamValueAsDouble("KI[4]");
            Model.PositionGain = ToolModel.GetBestParamValueAsDouble("KP[5]");
            Model.VelocityFeedForward = ToolModel.GetBestParamValueAsFloat("FF[2]");
            Model.ContinuousCurrentDrive = ToolModel.GetBestParamValueAsFloat("CL[1]");
            Model.PeakCurrentDrive = ToolModel.GetBestParamValueAsFloat("PL[1]");
            Model.HoldingTorqueInStandStill = ToolModel.GetBestParamValueAsFloat("HT[1]");
            Model.TorqueWhileInConstantSpeed = ToolModel.GetBestParamValueAsFloat("HT[2]");
            Model.TorqueWhileAccelerating = ToolModel.GetBestParamValueAsFloat("HT[3]");
            Model.AccelerationCurrentFeedForward = ToolModel.GetBestParamValueAsFloat("FF[1]");
            Model.VelocityCurrentFeedForward = ToolModel.GetBestParamValueAsFloat("FF[5]");

            UpdateFiltersDisabled();

            // Filters are rebuilt while _onLoading is still set, so filter type events raised by
            // the rebuild do not overwrite parameters with defaults.
            RefreshFilters();
            _onLoading = false;
        }

        private void RefreshFilters()
        {
            // Invalid marks for the two filter groups are dropped because the filter items are
            // about to be recreated, and HasInvalidParam is then recomputed from what remains.
            if (InvalidProperties.Count > 0)
            {
                InvalidProperties.Remove("FirstStepperFilter");
                InvalidProperties.Remove("SecondStepperFilter");
            }

            if (InvalidParamsCount() > 0)
                HasInvalidParam = true;
            else
                HasInvalidParam = false;

            // Iterates a copy made by ToList because items are removed from FiltersList inside the
            // loop; each item is detached from all three handlers first.
            Model.FiltersList.ToList().ForEach((p) =>
                {
                    p.IsParentExpandedChanged -= FilterType_IsParentExpandedChanged;
                    p.ValueChangedEvent -= FilterTypeChanged;
                    p.ValueChangedEvent -= PropItem_ValueChanged;
                    Model.FiltersList.Remove(p);
                });

            FiltersHelper.SetStepperFilters(Model.FiltersList, ToolModel);
            // Each handler is removed before being added so that an item already subscribed by the
            // helper is not subscribed twice.
            Model.FiltersList.ToList().ForEach((prop) =>
                {
                    prop.IsParentExpandedChanged -= FilterType_IsParentExpandedChanged;
                    prop.IsParentExpandedChanged += FilterType_IsParentExpandedChanged;
                    prop.ValueChangedEvent -= FilterTypeChanged;
                    prop.ValueChangedEvent += FilterTypeChanged;
                });

            // Filter types are loaded only after the handlers are attached, so FilterTypeChanged
            // runs for them and sets up their dependent value items.
            FiltersHelper.LoadFilterTypes(Model.FiltersList, ToolModel);
        }

        private void FilterType_IsParentExpandedChanged(object sender, EventArgs e)
        {
            IPropItem property = sender as IPropItem;
            if (property != null)
                TunerToolModel.CategoriesExpandState[property.CategoryID] = property.IsParentExpanded;
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Only parameters this page tracks are handled, and only while the page is current,
            // the tool is visible and the change did not come from the tool itself.
            if (!IsCurrentPage ||
                !ToolModel.Visible ||
                ToolModel.ParamChangingByTool ||
                !ParamsNames.Contains(args.FullName))
                return;

            // The flag is set here only if no load is already running, and only cleared by the
            // call that set it, so a nested update does not end an outer GetDriveData load early.
            Boolean isOnloading = false;
            if (!_onLoading)
            {
                _onLoading = true;
                isOnloading = true;
            }

            switch (args.Name)
            {
                 case "KP":
                    if (args.Index == 4)
                        Model.VelocityGain = Convert.ToDouble(args.NewValue);
                    else if (args.Index == 5)
                        Model.PositionGain = Convert.ToDouble(args.NewValue);
                    break;
                case "KI":
                    if (args.Index == 4)
                        Model.VelocityIntegral = Convert.ToDouble(args.NewValue);
                    break;
                case "KV":
                    // KV[81] to KV[90] hold two filters; indices divisible by 5 (85 and 90) are
                    // filter types, the rest are float values, so KV[87] gives 87 % 5 = 2 and
                    // updates a float item.
                    if (args.Index >= 81 && args.Index <= 90)
                    {
                        if (args.Index % 5 > 0)
                        {
                            var prop = Model.FiltersList.FirstOrDefault(p => p.Name == args.FullName && p is PropItem<float>);
                            if (prop != null)
                                prop.SetValue(args.NewValue);
                        }
                        else
                        {
                            var prop = Model.FiltersList.FirstOrDefault(p => p.Name == args.FullName && p is PropItem<FilterType>);
                            if (prop != null)
                                prop.SetValue((FilterType)(int)(float)args.NewValue);
                        }
                    }
                    break;
                case "FF":
                    switch (args.Index)
                    {
                        case 1:
                            Model.AccelerationCurrentFeedForward = (float)args.NewValue;
                            break;

                        case 2:
                            Model.VelocityFeedForward = Convert.ToSingle(args.NewValue);
                            break;

                        case 5:
                            Model.VelocityCurrentFeedForward = (float)args.NewValue;
                            break;
                    }
                    break;
                case "MO":
                    // MO changes can switch filters on or off, so the disabled flag is
                    // re-evaluated.
                    UpdateFiltersDisabled();
                    break;
                case "CL":
                    if (args.Index == 1)
                        Model.ContinuousCurrentDrive = (float)args.NewValue;
                    break;
                case "PL":
                    if (args.Index == 1)
                        Model.PeakCurrentDrive = (float)args.NewValue;
                    break;
                case "HT":
                    switch (args.Index)
                    {
                        case 1:
                            Model.HoldingTorqueInStandStill = (float)args.NewValue;
                            break;

                        case 2:
                            Model.TorqueWhileInConstantSpeed = (float)args.NewValue;
                            break;

                        case 3:
                            Model.TorqueWhileAccelerating = (float)args.NewValue;
                            break;
                    }
                    break;
                default:
                    break;
            }

            if (isOnloading)
                _onLoading = false;
        }

        private void FilterTypeChanged(object sender, EventArgs e)
        {
            if (sender == null)
                return;

            PropItem<FilterType> filterType = sender as PropItem<FilterType>;
            if (filterType == null)
                return;

            // The category is removed from the invalid list when its type changes, and
            // HasInvalidParam is recomputed.
            if (InvalidProperties.Count > 0)
                InvalidProperties.Remove(filterType.CategoryID);

            HasInvalidParam = InvalidParamsCount() > 0;

            // Parameter writes made while the type changes are marked as tool-made so that
            // ParamUpdated and Model_ParameterChanged ignore them; the finally block clears the
            // flag even if an exception is thrown.
            ToolModel.ParamChangingByTool = true;
            try
            {
                // Keeps only the digits of the item name, so "KV[85]" yields "85" as the filter
                // index.
                string str = new string(filterType.Name.Where(cs => char.IsNumber(cs)).ToArray());
                Int32 filterIndex = 0;

                if (Int32.TryParse(str, out filterIndex))
                {
                    if (!_onLoading)
                        SetFilterParamsDefaultValues(filterType.CategoryID, filterType.Value, filterIndex);

                    // PropItem_ValueChanged is passed in as the handler for the value items the
                    // helper creates for this filter type.
                    ParametersVMHelper.FilterTypeChanged(filterType, Model.FiltersList, filterIndex, ToolModel, PropItem_ValueChanged);
                }
            }
            finally
            {
                ToolModel.ParamChangingByTool = false;
            }

            // The type itself is written as an integer after the tool flag is cleared.
            SafelyUpdateParamByFullName(filterType.Name, (Int32)filterType.Value);
        }

        private void SetFilterParamsDefaultValues(string categoryID, FilterType filterType, Int32 index)
        {
            // Value parameters sit in the four KV slots before the type index, so type KV[85]
            // starts at KV[81].
            Int32 _index = index - 4;

            // Set type params to default value
            if (GenericModel.VelocityPositionData.DefaultParameters.ContainsKey(filterType))
            {
                // Defaults for the chosen type are written to consecutive KV slots from that
                // start.
                foreach (float value in GenericModel.VelocityPositionData.DefaultParameters[filterType])
                {
                    Single floatParamValue = (float)value;
                    SafelyUpdateParamByFullName(string.Format("KV[{0}]", _index), floatParamValue);

                    _index++;
                }
            }

            // Slots between the last default and the type index are removed from the changed
            // parameters; with two defaults for KV[85], KV[83] and KV[84] are cleared.
            while (_index < index)
            {
                ToolModel.ChangedParams.RemoveByFullName(string.Format("KV[{0}]", _index), false);
                _index++;
            }
        }

        protected void PropItem_ValueChanged(object sender, EventArgs e)
        {
            // Only float value items are written; other senders are ignored.
            PropItem<float> propertyItem = sender as PropItem<float>;
            if (propertyItem != null)
                SafelyUpdateParamByFullName(propertyItem.Name, propertyItem.GetValue());
        }

        public RecorderToolModel GetRecorderToolModel()
        {
            return RecorderToolModel;
        }

        public override void OnPageExit()
        {
            base.OnPageExit();
            // Exit mirrors OnPageEnter: the UI context is switched off, the drive is stopped
            // through the stop command, and motion is deactivated before its sub tool model is
            // removed.
            Messenger.Instance.GetEvent<Tools.Model.UIContextChange>().Publish(new UIContextChangeData() { ToolModel = this.ToolModel, ContextName = "StepperClosedLoop", On = false });
            var stopCommand = CommandRepository.Instance.GetCommand(typeof(DriveStopCommand));
            stopCommand.Execute(MotionToolModel);
            MotionToolModel.Deactivate();
            if (this.RecorderToolModel.RecorderBL != null)
            {
                RecorderToolModel.RecorderBL.StopRecording();
                // Progress is set to 100 and the status text cleared once recording is stopped.
                RecorderToolModel.CurrentDegre = 100;
                RecorderToolModel.StatusLabelName = "";
            }

            RecorderToolModel.Visible = false;
            _businessLogic.Stop();

            this.ToolModel.RemoveSubToolModel(MotionToolModel);
            this.ToolModel.RemoveSubToolModel(RecorderToolModel);
        }
        public override void OnPageEnter()
        {
  
            base.OnPageEnter();
            Messenger.Instance.GetEvent<Tools.Model.UIContextChange>().Publish(new UIContextChangeData() { ToolModel = this.ToolModel, ContextName = "StepperClosedLoop", On = true });

            // Motion is started or held only when business logic exists, based on the drive's data
            // load state.
            if (_businessLogic != null)
                ActivateMotion();
            
            this.ToolModel.AddSubToolModel(MotionToolModel);
            MotionToolModel.Activate();
          
            this.ToolModel.AddSubToolModel(RecorderToolModel);
            RecorderToolModel.Visible = true;
        }

        void MotionToolModel_DataLoadOnChanged(object sender, EventArgs e)
        {
            // Data load changes only affect motion while this page is shown.
            if (IsCurrentPage)
                ActivateMotion();
        }

        private void ActivateMotion()
        {
            // Motion logic is stopped while the selected drive has data load on and launched
            // otherwise.
            if (ToolModel.SelectedDrive != null && ToolModel.SelectedDrive.DataLoadOn)
                _businessLogic.Stop();
            else
                _businessLogic.Launch();
        }

        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);            

            // The drive and recording are stopped only while this page is shown, but the new
            // target is always passed on below.
            if (IsCurrentPage && ToolModel.Visible)
            {
                var stopCommand = CommandRepository.Instance.GetCommand(typeof(DriveStopCommand));
                stopCommand.Execute(MotionToolModel);

                if (this.RecorderToolModel.RecorderBL != null)
                {
                    RecorderToolModel.RecorderBL.StopRecording();
                    RecorderToolModel.CurrentDegre = 100;
                    RecorderToolModel.StatusLabelName = "";
                }
            }

            MotionToolModel.SelectedTarget = ToolModel.SelectedTarget;
            // The business logic needs the new target as a SingleAxisTargetModel, so the event's
            // target is cast to that type.
            _businessLogic.SetTarget((SingleAxisTargetModel)eventArgs.NewTarget);
            RecorderToolModel.SelectedTarget = ToolModel.SelectedTarget;
        }

        public override void StopRecording()
        {
            if (this.RecorderToolModel.RecorderBL != null)
                RecorderToolModel.RecorderBL.StopRecording();
        }

        void UpdateFiltersDisabled()
        {
            // The disabled state of the filters comes from the helper, which reads the tool model.
            FiltersDisabled = ParametersVMHelper.GetFiltersDisabled(ToolModel);
        }
    }
}
