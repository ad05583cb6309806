/*
 * A view-model for an output-compare tools page that drives two channel models, Model1 and Model2,
 * held inside one page model. GetDriveData reads drive parameters into both channels, and
 * ApplyChangedParams sends pending edits back and downloads both channels' table data. Live
 * parameter notifications are routed by name and index to the matching channel. Change events from
 * the page model and both channels funnel into Model_ParameterChanged, which records the value and
 * re-enables apply for GV/GW entries. ActiveOutputCompareNumber picks the channel (0 or 1) behind
 * InvalidProperties and CanApply, while the _canApplay flag is cleared by every apply and set
 * again by GV/GW edits or by a communication event from the connected selected target.
 */
namespace SyreLio.ApplicationTools.ViewModel.OutputCompare
{
    using Common.Logging;
    using SyreLio.ApplicationTools.Model;
    using SyreLio.ApplicationTools.Model.OutputCompare;
    using SyreLio.Controller.Action;
    using SyreLio.Core.Base;
    using SyreLio.Core.Model;
    using SyreLio.Target.Model;
    using SyreLio.Target.Model.TargetDevices;
    using SyreLio.Tools.Model;
    using SyreLio.Tuner.CurrentPageModel;
    using SyreLio.Tuner.Model;
    using Microsoft.Practices.Prism.Events;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Reflection;
    using System.Text.RegularExpressions;

    public class OutputCompareVM: ApplicationToolsBaseVM, IOutputCompareVM
    {
        /// <summary>
        /// Shared logger, used for debug traces of each incoming parameter update and each
        /// parameter sent during apply.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(OutputCompareVM));
        /// <summary>
        /// Backing field for Model. Assign it only through the property so that event subscriptions
        /// follow the instance.
        /// </summary>
        OutputComparePageModel _model;
        /// <summary>
        /// Maps ActiveOutputCompareNumber 0 to Model1, 1 to Model2 and any other value to null. It
        /// also writes that choice into Model.ActiveModel, so every read of InvalidProperties or
        /// CanApply updates it. For example, a value of 2 returns null and sets ActiveModel to
        /// null.
        /// </summary>
        internal OutputCompareModel GetActiveModel()
        {
            OutputCompareModel activeModel = null;
            if (ActiveOutputCompareNumber == 0)
                activeModel = Model.Model1;
            else if (ActiveOutputCompareNumber == 1)
                activeModel = Model.Model2;

            this.Model.ActiveModel = activeModel;
            return activeModel;
        }
        /// <summary>
        /// Selected channel index: 0 or 1 select a channel, and any other value leaves no active
        /// model.
        /// </summary>
        int _activeOutputCompareNumber;
        /// <summary>
        /// Gate for CanApply. It starts true, is cleared at the end of every ApplyChangedParams,
        /// and is set again by a GV/GW parameter change or a communication event from the connected
        /// selected target.
        /// </summary>
        bool _canApplay = true;


        /// <summary>
        /// Model must be assigned first, because that registers the change handlers, calls
        /// SetMainVM and gives SetPropertyNames a page model to read. Commands are resolved by name
        /// through ClassFactory with as, and UpdateCommandsUI calls each one, so all five names
        /// must resolve to CommandWithToolModel instances.
        /// </summary>
        public OutputCompareVM() 
        {
            Model = new OutputComparePageModel();

            ApplicationToolsPageID = ApplicationToolsPageID.OutputCompare;

            this.cmdSaveTable = ClassFactory.Instance.GetObject("SaveTableOutputCompareCommand") as CommandWithToolModel;
            this.cmdLoadTable = ClassFactory.Instance.GetObject("LoadTableOutputCompareCommand") as CommandWithToolModel;
            this.cmdLoadTableFromDrive = ClassFactory.Instance.GetObject("LoadTableFromDriveCommand") as CommandWithToolModel;
            this.cmdDownloadTableToDrive = ClassFactory.Instance.GetObject("DownloadTableToDriveCommand") as CommandWithToolModel;
            this.cmdInvertTable = ClassFactory.Instance.GetObject("InvertTableCommand") as CommandWithToolModel;

            SetPropertyNames();

            // Both subscriptions use ThreadOption.UIThread, so the handlers can refresh bindings
            // and command states directly.
            Core.Base.Prism.Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(SelectedTarget_CommunicationEvent, ThreadOption.UIThread);
            Core.Base.Prism.Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Subscribe(OnUpdateUI, ThreadOption.UIThread);
        }

        /// <summary>
        /// Ignores which tool model was passed and refreshes all five commands.
        /// </summary>
        private void OnUpdateUI(IToolModel obj)
        {
            UpdateCommandsUI();
        }

        /// <summary>
        /// Swaps subscriptions when a different instance is set: it unhooks the old page model and
        /// both of its channels, then hooks the new ones and hands them this view-model. Setting
        /// the same instance does nothing, and setting null only unhooks.
        /// </summary>
        public OutputComparePageModel Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    if (_model != null)
                    {
                        UnRegisterModelEvents(_model);
                    }
                    _model = value;
                    if (_model != null)
                    {
                        RegisterModelEvents(_model);
                        _model.SetMainVM(this);
                    }

                    RaisePropertyChanged("Model");
                }
            }
        }
        public OutputCompareSpecialModel SpecialModeModel { get { return this.Model.SpecialModeModel; } }

        /// <summary>
        /// Raises changes on the channel losing focus before switching, then on this view-model and
        /// the newly active channel, so bindings on both sides refresh. The setter does not compare
        /// values, so setting the same number still raises everything.
        /// </summary>
        public int ActiveOutputCompareNumber
        {
            get { return _activeOutputCompareNumber; }
            set
            {
                var active = GetActiveModel();
                if(active!= null)
                    active.RaiseAllPropertyChanged();
                _activeOutputCompareNumber = value; 
                RaiseAllPropertyChanged();
            }
        }
        /// <summary>
        /// Raises ActiveOutputCompareNumber and SocketList, then every property of whichever
        /// channel is now active.
        /// </summary>
        private void RaiseAllPropertyChanged()
        {
            base.RaisePropertyChanged("ActiveOutputCompareNumber");
            base.RaisePropertyChanged("SocketList");
            var activeModel = GetActiveModel();
            if(activeModel!= null)
                activeModel.RaiseAllPropertyChanged();
        }


        /// <summary>
        /// True while either channel is running.
        /// </summary>
        public bool IsRunning { get { return Model.Model1.IsRunning || Model.Model2.IsRunning; } }

        public CommandWithToolModel cmdSaveTable { get; private set; }
        public CommandWithToolModel cmdLoadTable { get; private set; }
        public CommandWithToolModel cmdLoadTableFromDrive { get; private set; }
        public CommandWithToolModel cmdDownloadTableToDrive { get; private set; }
        public CommandWithToolModel cmdInvertTable { get; private set; }


        /// <summary>
        /// One handler pair serves the page model and both channels. The null check covers only the
        /// page model; Model1 and Model2 are dereferenced, so they must exist.
        /// </summary>
        private void RegisterModelEvents(OutputComparePageModel model)
        {
            if (model != null)
            {
                model.ParameterChanged += Model_ParameterChanged;
                model.Model1.ParameterChanged += Model_ParameterChanged;
                model.Model2.ParameterChanged += Model_ParameterChanged;

                model.PropertyChanged += Model_PropertyChanged;
                model.Model1.PropertyChanged += Model_PropertyChanged;
                model.Model2.PropertyChanged += Model_PropertyChanged;

            }
        }

        /// <summary>
        /// Must mirror RegisterModelEvents exactly, or reassigning Model or reloading would stack
        /// duplicate handlers.
        /// </summary>
        private void UnRegisterModelEvents(OutputComparePageModel model)
        {
            if (model != null)
            {
                model.ParameterChanged -= Model_ParameterChanged;
                model.Model1.ParameterChanged -= Model_ParameterChanged;
                model.Model2.ParameterChanged -= Model_ParameterChanged;

                model.PropertyChanged -= Model_PropertyChanged;
                model.Model1.PropertyChanged -= Model_PropertyChanged;
                model.Model2.PropertyChanged -= Model_PropertyChanged;

            }
        }

        /// <summary>
        /// Handlers are detached while values load so that the property setters don't feed back
        /// through Model_ParameterChanged as edits. They are reattached before the
        /// RaiseAllPropertyChanged calls.
        /// </summary>
        public override void GetDriveData(UpdateSource source)
        {

            UnRegisterModelEvents(this.Model);

            // Mode is read and stored only while the drive is connected; otherwise Model.Mode
            // keeps its current value.
            string commandString = Model.Model1.GetCommandString("Mode");
            int modeValue = 0;
            SingleAxisTargetModel drive = ToolModel.SelectedTarget as SingleAxisTargetModel;
            if (drive != null && drive.Connected)
            {
                modeValue = ToolModel.GetBestParamValueAsInteger(commandString);
                Model.Mode = modeValue;
            }

            // Both channels use Model1's command string for the socket number, so they receive the
            // same value.
            commandString = Model.Model1.GetCommandString("SocketNumberForPositionLoop");
            Model.Model1.SocketNumberForPositionLoop = ToolModel.GetBestParamValueAsInteger(commandString);
            Model.Model2.SocketNumberForPositionLoop = ToolModel.GetBestParamValueAsInteger(commandString);
            
            // Model2 loads before Model1, and each load does nothing unless a drive is connected.
            LoadModelData(Model.Model2);
            LoadModelData(Model.Model1);



            RegisterModelEvents(this.Model);

            Model.Model1.RaiseAllPropertyChanged();
            Model.Model2.RaiseAllPropertyChanged();

            // Only connection and target-change updates start or stop runs. When connected, a
            // channel that isn't running starts if its ModeOC value is 1 or 2. When disconnected,
            // a running channel is prepared to stop. Other sources skip this block.
            if (source == UpdateSource.TargetConnection || source == UpdateSource.SelectedTargetChanged)
            {
                if (drive != null && drive.Connected)
                {
                    commandString = this.Model.Model1.GetCommandString("ModeOC");
                    int mode = this.Model.Model1.GetIntegerValueOfParamByFullName(commandString, true);
                    if (this.Model.Model1.IsNotRunning)
                        if (mode == 2 || mode == 1)
                            this.Model.Model1.StartOutputCompare();

                    commandString = this.Model.Model2.GetCommandString("ModeOC");
                    int mode2 = this.Model.Model2.GetIntegerValueOfParamByFullName(commandString, true);
                    if (this.Model.Model2.IsNotRunning)
                        if (mode2 == 2 || mode2 == 1)
                            this.Model.Model2.StartOutputCompare();
                }
                else
                {
                    if (this.Model.Model1.IsRunning)
                        this.Model.Model1.PrepareToStopRun();
                    if (this.Model.Model2.IsRunning)
                        this.Model.Model2.PrepareToStopRun();
                }

            }
        }



        /// <summary>
        /// Announces the OutputCompare UI context as on and publishes UpdateToolModelUIEvent, which
        /// this view-model's own OnUpdateUI subscription also receives. It then refreshes the
        /// commands directly.
        /// </summary>
        public override void OnPageEnter()
        {
            base.OnPageEnter();

            Core.Base.Prism.Messenger.Instance.GetEvent<UIContextChange>().Publish(new UIContextChangeData()
            {
                ToolModel = this.ToolModel,
                ContextName = "OutputCompare",
                On = true
            });
            Core.Base.Prism.Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
            UpdateCommandsUI();
        }

        /// <summary>
        /// Turns the OutputCompare context off. Unlike page enter, it does not refresh commands.
        /// </summary>
        public override void OnPageExit()
        {
            base.OnPageExit();
            Core.Base.Prism.Messenger.Instance.GetEvent<UIContextChange>().Publish(new UIContextChangeData()
            {
                ToolModel = this.ToolModel,
                ContextName = "OutputCompare",
                On = false
            });
        }


        /// <summary>
        /// Does nothing without a tool model and a connected drive. IsLoading brackets the reads,
        /// and property names are rebuilt after the basic data and before the position and table
        /// values.
        /// </summary>
        private void LoadModelData(OutputCompareModel model)
        {
            if (ToolModel != null)
            {
                SingleAxisTargetModel drive = ToolModel.SelectedTarget as SingleAxisTargetModel;
                if (drive != null && drive.Connected)
                {
                    model.IsLoading = true;

                    LoadBasicData(model);
                    SetPropertyNames();
                    LoadStartPositionDelta(model);
                    LoadTableModes(model);
                    model.IsLoading = false;
                }
            }
        }

        /// <summary>
        /// The raw integer read from the drive is turned into a selection item by the channel's
        /// GetSensorSelection; output selection follows.
        /// </summary>
        private void LoadBasicData(OutputCompareModel model)
        {
            var EZSocketCommand = model.GetCommandString("SensorSelectionItem");
            model.SensorSelectionItem = model.GetSensorSelection(ToolModel.GetBestParamValueAsInteger(EZSocketCommand));
            LoadOutputSelection(model);
            
        }


        /// <summary>
        /// Reads GO and OL values for a fixed set of seven indexes into 17-slot arrays, so each
        /// index is used directly as its array position (highest index 16). It then finds the first
        /// index whose GO value equals the channel's GO value. For example, if GO[3] equals the
        /// channel's value and no earlier index does, OutputSelection becomes
        /// (OutputCompareOutput)3, and the logic flag is true only if OL[3] is 1.
        /// </summary>
        private void LoadOutputSelection(OutputCompareModel model)
        {

            int[] indxs = new int[] { 1, 2, 3, 4, 14, 15, 16 };

            int[] goVals = new int[17];
            int[] olVals = new int[17];

            string commandString;
            foreach (var i in indxs)
            {
                commandString = String.Format("GO[{0}]", i);
                goVals[i] = ToolModel.GetBestParamValueAsInteger(commandString);
                commandString = String.Format("OL[{0}]", i);
                olVals[i] = ToolModel.GetBestParamValueAsInteger(commandString);
            }

            bool found = false;
            foreach (var i in indxs)
            {
                // The channel's GO value does not depend on i. It is tested against each stored
                // entry in index order, so the lowest matching index wins, and a channel value of
                // 0 never matches.
                int goVal = OutputCompareUtils.GetGOValue(model);
                if (goVals[i] == goVal && goVal != 0)
                {
                    model.OutputSelection = (OutputCompareOutput)i;
                    model.OutputSelectionLogic = olVals[i] == 1;
                    found = true;
                    break;
                }
            }
            // With no match, the selection becomes None and OutputSelectionLogic keeps its
            // previous value.
            if (!found)
            {
                model.OutputSelection = OutputCompareOutput.None;
            }
        }

        /// <summary>
        /// Start position, delta and pulse count are stored as read. Pulse duration is passed
        /// through CalcPulseDuration with the channel before it is stored.
        /// </summary>
        private void LoadStartPositionDelta(OutputCompareModel model)
        {
            string commandString = model.GetCommandString("StartAbsolutePosition");
            model.StartAbsolutePosition = ToolModel.GetBestParamValueAsInteger(commandString);

            commandString = model.GetCommandString("DeltaPosition");
            model.DeltaPosition = ToolModel.GetBestParamValueAsInteger(commandString);

            commandString = model.GetCommandString("PulseDuration");
            int pulseDurationVal = ToolModel.GetBestParamValueAsInteger(commandString);
            model.PulseDuration = OutputCompareUtils.CalcPulseDuration(model, pulseDurationVal);

            commandString = model.GetCommandString("NumberOfPulses");
            model.NumberOfPulses = ToolModel.GetBestParamValueAsInteger(commandString);
        }

        /// <summary>
        /// TableFirstIndex is stored first because SetTableIndexes receives it together with the
        /// last index. This load path passes false, while live updates in ParamUpdated pass true.
        /// ConvertTablePositions is inverted: a parameter of 0 gives true, and any other value
        /// gives false.
        /// </summary>
        private void LoadTableModes(OutputCompareModel model)
        {
            string commandString = model.GetCommandString("TableSelect");
            model.TableSelect = (OutputCompareTableSelect)ToolModel.GetBestParamValueAsInteger(commandString);

            commandString = model.GetCommandString("TableFirstIndex");
            model.TableFirstIndex = ToolModel.GetBestParamValueAsInteger(commandString);
            commandString = model.GetCommandString("TableLastIndex");
            model.SetTableIndexes(model.TableFirstIndex, ToolModel.GetBestParamValueAsInteger(commandString), false);

            commandString = model.GetCommandString("AxisDirection");
            model.AxisDirection = (OutputCompareAxisDirection)ToolModel.GetBestParamValueAsInteger(commandString);

            commandString = model.GetCommandString("AxisDirection");
            model.AxisDirection = (OutputCompareAxisDirection)ToolModel.GetBestParamValueAsInteger(commandString);

            commandString = model.GetCommandString("ConvertTablePositions");
            model.ConvertTablePositions = ToolModel.GetBestParamValueAsInteger(commandString) == 0 ? true : false;

        }


        /// <summary>
        /// Only forwards to the base handler.
        /// </summary>
        public override void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            base.ChangedParamUpdated(sender, args);
        }


        /// <summary>
        /// Converts any object with Convert.ToInt64 and turns every exception into null. For
        /// example, the string "12" gives 12, and a non-numeric string gives null. Callers pass
        /// only non-null values.
        /// </summary>
        Nullable<long> GetLongValue(object obj)
        {
            Nullable<long> ret = null;
            try
            {
                ret = Convert.ToInt64(obj);
            }
            catch { }

            return ret;
        }
        /// <summary>
        /// Ignored unless this is the current page and the tool is visible. It is also ignored
        /// while ApplyChangedParams has ParamChangingByTool set, so the tool's own writes don't
        /// echo back into the models. The long conversions feed logging and the GO/OL handlers.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
            {
                return;
            }
            Nullable<long> oldVal = null;
            if (args.OldValue != null)
            {
                oldVal = GetLongValue(args.OldValue);
            }
            Nullable<long> newVal = null;
            if (args.NewValue != null)
            {
                newVal = GetLongValue(args.NewValue);
            }
            log.Debug($"ParamUpdated '{args.Name}[{args.Index}]'  '{oldVal}'->'{newVal}'");
            OutputCompareModel model = null;
            string name;
            if ((name = args.Name) != null)
            {
                switch (name)
                {
                    case "OC":
                        // Indexes up to 20 belong to Model1 and higher ones to Model2. For
                        // example, 20 goes to Model1 and 21 to Model2. Each setting has a pair of
                        // enum constants, one per channel, sharing a case.
                        model = args.Index <= 20 ? Model.Model1 : Model.Model2;
                        switch (args.Index)
                        {
                            case (int)OutputCompareParams.ModeOC:
                            case (int)OutputCompareParams.ModeOC2:
                                // Any new mode other than 0 or -1 starts output compare on that
                                // channel. The (int) unboxing casts in these cases need NewValue
                                // to be a boxed int; any other boxed type throws
                                // InvalidCastException.
                                model.ModeStatus = (OutputCompareModeStatus)args.NewValue;
                                Enum.IsDefined(typeof(OutputCompareMode), args.NewValue);
                                if((int)args.NewValue != 0 && (int)args.NewValue != -1)
                                    model.StartOutputCompare();

                                break;
                            case (int)OutputCompareParams.StartAbsolutePosition:
                            case (int)OutputCompareParams.StartAbsolutePosition2:
                                model.StartAbsolutePosition = (int)args.NewValue;
                                break;
                            case (int)OutputCompareParams.DeltaPosition:
                            case (int)OutputCompareParams.DeltaPosition2:
                                model.DeltaPosition = (int)args.NewValue;
                                break;
                            case (int)OutputCompareParams.PulseDuration:
                            case (int)OutputCompareParams.PulseDuration2:
                                model.PulseDuration = (int)args.NewValue;
                                break;
                            case (int)OutputCompareParams.NumberOfPulses:
                            case (int)OutputCompareParams.NumberOfPulses2:
                                model.NumberOfPulses = (int)args.NewValue;
                                break;
                            case (int)OutputCompareParams.SensorSelectionItem:
                            case (int)OutputCompareParams.SensorSelectionItem2:
                                model.SensorSelectionItem = model.GetSensorSelection((int)args.NewValue);
                                break;

                            case (int)OutputCompareParams.TableSelect:
                            case (int)OutputCompareParams.TableSelect2:
                                model.TableSelect = (OutputCompareTableSelect)args.NewValue;
                                break;
                            case (int)OutputCompareParams.TableFirstIndex:
                            case (int)OutputCompareParams.TableFirstIndex2:
                                model.TableFirstIndex = (int)args.NewValue;
                                break;
                            case (int)OutputCompareParams.TableLastIndex:
                            case (int)OutputCompareParams.TableLastIndex2:
                                // A changed last index is applied together with the channel's
                                // current first index, with true marking this as a live update.
                                model.SetTableIndexes(model.TableFirstIndex, (int)args.NewValue, true);
                                break;
                            case (int)OutputCompareParams.AxisDirection:
                            case (int)OutputCompareParams.AxisDirection2:
                                model.AxisDirection = (OutputCompareAxisDirection)args.NewValue;
                                break;
                            case (int)OutputCompareParams.ConvertTablePositions:
                            case (int)OutputCompareParams.ConvertTablePositions2:
                                // Uses the same inversion as LoadTableModes: 0 means convert.
                                model.ConvertTablePositions = (int)args.NewValue == 0;
                                break;
                            case (int)OutputCompareParams.PulsesGenerated:
                            case (int)OutputCompareParams.PulsesGenerated2:
                                model.PulsesGenerated = (int)args.NewValue;
                                break;
                        }
                        break;
                    // Of the ZZ indexes, only PulsePresent is handled; it sets the page-level
                    // Mode.
                    case "ZZ":
                        if ((OutputCompareParams)args.Index == OutputCompareParams.PulsePresent)
                        {
                            Model.Mode = (int)args.NewValue;
                        }

                        break;
                    // GV updates go to Model1 and GW updates to Model2.
                    case "GV":
                    case "GW":
                        SetVirtualArrayValue(args.Name, args.Index, args.NewValue);
                        break;
                    case "GO":
                        UpdtaeOutputSelection(args.Index, oldVal, newVal);
                        break;
                    // A change to any ZI or OL index re-reads the logic flag of both channels,
                    // whichever index changed.
                    case "ZI":
                    case "OL":
                        UpdateOutputLogic(args.Index, oldVal, newVal);
                        break;
                }
            }
        }

        private void UpdateOutputLogic(int indx, long? oldVal, long? newVal)
        {
            UpdtaeOutputLogicFromTargetModel(Model.Model1);
            UpdtaeOutputLogicFromTargetModel(Model.Model2);
        }

        /// <summary>
        /// A null new value is ignored. Otherwise, if it equals Model1's non-null GO value, the
        /// changed index becomes Model1's output selection and its logic is re-read. Model2 is
        /// tried only when Model1 doesn't match. For example, if GO[14] becomes 7 and Model1's GO
        /// value is 7, Model1 selects output 14.
        /// </summary>
        private void UpdtaeOutputSelection(int indx, long? oldVal, long? newVal)
        {
            if (newVal.HasValue)
            {
                var go1Val = OutputCompareUtils.GetGOValue(Model.Model1);
                var go2Val = OutputCompareUtils.GetGOValue(Model.Model2);

                if (go1Val == newVal.GetValueOrDefault() && go1Val != null)
                {
                    Model.Model1.OutputSelection = (OutputCompareOutput)indx;
                    UpdtaeOutputLogicFromTargetModel(Model.Model1);
                }
                else if (go2Val == newVal.GetValueOrDefault() && go2Val != null)
                {
                    Model.Model2.OutputSelection = (OutputCompareOutput)indx;
                    UpdtaeOutputLogicFromTargetModel(Model.Model2);
                }
            }
        }

        /// <summary>
        /// Looks up the OL command for the channel's current output selection; only a value of 1
        /// sets the logic true. Any exception is swallowed, leaving the flag unchanged.
        /// </summary>
        private void UpdtaeOutputLogicFromTargetModel(OutputCompareModel model)
        {
            try
            {
                var commandStr = OutputCompareUtils.GetOLCmd(model.OutputSelection);
                int value = model.GetIntegerValueOfParamByFullName(commandStr, true);
                model.OutputSelectionLogic = value == 1 ? true : false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any name other than GV selects Model2.
        /// </summary>
        private void SetVirtualArrayValue(string name, int indx, object val)
        {
            OutputCompareModel model = name == "GV" ? Model.Model1 : Model.Model2;
            if (model != null)
            {
                OutputCompareUtils.SetVirtualArrayValue(model, name, indx, (int)val);
            }
        }


        /// <summary>
        /// Sets ParamChangingByTool first so that ParamUpdated ignores the echoes of these writes.
        /// With a connected drive, every name in ParamsNames that has a pending value in
        /// ChangedParams is sent, failed sends are counted, and then both channels download their
        /// table data. Without a connection, nothing is sent and HasFailedParam ends false. The
        /// return value is true when any send failed.
        /// </summary>
        public override bool ApplyChangedParams() 
        {
            ToolModel.ParamChangingByTool = true;
            
            SingleAxisTargetModel drive = ToolModel.SelectedTarget as SingleAxisTargetModel;

            ClearFailedParams();

            int failedCout = 0;
            if (drive != null && drive.Connected)
            {
                foreach (string parName in ParamsNames)
                {
                    if (parName != "OC[1]") // skip not  a param.
                    {
                        object newValue = null;
                        if (ToolModel != null)
                        {
                            if(ToolModel.ChangedParams.GetValueByFullName(parName, ref newValue))
                            {
                                log.Debug($"ApplyChangedParams '{parName}'={newValue}");
                                if (!ToolModel.SendParamCheckErr(parName, newValue, false))
                                {
                                    failedCout++;
                                }
                            }
                        }
                    }
                }

                Model.Model1.DownloadTableData();
                Model.Model2.DownloadTableData();
            }
            HasFailedParam = failedCout > 0;

            OnApplyEnded();
            ToolModel.ParamChangingByTool = false;

            // Apply stays disabled after every attempt, successful or not, until a GV/GW edit or a
            // communication event sets the flag again.
            _canApplay = false;
            return HasFailedParam;
        }


        /// <summary>
        /// Acts only when the sender is an OutputCompareModel and the property is Mode. It rebuilds
        /// the property names, combines both channels into one run-mode value and records that
        /// value under the sending channel's Mode command.
        /// </summary>
        private void Model_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            var model = sender as OutputCompareModel;
            if (model != null && e.PropertyName == "Mode")
            {
                SetPropertyNames();
                string commandString = model.GetCommandString("Mode");
                int modeVal = OutputCompareUtils.GetRunModeValue(Model.Model1, Model.Model2);
                Model_ParameterChanged(commandString, modeVal);
            }
        }

        /// <summary>
        /// Every change is recorded through SafelyUpdateParamByFullName. The pattern matches GV[n]
        /// or GW[n] anywhere in the name, so "GV[12]" re-enables apply while "OC[3]" does not.
        /// </summary>
        private void Model_ParameterChanged(string changedParamName, object value)
        {
            SafelyUpdateParamByFullName(changedParamName, value);

            Match match = Regex.Match(changedParamName, @"G[VW]\[\d+\]");
            if(match.Success)
            {
                _canApplay = true;
            }
        }

        /// <summary>
        /// Builds a fresh list on each call so repeated calls don't accumulate names.
        /// </summary>
        private void SetPropertyNames()
        {
            PropertyNames = new List<String>();

            PropertyNames.AddRange(Model.GetPropertyNames());
        }

        /// <summary>
        /// Apply is re-enabled only when the event concerns the currently selected target and that
        /// target is connected. The UI event and the command refresh happen for every event.
        /// </summary>
        void SelectedTarget_CommunicationEvent(CommunicationEventData data)
        {
            if (data.TargetModel == ToolModel.SelectedTarget && data.TargetModel.Connected)
            {
                _canApplay = true;
            }
            Core.Base.Prism.Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Publish(ToolModel);
            UpdateCommandsUI();
        }

        /// <summary>
        /// Re-queries CanExecute on all five commands, so none of them may be null.
        /// </summary>
        private void UpdateCommandsUI()
        {
            this.cmdSaveTable.RaiseCanExecute();
            this.cmdLoadTable.RaiseCanExecute();

            this.cmdLoadTableFromDrive.RaiseCanExecute();
            this.cmdDownloadTableToDrive.RaiseCanExecute();
            this.cmdInvertTable.RaiseCanExecute();
        }

        /// <summary>
        /// Passes the new tool model to both channels so their parameter lookups use it. This is
        /// skipped if the page model or either channel is missing.
        /// </summary>
        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            if(Model != null && Model.Model1 != null && Model.Model2 != null)
            {
                Model.Model1.ToolModel = ToolModel;
                Model.Model2.ToolModel = ToolModel;

            }

        }
        /// <summary>
        /// Reports the active channel's invalid properties, falling back to the base when
        /// ActiveOutputCompareNumber is neither 0 nor 1. Reading it also updates Model.ActiveModel
        /// through GetActiveModel.
        /// </summary>
        public override Dictionary<string, string> InvalidProperties {
            get 
            {
                var model = GetActiveModel();
                if (model != null)
                    return model.InvalidProperties;
                else
                    return base.InvalidProperties;

            }
        }

        /// <summary>
        /// After the base handling, refreshes the commands so their enabled states match the new
        /// target.
        /// </summary>
        protected override void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            base.ToolModel_SelectedTargetChanged(sender, eventArgs);

            UpdateCommandsUI();

        }
        /// <summary>
        /// Explicit interface members that forward to the base ToolModel and HasFailedParam.
        /// </summary>
        ParametersToolModelWithPages IOutputCompareVM.ToolModel { get => base.ToolModel; set => base.ToolModel = value; }
        bool IOutputCompareVM.HasFailedParam { get => base.HasFailedParam; set => base.HasFailedParam = value; }

        /// <summary>
        /// Requires an active channel in table mode, a selected and connected drive, and
        /// _canApplay. For example, straight after an apply this is false until a GV/GW edit or a
        /// communication event, even when everything else holds. The &amp;&amp; chain stops early,
        /// so SelectedDrive is read only for a channel in table mode.
        /// </summary>
        public override bool CanApply
        {
           get
            {
                var model = GetActiveModel();
                
                return model!= null && model.IsTableMode && ToolModel.SelectedDrive != null &&
                         ToolModel.SelectedDrive.Connected && _canApplay;
            }
        }

    }
}
