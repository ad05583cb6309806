/*
 * Mirrors drive parameters of the selected single-axis target into a ControlParametersModel and
 * sends edits made in that model back through the tool model. Tool-model visibility changes,
 * target selection changes and communication events all lead to GetDriveData on the UI dispatcher.
 * GetDriveData reloads gantry state, scheduling, feed-forward and fine-tuning values, then
 * rebuilds the velocity, position and scheduling filter property lists. Live parameter updates
 * from the target arrive in ParamUpdated and are marshalled to the UI thread. The flags
 * _loadingDefaults, Model.ParamChangingByLoading and Model.UpdatingFilterType stop loads and
 * default writes from setting off further writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Tuner.Model.CurrentPageModel;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System.ComponentModel;
using SyreLio.Core.WPF;
using SyreLio.Tools.Model;
using SyreLio.Tuner.Model.Velocity_Position;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AdvancedFilters;
using Microsoft.Practices.Prism.Events;
using SyreLio.Tuner.A.AC;
using System.Collections.ObjectModel;
using SyreLio.Tuner.A;
using SyreLio.Communication.Base;
using System.Windows.Input;
using SyreLio.Settings.Model;
using SyreLio.Tuner.A.AB;
using SyreLio.Recorder.Action;
using FilterType = SyreLio.Tuner.A.AB.FilterType;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// View model for the control parameters page; it owns the model event wiring and the
    /// ValueChangedEvent handlers of every filter property item it creates.
    /// </summary>
    public class ControlParametersVM : ValidationViewModelBase
    {
        #region Fields


        private delegate void ParameterDelegate(object sender, ParameterChangedEventArgs args);
        private delegate void WaitGetDriveDataDelegate(UpdateSource source);

        private int GS16SelectedIndex;
        private int GS17SelectedIndex;
        private int GS18SelectedIndex;
        /// <summary>
        /// True only while default values are being written. During that time
        /// Model_ParameterChanged still forwards each value but skips the coupled KV resend.
        /// </summary>
        private bool _loadingDefaults = false;
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(SyreLio.Tuner.Model.TunerPageModel));
        #endregion

        #region Properties

        /// <summary>
        /// Passed by reference, together with SchedulingIndexes, to the ParametersVMHelper fill,
        /// load and update calls, so the helper can read and replace it between calls.
        /// </summary>
        private VelocityDesignScheduling _schedulingIndexesMethod;
        private ObservableCollection<ComboBoxItem> _schedulingIndexes;
        public ObservableCollection<ComboBoxItem> SchedulingIndexes
        {
            get
            {
                return _schedulingIndexes;
            }
            set
            {
                _schedulingIndexes = value;
                OnPropertyChanged("SchedulingIndexes", true);
            }
        }

        private bool _filtersDisabled;
        public bool FiltersDisabled
        {
            get
            {
                return _filtersDisabled;
            }
            set
            {
                _filtersDisabled = value;
                OnPropertyChanged("FiltersDisabled", true);
            }
        }

        /// <summary>
        /// Computed on each read, so nothing announces a change by itself; the constructor,
        /// GetDriveData and CommunicationEventHandler raise "IsConnected" explicitly.
        /// </summary>
        public bool IsConnected
        {
            get
            {
                return ToolModel != null && ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected;
            }
        }

        private ControlParametersToolModel _toolModel;
        /// <summary>
        /// The setter casts with 'as', so a tool model of any other type leaves _toolModel null and
        /// attaches no handlers. The old model's handlers are detached first so it stops calling
        /// into this instance.
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                if (_toolModel != value)
                {
                    if (_toolModel != null)
                    {
                        _toolModel.VisibleChanged -= ToolModel_VisibleChanged;
                        _toolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
                    }

                    _toolModel = value as ControlParametersToolModel;

                    if (_toolModel != null)
                    {
                        _toolModel.VisibleChanged += ToolModel_VisibleChanged;
                        _toolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                    }

                    OnPropertyChanged("ToolModel", true);
                }
            }
        }

        private ControlParametersModel _model;
        /// <summary>
        /// Old model events are removed before the swap and new ones added after it, because
        /// RegisterModelEvents and UnRegisterModelEvents act on the _model field.
        /// </summary>
        public ControlParametersModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    if (_model != null)
                    {
                        UnRegisterModelEvents();
                    }

                    _model = value;

                    if (_model != null)
                    {
                        RegisterModelEvents();
                    }

                    OnPropertyChanged("Model", true);
                }
            }
        }

        /// <summary>
        /// Reads Model without a null check. Example: connected, scheduling not Off and
        /// SelectedScheduling2.Index 0 gives false. Because the value is computed, it is announced
        /// by hand after GS[2] updates, scheduling index changes, full loads and non-connect
        /// communication events.
        /// </summary>
        public bool IsControllerTuningEnabled
        {
            get
            {
                return IsConnected && (Model.SelectedScheduling == VelocityDesignScheduling.Off || Model.SelectedScheduling2.Index != 0);
            }
        }

        private bool _isGantryMaster;
        public bool IsGantryMaster
        {
            get
            {
                return _isGantryMaster;
            }
            set
            {
                // Work runs only on a real change, so repeated UpdateIsGantry calls with the same
                // result do not reload gantry data.
                if (_isGantryMaster != value)
                {
                    _isGantryMaster = value;
                    if (_isGantryMaster)
                    {
                        // Model events are detached while gantry design data loads, so values set
                        // during the load do not reach Model_ParameterChanged and get sent back to
                        // the drive.
                        UnRegisterModelEvents();
                        ParametersVMHelper.LoadGantryDesignData(_model, _toolModel, FilterTypeChanged, PropItem_ValueChangedEvent,FilterType_IsParentExpandedChanged);
                        RegisterModelEvents();
                    }
                    else
                    {
                        // When gantry master turns off and tab 3 is selected, the selection moves
                        // back to tab 0.
                        if (this.SelectedTabIndex == 3)
                        {
                            this.SelectedTabIndex = 0;
                        }
                    }

                    OnPropertyChanged("IsGantryMaster", true);
                }
            }
        }

        private int _selectedTabIndex;
        public int SelectedTabIndex
        {
            get
            {
                return _selectedTabIndex;
            }
            set
            {
                _selectedTabIndex = value;
                OnPropertyChanged("SelectedTabIndex", true);
            }
        }

        #endregion

        #region Ctor

        /// <summary>
        /// Model is assigned through its setter so its events get registered. The communication
        /// subscription is delivered on the UI thread, and ToolModel is not set here.
        /// </summary>
        public ControlParametersVM()
            : base()
        {
            SchedulingIndexes = new ObservableCollection<ComboBoxItem>();
            Model = new ControlParametersModel();
            OnPropertyChanged("IsConnected", true);
            SyreLio.Core.Base.Prism.Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(CommunicationEventHandler, ThreadOption.UIThread);
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Moves the SelectedTargetChanged subscription from the old tool model in the args to the
        /// current ToolModel.
        /// </summary>
        private void TunerBaseVM_ToolModelChangedEvent(object sender, ToolModelChangedArgs args)
        {
            if (args != null && args.OldModel != null)
            {
                args.OldModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
            }
            if (ToolModel != null)
            {
                ToolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
            }
        }

        /// <summary>
        /// Requires a non-null _model. Each call must pair with UnRegisterModelEvents, otherwise
        /// the handlers would be attached twice and every event would be handled twice.
        /// </summary>
        private void RegisterModelEvents()
        {
            _model.ParameterChanged += Model_ParameterChanged;
            _model.SelectedSchedulingChangedEvent += Model_SelectedSchedulingChangedEvent;
            _model.SelectedSchedulingIndexChangedEvent += Model_SelectedSchedulingIndexChangedEvent;
        }

        private void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
            _model.SelectedSchedulingChangedEvent -= Model_SelectedSchedulingChangedEvent;
            _model.SelectedSchedulingIndexChangedEvent -= Model_SelectedSchedulingIndexChangedEvent;
        }

        /// <summary>
        /// May be raised off the UI thread; Dispatcher.Invoke runs the body synchronously on the UI
        /// thread, so the caller waits. An MO update recomputes FiltersDisabled, and a ZI update at
        /// index 10 or 11 recomputes gantry state before the helper processes the parameter. The
        /// helper runs for every parameter.
        /// </summary>
        private void ParamUpdated(Object sender, ParameterChangedEventArgs args)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(()=>
                {
                    //handle filters disabled changed
                    if (args.Name == "MO")
                    {
                        UpdateFiltersDisabled();
                    }
                    else if (args.Name == "ZI")
                    {
                        if (args.Index == 10 || args.Index == 11)
                        {
                            UpdateIsGantry();
                        }
                    }
                    ParametersVMHelper.ParamUpdated(_model, _toolModel, args,SchedulingIndexes,ref _schedulingIndexesMethod);
                    //handle controller scheduling changed
                    if (args.FullName == "GS[2]")
                    {
                        OnPropertyChanged("IsControllerTuningEnabled", true);
                    }

                }));
        }

        /// <summary>
        /// The drive counts as gantry master only when ZI[10] is 3 and ZI[11] is 0. Example:
        /// ZI[10]=3 with ZI[11]=1, or ZI[10]=2, gives false.
        /// </summary>
        private void UpdateIsGantry()
        {
            int info = _toolModel.GetBestParamValueAsInteger("ZI[10]");
            if (info == 3)
            {
                int pending = _toolModel.GetBestParamValueAsInteger("ZI[11]");
                if (pending == 0)
                {
                    this.IsGantryMaster = true;
                    return;
                }
            }
            this.IsGantryMaster = false;
        }

        private bool _updatingSchedulingMethod;
        /// <summary>
        /// Refills the scheduling index list for the new scheduling mode first, then reloads
        /// fine-tuning values that depend on it.
        /// </summary>
        private void Model_SelectedSchedulingChangedEvent(object sender, EventArgs e)
        {
            _updatingSchedulingMethod = true;
            FillIndexesBySelectedSchedulingMode();
            LoadFineTuningParams();
            _updatingSchedulingMethod = false;
        }

        /// <summary>
        /// Resyncs the selected scheduling index from the current scheduling mode and
        /// SelectedScheduling2.Index, reloads fine tuning, and refreshes the tuning-enabled state.
        /// </summary>
        private void Model_SelectedSchedulingIndexChangedEvent(object sender, EventArgs e)
        {
            ParametersVMHelper.UpdateSelectedIndexByScheduling(_model, _schedulingIndexes,Model.SelectedScheduling,Model.SelectedScheduling2.Index);

            ParametersVMHelper.LoadFineTuningParams(_model, _toolModel);
            OnPropertyChanged("IsControllerTuningEnabled", true);
        }

        private void Model_ParameterChanged(string changedParamName, object value)
        {
            // Forwarding happens before the _loadingDefaults check, so default values still reach
            // the tool model; only the coupled KV resend is skipped while defaults load.
            _toolModel.SafelyUpdateParamByFullName(changedParamName, value, true);
            if (_loadingDefaults)
            {
                return;
            }
            string changedParamFullName = changedParamName;

            //handle NCONT coupled with NL
            if (changedParamName.IndexOf("[") > 0)
            {

                // Example: "NL[3]" trims to "NL[3" and splits into "NL" and "3", so the helper
                // receives ("NL", 3). A non-numeric index makes Convert.ToInt32 throw.
                string paramToUpdateNoName = changedParamFullName.Trim(new char[] { ']' });
                string[] stSplitName = paramToUpdateNoName.Split(new char[] { '[' });
                int keyIndex = FiltersHelper.GetKvIndexToUpdateByChangedParam(stSplitName[0],Convert.ToInt32(stSplitName[1]),_toolModel);
                // A positive KV index means a coupled KV parameter; it is resent with its current
                // best value, not with a new one.
                if (keyIndex > 0)
                {
                    string parName = string.Format("KV[{0}]", keyIndex);
                    _toolModel.SendParamCheckErr(parName, _toolModel.GetBestParamValueAsInteger(parName), true);
                }

            }
        }

        /// <summary>
        /// Moves the ParamUpdated subscription from the old target's parameter container to the new
        /// one. Targets that are not SingleAxisTargetModel become null and are skipped. Any
        /// exception is logged and not rethrown.
        /// </summary>
        private void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            try
            {
                SingleAxisTargetModel oldTarget = eventArgs.OldTarget as SingleAxisTargetModel;
                SingleAxisTargetModel newTarget = eventArgs.NewTarget as SingleAxisTargetModel;

                if (oldTarget != null)
                {
                    oldTarget.UpToDateParamsContainer.ParameterUpdatedEvent -= ParamUpdated;
                }
                if (newTarget != null)
                {
                    newTarget.UpToDateParamsContainer.ParameterUpdatedEvent += ParamUpdated;
                    // Data is reloaded for the new target only while the page is visible and
                    // enabled; otherwise it waits for a later visibility or connection event.
                    if (_toolModel.Visible && _toolModel.IsEnabled)
                    {
                        WaitGetDriveData(UpdateSource.SelectedTargetChanged);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Error("Exception when dispatching SelectedTargetChanged", ex);
            }
        }
        /// <summary>
        /// Visible and enabled triggers a full reload. Visible but not enabled fills only the
        /// velocity filter list, and only when it is empty. A hidden page does nothing.
        /// </summary>
        private void ToolModel_VisibleChanged(object sender, EventArgs e)
        {
            if (_toolModel.Visible && _toolModel.IsEnabled)
            {

                WaitGetDriveData(UpdateSource.VisibilityChanged);
            }
            else
            {
                if(_toolModel.Visible && this.Model.VelocityFiltersList.Count==0)
                    FiltersHelper.SetVelocityFilters(this.Model.VelocityFiltersList, _toolModel);
            }
        }

        /// <summary>
        /// Handles events only for the currently selected target. A connect triggers a full reload
        /// when visible, without the IsEnabled check used elsewhere; any other event type only
        /// refreshes the connection-dependent properties.
        /// </summary>
        private void CommunicationEventHandler(CommunicationEventData data)
        {
            if (data.TargetModel != null && data.TargetModel == ToolModel.SelectedTarget)
            {
                if (data.CommunicationEventType == CommunicationEventType.Connect)
                {
                    if (_toolModel.Visible)
                    {
                        WaitGetDriveData(UpdateSource.TargetConnection);
                    }
                }
                else
                {
                    if (_toolModel.Visible)
                    {
                        OnPropertyChanged("IsConnected", true);
                        OnPropertyChanged("IsControllerTuningEnabled", true);
                    }
                }
            }
        }
        #endregion

        #region Scheduling Indexes

        private void FillIndexesBySelectedSchedulingMode()
        {
            ParametersVMHelper.FillIndexesBySelectedSchedulingMode(_model, _toolModel, SchedulingIndexes, ref _schedulingIndexesMethod, true, false);
        }
        #endregion

        #region Filters

        /// <summary>
        /// Assigned through the property so bound views are notified.
        /// </summary>
        private void UpdateFiltersDisabled()
        {
            FiltersDisabled = ParametersVMHelper.GetFiltersDisabled(_toolModel);
        }

        private void LoadFineTuningParams()
        {
            ParametersVMHelper.LoadFineTuningParams(_model, _toolModel);
        }

        #endregion

        #region GetDriveData
        /// <summary>
        /// Runs the load synchronously on the UI dispatcher with a wait cursor shown, then clears
        /// the override so the normal cursor returns.
        /// </summary>
        private void WaitGetDriveData(UpdateSource source)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(()=>
                {
                    Mouse.OverrideCursor = Cursors.Wait;
                    GetDriveData(source);
                    Mouse.OverrideCursor = null;
            }));
        }

        /// <summary>
        /// Order matters. ParamChangingByLoading is raised first so filter-type handlers fired
        /// during the rebuild skip writing defaults to the drive. Gantry state is settled before
        /// filters are rebuilt, and the tuning-enabled state is announced last, after all values
        /// are in place.
        /// </summary>
        private void GetDriveData(UpdateSource source)
        {
            OnPropertyChanged("IsConnected", true);
            Model.ParamChangingByLoading = true;

            UpdateIsGantry();
            ParametersVMHelper.LoadGS2Param(_model, _toolModel, _schedulingIndexes,ref _schedulingIndexesMethod, true, false);
            ParametersVMHelper.LoadFFParams(_model, _toolModel);
            LoadFineTuningParams();
            RefreshFilters();

            Model.ParamChangingByLoading = false;
            //handle controller scheduling changed
            OnPropertyChanged("IsControllerTuningEnabled",true);
        }

        /// <summary>
        /// Each list is copied with ToList before removing, because removing from an
        /// ObservableCollection while enumerating it throws. Handlers are detached so removed items
        /// no longer call back into this instance, then the helper rebuilds the lists with fresh
        /// handlers.
        /// </summary>
        private void RefreshFilters()
        {
            this.Model.VelocityFiltersList.ToList().ForEach(p =>
            {
                p.ValueChangedEvent -= Velocity_ValueChangedEvent;
                p.ValueChangedEvent -= PropItem_ValueChangedEvent;
                this.Model.VelocityFiltersList.Remove(p);
            });


            this.Model.PositionFiltersList.ToList().ForEach(p =>
            {
                p.ValueChangedEvent -= Position_ValueChangedEvent;
                p.ValueChangedEvent -= PropItem_ValueChangedEvent;
                this.Model.PositionFiltersList.Remove(p);
            });

            this.Model.SchedulingFiltersList.ToList().ForEach(p =>
            {
                p.ValueChangedEvent -= SchedulingMethodProp_ValueChangedEvent;
                p.ValueChangedEvent -= SchedulingPropItem_ValueChangedEvent;
                p.ValueChangedEvent -= IndexItem_ValueChangedEvent;
                this.Model.SchedulingFiltersList.Remove(p);
            });

            ParametersVMHelper.SetFiltersTypes(_model, _toolModel, true, Velocity_ValueChangedEvent, Position_ValueChangedEvent, Scheduling_FilerTypeValueChangedEvent, FilterType_IsParentExpandedChanged);
        }

        /// <summary>
        /// Stores each category's expanded state in the tool model by CategoryID; the indexer adds
        /// a new key or overwrites an existing one.
        /// </summary>
        private void FilterType_IsParentExpandedChanged(object sender, EventArgs e)
        {
            IPropItem prop = sender as IPropItem;
            if (prop != null)
            {
                _toolModel.CategoriesExpandState[prop.CategoryID] = prop.IsParentExpanded;
            }
        }

        /// <summary>
        /// Velocity and position filter-type changes share one overload and differ only in the list
        /// passed.
        /// </summary>
        void Velocity_ValueChangedEvent(object sender, EventArgs e)
        {
            FilterTypeChanged(sender as PropItem<FilterType>, this.Model.VelocityFiltersList);
        }

        void Position_ValueChangedEvent(object sender, EventArgs e)
        {
            FilterTypeChanged(sender as PropItem<FilterType>, this.Model.PositionFiltersList);
        }

        /// <summary>
        /// Gantry filter items route here, and senders that are not PropItem&lt;FilterType&gt; are
        /// ignored.
        /// </summary>
        private void FilterTypeChanged(object sender, EventArgs e)
        {
            if (sender == null || !(sender is PropItem<FilterType>))
                return;
            FilterTypeChanged(sender as PropItem<FilterType>, _model.GantryFiltersList);
        }

        private void FilterTypeChanged(PropItem<FilterType> prop, ObservableCollection<IPropItem> filtersList)
        {
            if (prop == null)
            {
                return;
            }

            int kvIndex;
            // All digits in the name are joined, so "KV[12]" gives 12. A name with no digits fails
            // TryParse, and then only UpdateFilterType runs.
            string digits = new string(prop.Name.Where(cs => char.IsNumber(cs)).ToArray());
            if (int.TryParse(digits, out kvIndex))
            {
                // Defaults are written only for user changes, not while GetDriveData is loading,
                // so loaded drive values are not overwritten.
                if (!Model.ParamChangingByLoading)
                {
                    SetVelocityPositionParamsDefaultValues(prop.CategoryID, prop.Value, kvIndex);
                }
ParametersVMHelper.FilterTypeChanged(prop, filtersList,kvIndex,_toolModel,PropItem_ValueChangedEvent);
            }
            this.Model.UpdateFilterType(prop);
        }

        /// <summary>
        /// Writes the filter type's default values to consecutive KV entries starting four below
        /// the given index. Example: index 12 with three defaults writes KV[8], KV[9] and KV[10]. A
        /// filter type with no defaults entry writes nothing, and the finally block always clears
        /// the flag.
        /// </summary>
        private void SetVelocityPositionParamsDefaultValues(string categoryID, FilterType filterType, int index)
        {
            _loadingDefaults = true;
            try
            {
                int start = index - 4;
                if (_toolModel.VelocityPositionData.DefaultParameters.ContainsKey(filterType))
                {
                    foreach (float defaultValue in _toolModel.VelocityPositionData.DefaultParameters[filterType])
                    {
                        this.Model.OnModelPropertyChanged(categoryID, string.Format("KV[{0}]", start), defaultValue);
                        start += 1;
                    }
                }
            }
            finally
            {
                _loadingDefaults = false;
            }
        }

        /// <summary>
        /// Only float-valued items update the model; items of other types are ignored.
        /// </summary>
        private void PropItem_ValueChangedEvent(object sender, EventArgs e)
        {
            IPropItem prop = sender as IPropItem;
            if (prop != null && prop is PropItem<float>)
            {
                this.Model.UpdateFilterValue(prop as PropItem<float>);
            }
        }

        private void SchedulingMethodProp_ValueChangedEvent(object sender, EventArgs e)
        {
            ParametersVMHelper.SchedulingMethodProp_ValueChangedEvent(_model, _toolModel, sender as PropItem<ListItemModel>, false, IndexItem_ValueChangedEvent,true);
        }

        /// <summary>
        /// Rebuilds the Int32 scheduling items of the changed index's category. Old items are
        /// detached and removed, the helper adds new ones, and the first item in that category
        /// displayed as Scheduling supplies the method; First throws if there is none.
        /// </summary>
        private void IndexItem_ValueChangedEvent(object sender, EventArgs e)
        {
            PropItem<ListItemModel> indexProp = sender as PropItem<ListItemModel>;
            if (indexProp == null)
                return;

            // first remove scheduling props
            this.Model.SchedulingFiltersList.ToList().ForEach(prop =>
                {
                    if (prop.CategoryID == indexProp.CategoryID && prop.Type == EPropertyType.Int32)
                    {
                        prop.ValueChangedEvent -= SchedulingPropItem_ValueChangedEvent;
                        this.Model.SchedulingFiltersList.Remove(prop);
                    }
                });

            //now add scheduling props with new values
            FiltersHelper.OnIndexChanged(indexProp, this.Model.SchedulingFiltersList,_toolModel, false);

            VelocityDesignScheduling schedulingMethod = (VelocityDesignScheduling)this.Model.SchedulingFiltersList.ToList().Where(p => p.CategoryID == indexProp.CategoryID && p.DisplayName == SyreLio.Tuner.Model.Properties.Resources.Scheduling).First().GetValue();

            // set readonly all except first if scheduling is zero
            this.Model.SchedulingFiltersList.ToList().Where(p => p.CategoryID == indexProp.CategoryID && p.Type == EPropertyType.Int32).ToList().ForEach(p =>
                {
                    // With index value 0 every Int32 item of the category becomes read-only; the
                    // value handler is attached in every case.
                    if (((int)indexProp.Value.Value) == 0)
                    {
                        p.IsReadOnly = true;
                    }
                    p.ValueChangedEvent += SchedulingPropItem_ValueChangedEvent;
                });

            //Fix points
            if (!Model.UpdatingFilterType && indexProp.Value != null)
            {
                int schedulingIndex = (int)indexProp.GetValue();
                if (schedulingMethod == VelocityDesignScheduling.LegacyInternal)
                {
                    int index = FiltersHelper.GetGSIndex(indexProp.CategoryID);
                    string gsName = string.Format("GS[{0}]", index);
                    this.Model.OnModelPropertyChanged(indexProp.CategoryID, gsName, schedulingIndex);
                }
                ParametersVMHelper.UpdateSelectedIndexByScheduling(_model, _schedulingIndexes, schedulingMethod, schedulingIndex);
            }
        }

        private void SchedulingPropItem_ValueChangedEvent(object sender, EventArgs e)
        {
            ParametersVMHelper.SchedulingPropItem_ValueChangedEvent(_model, _toolModel, sender as IPropItem);
        }

        /// <summary>
        /// Expects a PropItem&lt;FilterType&gt; sender and dereferences it. UpdatingFilterType
        /// stays set for the whole call, so IndexItem_ValueChangedEvent skips its GS write, and the
        /// finally block always clears it.
        /// </summary>
        private void Scheduling_FilerTypeValueChangedEvent(object sender, EventArgs e)
        {
            PropItem<FilterType> filterProp = sender as PropItem<FilterType>;
            Model.UpdatingFilterType = true;
            try
            {
                if (!Model.ParamChangingByLoading)
                {
                    SetSchedulingParamsDefaultValues(filterProp);
                }

                // None removes every non-filter-type item whose Category string matches, detaching
                // all three scheduling handlers; any other type has the helper add or update the
                // items.
                if (filterProp.Value == FilterType.None)
                {
                    ObservableCollection<IPropItem> toLook = this.Model.SchedulingFiltersList;
                    toLook.ToList().Where(prop => string.Equals(prop.Category, filterProp.Category) && !(prop is PropItem<FilterType>)).ToList().ForEach(p =>
                        {
                            p.ValueChangedEvent -= SchedulingMethodProp_ValueChangedEvent;
                            p.ValueChangedEvent -= SchedulingPropItem_ValueChangedEvent;
                            p.ValueChangedEvent -= IndexItem_ValueChangedEvent;
                            toLook.Remove(p);
                        });
                }
                else
                {
                    ParametersVMHelper.AddOrUpdateSchedulingProp(_model,_toolModel,filterProp, SchedulingMethodProp_ValueChangedEvent, IndexItem_ValueChangedEvent,true);
                }

                this.Model.UpdateFilterType(filterProp);
            }
            finally
            {
                Model.UpdatingFilterType = false;
            }
        }

        /// <summary>
        /// Each default value fills a block of 63 consecutive KG entries. Example: start 100 with
        /// defaults d0 and d1 sets KG[100..162] to d0 and KG[163..225] to d1. A filter type with no
        /// defaults writes nothing.
        /// </summary>
        private void SetSchedulingParamsDefaultValues(PropItem<FilterType> filterProp)
        {
            _loadingDefaults = true;
            try
            {
                int start = FiltersHelper.GetStartSchedParamIndexByCategory(filterProp.CategoryID);
                int filterIndex = 0;
                if (_toolModel.VelocityPositionData.DefaultParameters.ContainsKey(filterProp.Value))
                {
                    float val = 0;

                    foreach (float intValue in _toolModel.VelocityPositionData.DefaultParameters[filterProp.Value])
                    {
                        val = (float)intValue;
                        int schedMethodPropCount = 63;
                        for (int i = 0; i < schedMethodPropCount; i++)
                        {
                            this.Model.OnModelPropertyChanged(filterProp.CategoryID, string.Format("KG[{0}]", start + i), val);
                        }

                        filterIndex++;
                        start += schedMethodPropCount;
                    }
                }
            }
            finally
            {
                _loadingDefaults = false;
            }
        }

        #endregion
    }
}
