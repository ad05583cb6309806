/*
 * Keeps a tuner page's scheduling tables in step with drive parameters. There is one table of
 * scheduled Ki/Kp gains and three tables of scheduled filters: two on the velocity controller and
 * one on the position controller. Each table holds up to 63 rows built from KG parameters.
 * GetDriveData and a frequency-limit cancel first run worker_DoWork, which detaches model events,
 * reads GS ranges, sensors, filter types and scheduling methods, and rebuilds the row lists. They
 * then run worker_RunWorkerCompleted, which reattaches events, publishes the lists to the model
 * and restores the selected rows. Row selections push values into the controller models and are
 * mirrored into other tables with the same scheduling method, while edits leave through
 * Model_ParameterChanged and outside changes arrive through ParamUpdated.
 */
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Feedback;
using SyreLio.Tuner.Model.Velocity_Position;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;

namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// Uses inherited members such as ToolModel, InvalidProperties, HasInvalidParam, IsCurrentPage
    /// and RefreshCharts for parameter access, validation state and chart redraws.
    /// </summary>
    public class SchedulingPageVM : VelocityPositionBaseVM
    {
        /// <summary>
        /// First KG index after the 3 × 63 = 189 gain parameters (KG[1] to KG[189]);
        /// UpdateParameterInController treats indices from here on as filter parameters.
        /// </summary>
        private const int VEL_FIRST_PARAM_INDEX     = 190;

        //Variables for the freqlimiter
        #region FreqLimiter Variables
        private List<FilterRow> _pipFilter;
        /// <summary>
        /// Working row lists are cleared and refilled in place by LoadFilterRows. The model
        /// receives a new ObservableCollection built from them, so later changes to these lists
        /// reach bindings only when that collection is replaced again.
        /// </summary>
        private List<FilterRow> _velFirstFilter;
        private List<FilterRow> _velSecondFilter;
        private List<FilterRow> _posFirstFilter;
        /// <summary>
        /// Sensor IDs found in CA[41] to CA[44] by FindSensor, in slot order; UpdateSensorsInModel
        /// publishes them to the model.
        /// </summary>
        private List<SensorID> _sensorsList;
        private BackgroundWorker worker;
        private List<object> pIPSelectedItems;

        public List<object> PIPSelectedItems
        {
            get { return pIPSelectedItems; }
            set { pIPSelectedItems = value; }
        }
        private List<object> velFirstFilterSelectedItems;

        public List<object> VelFirstFilterSelectedItems
        {
            get { return velFirstFilterSelectedItems; }
            set { velFirstFilterSelectedItems = value; }
        }
        private List<object> velSecondFilterSelectedItems;

        public List<object> VelSecondFilterSelectedItems
        {
            get { return velSecondFilterSelectedItems; }
            set { velSecondFilterSelectedItems = value; }
        }
        private List<object> posFilterSelectedItems;

        public List<object> PosFilterSelectedItems
        {
            get { return posFilterSelectedItems; }
            set { posFilterSelectedItems = value; }
        }
        #endregion

        /// <summary>
        /// Same object that the Model property returns, typed as SchedulingPageModel so that the
        /// page-specific tables, selections and scheduling methods are reachable.
        /// </summary>
        private SchedulingPageModel _model;
        private int _selectedTabIndex;
        private VelocityDesignScheduling _currentScheduling;
        private bool _parametersEnabled;
        /// <summary>
        /// Set only while the base class handles VelocityControllerAndPlantChanged; during that
        /// time worker_DoWork skips reading GS values and sensors.
        /// </summary>
        private bool loadingFromFile;
        /// <summary>
        /// Reentrancy guard: while true, UpdateSelectedRowByScheduling returns at once, so
        /// selections assigned by code do not cascade into further row syncing or chart redraws.
        /// </summary>
        private bool updatingSelectedRowByScheduling;

        public override VelocityPositionBaseModel Model
        {
            get 
            {
                return _model; 
            }
            set 
            {
                // Handlers move from the old model to the new one, so a replaced model no longer
                // calls into this view model. A value that is not a SchedulingPageModel becomes
                // null through the as cast, and then no handlers are attached.
                if (_model != null)
                {
                    UnregisterModelEvents();
                }

                _model = value as SchedulingPageModel;
                this.RaisePropertyChanged("Model");

                if (_model != null)
                {
                    RegisterModelEvents();
                }
            }
        }

        /// <summary>
        /// Возвращает или задает текущую вкладку.
        /// Нумерация: 0 - PIP, 1 - First Vel, 2 - Second Vel, 3 - First Pos.
        /// </summary>
        public int SelectedTabIndex
        {
            get { return _selectedTabIndex; }
            set
            {
                // UpdateCurrentScheduling runs only on a real tab change; it also re-sends the
                // tab's selected row to the design data and redraws the charts.
                if (SelectedTabIndex != value)
                {
                    _selectedTabIndex = value;
                    RaisePropertyChanged("SelectedTabIndex");

                    UpdateCurrentScheduling();
                }
            }
        }

        /// <summary>
        /// Возвращает текущий тип контроллера для выбранной вкладки в контроллере.
        /// </summary>
        public VelocityDesignScheduling CurrentScheduling
        {
            get { return _currentScheduling; }
            // Raises a change notification only when the value differs; it is set by
            // UpdateCurrentScheduling and by ParamUpdated when the shown tab's scheduling method
            // changes.
            private set 
            {
                if (_currentScheduling != value)
                {
                    _currentScheduling = value;
                    this.RaisePropertyChanged("CurrentScheduling");
                }
            }
        }

        /// <summary>
        /// Включенны ли кнопки с параметрами фильтров.
        /// True - кнопки включены, False - отключены.
        /// </summary>
        public bool ParametersEnabled
        {
            get { return _parametersEnabled; }
            // Raises PropertyChanged on every assignment, even when the value is the same.
            set 
            {
                _parametersEnabled = value;
                RaisePropertyChanged("ParametersEnabled");
            }
        }

        /// <summary>
        /// Конструктор.
        /// </summary>
        public SchedulingPageVM()
        {
            _pipFilter = new List<FilterRow>();
            _velFirstFilter = new List<FilterRow>();
            _velSecondFilter = new List<FilterRow>();
            _posFirstFilter = new List<FilterRow>();
            _sensorsList = new List<SensorID>();

            pIPSelectedItems = new List<object>();
            velFirstFilterSelectedItems = new List<object>();
            velSecondFilterSelectedItems = new List<object>();
            posFilterSelectedItems = new List<object>();

            // The model is assigned to the field directly, not through the Model setter, so no
            // model event handlers are attached here; worker_RunWorkerCompleted attaches them
            // after the first read.
            this._model = new SchedulingPageModel();
            TunerPageID = TunerPageModelID.Scheduling;

            // Includes the four table names that ListRebuild and LoadFilterRows use as keys in
            // InvalidProperties.
            PropertyNames = new List<string>()
            {
                "LowBoundaries",
                "HighBoundaries",
                "LowSpeedRange",
                "HighSpeedRange",
                "SettlingControllerTime",
                "PIPFilter",
                "VelFirstFilter",
                "VelSecondFilter",
                "PosFirstFilter",
                "FilterUpTable",
                "FilterDownTable",
                "PositionErrorGain"
            };
        }

        public override void OnPageEnter()
        {
            // The recorder is made visible before the base enter logic runs; OnPageExit hides it
            // again before its base call.
            Model.RecorderModel.Visible = true;

            base.OnPageEnter();
        }

        public override void OnPageExit()
        {
            this.Model.RecorderModel.Visible = false;

            base.OnPageExit();
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            // The page model gets the new tool model before the base handler runs.
            this.Model.ToolModel = this.TunerToolModel;

            base.OnToolModelChange(oldValue);
        }

        public override void GetDriveData(UpdateSource source)
        {
            // The two worker_ methods run synchronously and in this order: the first detaches
            // model events and reloads the data, the second reattaches events and publishes the
            // data. Calling only the first would leave the model's events detached.
            base.GetDriveData(source);
            worker_DoWork();
            worker_RunWorkerCompleted();
        }

        /// <summary>
        /// Инициализация после чтения из драйвера.
        /// </summary>
        private void worker_RunWorkerCompleted()
        {
            // Handlers are attached before the selections below are restored, so any row-changed
            // events raised by those assignments reach the row handlers.
            RegisterModelEvents();

            //fill filter lists from model again to check if rows was changed
            //save selected rows to restore selection after repopulate
            int PIPindex = -1, vel1Index = -1, vel2Index = -1, posIndex = -1;
            // Only RowIndex values are saved, because the collections are replaced below with rows
            // from the rebuilt lists; -1 marks a table with no selection.
            if (_model.SelectedPIPRow != null)
                PIPindex = _model.SelectedPIPRow.RowIndex;
            if (_model.SelectedVel1Row != null)
                vel1Index = _model.SelectedVel1Row.RowIndex;
            if (_model.SelectedVel2Row != null)
                vel2Index = _model.SelectedVel2Row.RowIndex;
            if (_model.SelectedPosRow != null)
                posIndex = _model.SelectedPosRow.RowIndex;

            // Each table gets a fresh ObservableCollection from its working list, and ListRebuild
            // then drops that table's name from InvalidProperties and recomputes HasInvalidParam.
            _model.PIPFilter = new ObservableCollection<FilterRow>(_pipFilter);
            ListRebuild("PIPFilter");
            _model.VelFirstFilter = new ObservableCollection<FilterRow>(_velFirstFilter);
            ListRebuild("VelFirstFilter");
            _model.VelSecondFilter = new ObservableCollection<FilterRow>(_velSecondFilter);
            ListRebuild("VelSecondFilter");
            _model.PosFirstFilter = new ObservableCollection<FilterRow>(_posFirstFilter);
            ListRebuild("PosFirstFilter");
            // Sensors are published here because worker_DoWork calls FindSensor with updateModel
            // set to false.
            UpdateSensorsInModel();

            //!!!sure that union properties are reflected after listRebuild()
            updatingSelectedRowByScheduling = true;
            // With the guard set, restoring one table's selection does not move the selections of
            // other tables; finally clears the guard even if an assignment throws.
            try
            {
                //set selected row in dataGrid from model.SelectedROW
                //to restore selection after refilling of rows
                if (PIPindex != -1)
                    if (_pipFilter.Count(r => r.RowIndex == PIPindex) > 0)
                        _model.SelectedPIPRow = _pipFilter.FirstOrDefault(r => r.RowIndex == PIPindex);
                // A saved index that no longer exists is skipped. After a switch to PosCommand
                // only rows 61 to 63 remain, so a saved row 5 leads to no assignment.
                if (vel1Index != -1)
                    if (_velFirstFilter.Count(r => r.RowIndex == vel1Index) > 0)
                        _model.SelectedVel1Row = _velFirstFilter.FirstOrDefault(r => r.RowIndex == vel1Index);
                if (vel2Index != -1)
                    if (_velSecondFilter.Count(r => r.RowIndex == vel2Index) > 0)
                        _model.SelectedVel2Row = _velSecondFilter.First(r => r.RowIndex == vel2Index);
                if (posIndex != -1)
                    if (_posFirstFilter.Count(r => r.RowIndex == posIndex) > 0)
                        _model.SelectedPosRow = _posFirstFilter.FirstOrDefault(r => r.RowIndex == posIndex);
            }
            finally
            {
                updatingSelectedRowByScheduling = false;
            }
            worker = null;
        }

        private void worker_DoWork()
        {
            // Detached so that events raised by the model assignments below cannot reach
            // Model_ParameterChanged or the row handlers.
            UnregisterModelEvents();

            // While a controller-and-plant change is being handled, the GS values and sensors
            // already in the model are kept and only the filter lists are rebuilt.
            if (!loadingFromFile)
            {
                _model.LowSpeedRange = ToolModel.GetBestParamValueAsInteger("GS[1]");
                _model.FilterUpTable = ToolModel.GetBestParamValueAsInteger("GS[4]");
                _model.FilterDownTable = ToolModel.GetBestParamValueAsInteger("GS[5]");
                Version fwVersion = null;
                if (ToolModel.SelectedTarget is SingleAxisTargetModel)
                {
                    fwVersion = (ToolModel.SelectedTarget as SingleAxisTargetModel).FirmwareMainVersion;
                }
                // From firmware NotationConventions.MaximumSpeedFirmwareVersion onward the high
                // speed range is read directly from GS[13]. Otherwise it is GS[6] times the low
                // range, which is why LowSpeedRange is set first: GS[1] = 1000 and GS[6] = 4 give
                // 4000. A target that is not a SingleAxisTargetModel leaves fwVersion null and
                // takes the multiplier path.
                if ((fwVersion != null) && (fwVersion >= NotationConventions.MaximumSpeedFirmwareVersion))
                {
                    _model.HighSpeedRange = ToolModel.GetBestParamValueAsInteger("GS[13]");
                }
                else
                {
                    _model.HighSpeedRange = ToolModel.GetBestParamValueAsInteger("GS[6]") * _model.LowSpeedRange;
                }
                // IsByCommand is true only when GS[7] is 0.
                _model.IsByCommand = ToolModel.GetBestParamValueAsInteger("GS[7]") == 0;
                _model.PositionErrorGain = ToolModel.GetBestParamValueAsInteger("GS[10]");
                _model.SettlingControllerTime = ToolModel.GetBestParamValueAsInteger("GS[11]");
                _model.LowBoundaries = ToolModel.GetBestParamValueAsInteger("GS[19]");
                _model.HighBoundaries = ToolModel.GetBestParamValueAsInteger("GS[20]");

                // false because worker_RunWorkerCompleted publishes the sensor list after this
                // method returns.
                FindSensor(false);
            }

            // Runs whether or not loadingFromFile is set, so the tables are always reloaded.
            FillFiltersLists();
        }

        protected override void VelocityControllerAndPlantChanged(object sender, EventArgs e)
        {
            // try/finally clears the flag even when the base handler throws, so later reads are
            // not skipped.
            loadingFromFile = true;

            try
            {
                base.VelocityControllerAndPlantChanged(sender, e);
            }
            finally
            {
                loadingFromFile = false;
            }
        }

        private void RegisterModelEvents()
        {
            // Must stay balanced with UnregisterModelEvents; two calls without an unregister in
            // between subscribe each handler twice.
            _model.ParameterChanged += Model_ParameterChanged;
            _model.PIPRowChangedEvent += PIPRowChanged;
            _model.Vel1RowChangedEvent += Vel1RowChanged;
            _model.Vel2RowChangedEvent += Vel2RowChanged;
            _model.PosRowChangedEvent += PosRowChanged;

            _model.CancelFrequencyLimitChanged += CancelFrequencyLimitationChanged;
        }

        private void UnregisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
            _model.PIPRowChangedEvent -= PIPRowChanged;
            _model.Vel1RowChangedEvent -= Vel1RowChanged;
            _model.Vel2RowChangedEvent -= Vel2RowChanged;
            _model.PosRowChangedEvent -= PosRowChanged;

            _model.CancelFrequencyLimitChanged -= CancelFrequencyLimitationChanged;
        }

        private void ListRebuild(object sender)
        {
            // sender is the table name string, for example "PIPFilter". Removing it clears that
            // table's invalid mark, and then HasInvalidParam is recomputed from the marks that
            // remain.
            if (InvalidProperties.Count > 0)
                InvalidProperties.Remove(sender.ToString());

            //Валидация.
            if (InvalidParamsCount() > 0)
                HasInvalidParam = true;
            else
                HasInvalidParam = false;
        }

        /// <summary>
        /// Записывает в фильтр указанного типа значения параметров из строки.
        /// </summary>
        /// <param name="filter">Фильтр.</param>
        /// <param name="row">Строка.</param>
        private void FillFilterClass(FilterClass filter, FilterRow row)
        {
            // Params[0] to Params[3] receive the row's four values in order; a null row leaves the
            // filter unchanged.
            if (row != null)
            {
                filter.Params[0] = row.FirstParam;
                filter.Params[1] = row.SecondParam;
                filter.Params[2] = row.ThirdParam;
                filter.Params[3] = row.FourthParam;
            }
        }

        private void PIPRowChanged(object sender, EventArgs args)
        {
            // With no selected gain row there is nothing to apply.
            if (_model.SelectedPIPRow == null)
            {
                return;
            }

            // With Manual scheduling the row index becomes the Scheduling value of both
            // controllers. Otherwise the row is applied as gains: FirstParam to velocity Ki,
            // SecondParam to velocity Kp and ThirdParam to position Kp. This matches the KG[n],
            // KG[63+n] and KG[126+n] columns that LoadFilterRows builds for the gain table.
            if (Model.SelectedScheduling == VelocityDesignScheduling.Manual)
            {
                Model.VelocityController.Scheduling = _model.SelectedPIPRow.RowIndex;
                Model.PositionController.Scheduling = _model.SelectedPIPRow.RowIndex;
            }
            else
            {
                Model.VelocityController.Kp = _model.SelectedPIPRow.SecondParam;
                (Model.VelocityController as BaseExtendedController).Ki = _model.SelectedPIPRow.FirstParam;

                Model.PositionController.Kp = _model.SelectedPIPRow.ThirdParam;
            }

            // Passes the gain table's own scheduling method, so other tables using the same method
            // follow this row.
            UpdateSelectedRowByScheduling(_model.SelectedScheduling, _model.SelectedPIPRow.RowIndex);
        }

        private void Vel1RowChanged(object sender, EventArgs args)
        {
            if (_model.SelectedVel1Row != null)
            {
                // The first velocity table feeds velocity filter slot 4, the second table slot 5
                // and the position table position filter slot 2; these are the same slots
                // UpdateParameterInController refreshes.
                FillFilterClass(Model.VelocityController.Filters[4],
                    _model.SelectedVel1Row);
                UpdateSelectedRowByScheduling(_model.FirstVelScheduling, _model.SelectedVel1Row.RowIndex);
            }
        }

        private void Vel2RowChanged(object sender, EventArgs args)
        {
            if (_model.SelectedVel2Row != null)
            {
                FillFilterClass(Model.VelocityController.Filters[5],
                    _model.SelectedVel2Row);
                UpdateSelectedRowByScheduling(_model.SecondVelScheduling, _model.SelectedVel2Row.RowIndex);
            }
        }

        private void PosRowChanged(object sender, EventArgs args)
        {
            if (_model.SelectedPosRow != null)
            {
                FillFilterClass(Model.PositionController.Filters[2], 
                    _model.SelectedPosRow);
                UpdateSelectedRowByScheduling(_model.FirstPosScheduling, _model.SelectedPosRow.RowIndex);
            }
        }

        private void CancelFrequencyLimitationChanged(object sender, EventArgs args)
        {
            // Reloads only while this page is the current page.
            if (IsCurrentPage)
            {
                worker_DoWork();
                worker_RunWorkerCompleted();
            }
        }

        /// <summary>
        /// Обновляет выбранную строку в таблице фильтров.
        /// </summary>
        /// <param name="scheduling">Тип контроллера, для которого была изменена коммутация.</param>
        /// <param name="rowIndex">Метод коммутации.</param>
        private void UpdateSelectedRowByScheduling(VelocityDesignScheduling scheduling, int rowIndex)
        {
            // Returns before doing anything, including the chart redraw, so selections set inside
            // this method or during restore in worker_RunWorkerCompleted do not recurse.
            if (updatingSelectedRowByScheduling)
                return;

            // Manual rows are not linked across tables; only the charts are redrawn.
            if (scheduling == VelocityDesignScheduling.Manual)
            {
                RefreshCharts(true);
                return;
            }

            updatingSelectedRowByScheduling = true;
            try
            {
                // Every table scheduled by the same method moves to the row with the same
                // RowIndex; the calling table already matches and is skipped by the index check.
                // For example, with the gain table and the first velocity table both BySpeed,
                // selecting gain row 10 selects row 10 of the first velocity table. If no row has
                // that index, FirstOrDefault sets the selection to null.
                if (_model.SelectedScheduling == scheduling)
                {
                    if (_model.SelectedPIPRow == null || _model.SelectedPIPRow.RowIndex != rowIndex)
                    {
                        _model.SelectedPIPRow = _model.PIPFilter.FirstOrDefault(r => r.RowIndex == rowIndex);
                    }
                }
                if (_model.FirstVelScheduling == scheduling)
                {
                    if (_model.SelectedVel1Row == null || _model.SelectedVel1Row.RowIndex != rowIndex)
                    {
                        _model.SelectedVel1Row = _model.VelFirstFilter.FirstOrDefault(r => r.RowIndex == rowIndex);
                    }
                }
                if (_model.SecondVelScheduling == scheduling)
                {
                    if (_model.SelectedVel2Row == null || _model.SelectedVel2Row.RowIndex != rowIndex)
                    {
                        _model.SelectedVel2Row = _model.VelSecondFilter.FirstOrDefault(r => r.RowIndex == rowIndex);
                    }
                }
                if (_model.FirstPosScheduling == scheduling)
                {
                    if (_model.SelectedPosRow == null || _model.SelectedPosRow.RowIndex != rowIndex)
                    {
                        _model.SelectedPosRow = _model.PosFirstFilter.FirstOrDefault(r => r.RowIndex == rowIndex);
                    }
                }
            }
            finally
            {
                updatingSelectedRowByScheduling = false;
                // Charts are redrawn once after all tables are synced, and also when a setter
                // throws.
                RefreshCharts(true);
            }
        }

        #region FreqLimiter

        /// <summary>
        /// Получение данных из драйвера.
        /// </summary>
        private void FillFiltersLists()
        {
            // Each filter type is read from the parameter named for its category and cast directly
            // to FilterType.
            int paramValue = ToolModel.GetBestParamValueAsInteger(FiltersHelper.ParamNameByCategoryID("FirstScheduledFilter", ToolModel));
            _model.FirstVelFilter = (FilterType)paramValue;
            paramValue = ToolModel.GetBestParamValueAsInteger(FiltersHelper.ParamNameByCategoryID("SecondScheduledFilter", ToolModel));
            _model.SecondVelFilter = (FilterType)paramValue;
            paramValue = ToolModel.GetBestParamValueAsInteger(FiltersHelper.ParamNameByCategoryID("PosGainScheduledFilter", ToolModel));
            _model.FirstPosFilter = (FilterType)paramValue;
            
            // GS[2] holds the gain table's method, and GS[16], GS[17] and GS[18] hold those of the
            // three filter tables; ParamUpdated watches the same indices.
            _model.SelectedScheduling = FiltersHelper.GetSchedulingMethod(ToolModel.GetBestParamValueAsInteger("GS[2]"));
            _model.FirstVelScheduling = FiltersHelper.GetSchedulingMethod(ToolModel.GetBestParamValueAsInteger("GS[16]"));
            _model.SecondVelScheduling = FiltersHelper.GetSchedulingMethod(ToolModel.GetBestParamValueAsInteger("GS[17]"));
            _model.FirstPosScheduling = FiltersHelper.GetSchedulingMethod(ToolModel.GetBestParamValueAsInteger("GS[18]"));

            // Runs before the rows are rebuilt, so any selection it reports to the design data is
            // the one held before this reload.
            UpdateCurrentScheduling();
            // The gain table always starts at KG index 1 and has no filter type, so LoadFilterRows
            // gives it three columns unless its scheduling is Off.
            LoadFilterRows(_pipFilter, null, 1, _model.SelectedScheduling, "PIPFilter");
            LoadFilterRows(_velFirstFilter, _model.FirstVelFilter, FiltersHelper.GetStartSchedParamIndexByCategory("FirstScheduledFilter"), _model.FirstVelScheduling, "VelFirstFilter");
            LoadFilterRows(_velSecondFilter, _model.SecondVelFilter, FiltersHelper.GetStartSchedParamIndexByCategory("SecondScheduledFilter"), _model.SecondVelScheduling, "VelSecondFilter");
            LoadFilterRows(_posFirstFilter, _model.FirstPosFilter, FiltersHelper.GetStartSchedParamIndexByCategory("PosGainScheduledFilter"), _model.FirstPosScheduling, "PosFirstFilter");
        }

        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            // Ignores changes while the page is not current, while the tool is hidden, or when the
            // tool itself made the change.
            if (!IsCurrentPage || !ToolModel.Visible || ToolModel.ParamChangingByTool)
            {
                return;
            }

            // ParamChangingByLoading stays true while the model is updated below and is cleared at
            // the end.
            Model.ParamChangingByLoading = true;

            VelocityDesignScheduling scheduling;
            FilterType filterType;

            //Проверяем в каком классе команд был изменен параметр, и отмечаем его в модели.
            switch (args.Name)
            {
                // A table's scheduling method changed, so the table is reloaded, because the
                // method decides which rows exist and how RangeValue is computed; the model then
                // gets a new collection. CurrentScheduling follows only when that table's tab is
                // shown, with tabs numbered as in SelectedTabIndex.
                case "GS":
                    //Метод конутации выбранного контроллера, тип выбранного фильтра первого вектора скорости, тип выбранного фильтра второго вектора скорости и тип выбранного фильтра вектора позиции
                    if (args.Index == 2 || args.Index >= 16 && args.Index <= 18)
                    {
                        scheduling = FiltersHelper.GetSchedulingMethod(Convert.ToInt32(args.NewValue));

                        switch (args.Index)
                        {
                            case 2:
                                _model.SelectedScheduling = scheduling;
                                LoadFilterRows(_pipFilter, null, 
                                    1, 
                                    _model.SelectedScheduling, "PIPFilter");
                                _model.PIPFilter = new ObservableCollection<FilterRow>(_pipFilter);
                                if (SelectedTabIndex == 0)
                                {
                                    CurrentScheduling = scheduling;
                                }
                                break;
                            case 16:
                                _model.FirstVelScheduling = scheduling;
                                LoadFilterRows(_velFirstFilter, _model.FirstVelFilter,
                                    FiltersHelper.GetStartSchedParamIndexByCategory("FirstScheduledFilter"), 
                                    _model.FirstVelScheduling, "VelFirstFilter");
                                _model.VelFirstFilter = new ObservableCollection<FilterRow>(_velFirstFilter);
                                if (SelectedTabIndex == 1)
                                {
                                    CurrentScheduling = scheduling;
                                }
                                break;
                            case 17:
                                _model.SecondVelScheduling = scheduling;
                                LoadFilterRows(_velSecondFilter, _model.SecondVelFilter,
                                    FiltersHelper.GetStartSchedParamIndexByCategory("SecondScheduledFilter"), 
                                    _model.SecondVelScheduling, "VelSecondFilter");
                                _model.VelSecondFilter = new ObservableCollection<FilterRow>(_velSecondFilter);
                                if (SelectedTabIndex == 2)
                                {
                                    CurrentScheduling = scheduling;
                                }
                                break;
                            case 18:
                                _model.FirstPosScheduling = scheduling;
                                LoadFilterRows(_posFirstFilter, _model.FirstPosFilter, FiltersHelper.GetStartSchedParamIndexByCategory("PosGainScheduledFilter"), _model.FirstPosScheduling, "PosFirstFilter");
                                _model.PosFirstFilter = new ObservableCollection<FilterRow>(_posFirstFilter);
                                if (SelectedTabIndex == 3)
                                {
                                    CurrentScheduling = scheduling;
                                }
                                break;
                        }
                    }
                    break;

                case "KV":
                    // KV[25], KV[30] and KV[35] carry the filter types of the three filter tables;
                    // only the model's type changes here, and the rows are not rebuilt.
                    if (args.Index == 25 || args.Index == 30 || args.Index == 35)
                    {
                        filterType = (FilterType)Convert.ToInt32(args.NewValue);

                        switch (args.Index)
                        {
                            case 25:
                                _model.FirstVelFilter = filterType;
                                break;
                            case 30:
                                _model.SecondVelFilter = filterType;
                                break;
                            case 35:
                                _model.FirstPosFilter = filterType;
                                break;
                        }
                    }
                    break;

                case "CA":
                    // CA[41] to CA[44] are the four slots FindSensor reads, and here it also
                    // publishes the result to the model.
                    if (args.Index > 40 && args.Index < 45)
                    {
                        FindSensor();
                    }
                    break;

                case "WS":
                    // Recomputes only the first-column maximum of the three filter tables; the
                    // gain table is not touched.
                    if (args.Index == 28)
                    {
                        UpdateParamsMaxValue(_model.VelFirstFilter, _model.FirstVelFilter);
                        UpdateParamsMaxValue(_model.VelSecondFilter, _model.SecondVelFilter);
                        UpdateParamsMaxValue(_model.PosFirstFilter, _model.FirstPosFilter);
                    }
                    break;

                case "KG":
                    //Получаем перемнную для поиска по классу.
                    int paramNameIndexForSearch = 1;
                    List<FilterRow> rowCollection;
                    // A KG index is assigned to a table by comparing it with each category's start
                    // index in turn, so this relies on FirstScheduledFilter <
                    // SecondScheduledFilter < PosGainScheduledFilter. Anything below the first
                    // start belongs to the gain table, which starts at 1.
                    if (args.Index < FiltersHelper.GetStartSchedParamIndexByCategory("FirstScheduledFilter"))
                    {
                        rowCollection = _pipFilter;
                    }
                    else if (args.Index < FiltersHelper.GetStartSchedParamIndexByCategory("SecondScheduledFilter"))
                    {
                        rowCollection = _velFirstFilter;
                        paramNameIndexForSearch = FiltersHelper.GetStartSchedParamIndexByCategory("FirstScheduledFilter");
                    }
                    else if (args.Index < FiltersHelper.GetStartSchedParamIndexByCategory("PosGainScheduledFilter"))
                    {
                        rowCollection = _velSecondFilter;
                        paramNameIndexForSearch = FiltersHelper.GetStartSchedParamIndexByCategory("SecondScheduledFilter");
                    }
                    else
                    {
                        rowCollection = _posFirstFilter;
                        paramNameIndexForSearch = FiltersHelper.GetStartSchedParamIndexByCategory("PosGainScheduledFilter");
                    }

                    // The offset into the table picks the column: 0–62 first, 63–125 second,
                    // 126–188 third, 189–251 fourth, and larger offsets are ignored. For example,
                    // KG[70] in the gain table gives 69, the second column, and matches the row
                    // whose SecondCommand is "KG[70]". A parameter with no loaded row, as under
                    // PosCommand, is ignored.
                    int searchIndex = args.Index - paramNameIndexForSearch;
                    if (searchIndex < 63)
                    {
                        FilterRow row = rowCollection.FirstOrDefault(x => x.FirstCommand == args.FullName);
                        if (row != null)
                        {
                            // The value is read again from the tool instead of being taken from
                            // args.NewValue.
                            row.FirstParam = ToolModel.GetBestParamValueAsFloat(args.FullName);
                        }
                    }
                    else if (searchIndex < 63 * 2)
                    {
                        FilterRow row = rowCollection.FirstOrDefault(x => x.SecondCommand == args.FullName);
                        if (row != null)
                        {
                            row.SecondParam = ToolModel.GetBestParamValueAsFloat(args.FullName);
                        }
                    }
                    else if (searchIndex < 63 * 3)
                    {
                        FilterRow row = rowCollection.FirstOrDefault(x => x.ThirdCommand == args.FullName);
                        if (row != null)
                        {
                            row.ThirdParam = ToolModel.GetBestParamValueAsFloat(args.FullName);
                        }
                    }
                    else if (searchIndex < 63 * 4)
                    {
                        FilterRow row = rowCollection.FirstOrDefault(x => x.FourthCommand == args.FullName);
                        if (row != null)
                        {
                            row.FourthParam = ToolModel.GetBestParamValueAsFloat(args.FullName);
                        }
                    }
                    break;
            }

            Model.ParamChangingByLoading = false;
        }

        private void LoadFilterRows(List<FilterRow> filterCollection, FilterType? filterType, 
            int StartIndex, VelocityDesignScheduling selectedScheduling, string propertyName)
        {
            // Column count: a filter table uses GetParamsCount for its type, and the gain table
            // (null type) uses 3 unless scheduling is Off. Otherwise the count stays 0 and rows
            // carry only their index.
            int filterParamsNumber = 0;
            if (filterType != null)
            {
                filterParamsNumber = FiltersHelper.GetParamsCount(filterType.Value);
            }
            else if (selectedScheduling != VelocityDesignScheduling.Off)
            {
                filterParamsNumber = 3;
            }

            // This table's invalid mark is dropped because its rows are about to be rebuilt;
            // HasInvalidParam is then recomputed from the remaining marks.
            if (HasInvalidParam)
            {
                InvalidProperties.Remove(propertyName);
            }
            //Валидация.
            HasInvalidParam = InvalidParamsCount() > 0;

            filterCollection.Clear();

            float dumpFactor;
            // Cycle time and damping factor are read once and feed the maximum value of every row
            // and column.
            float cycleTime = FiltersHelper.GetCycleTimeForParamRange(ToolModel, out dumpFactor);

            int index = StartIndex;
            // PosCommand keeps only the last three positions: index starts at StartIndex + 60, so
            // the loop up to StartIndex + 63 makes rows 61, 62 and 63. Every other method produces
            // rows 1 to 63.
            if (selectedScheduling == VelocityDesignScheduling.PosCommand)
            {
                index += 60;
            }
            for (int i = StartIndex + 63; index < i; index++)
            {
                FilterRow row = new FilterRow();

                // RowIndex is 1-based within the table: with StartIndex 1, index 1 gives row 1 and
                // index 63 gives row 63.
                row.RowIndex = index + 1 - StartIndex;

                if (filterParamsNumber > 0)
                {
                    // A row's four columns are 63 parameters apart: for index n they are KG[n],
                    // KG[n+63], KG[n+126] and KG[n+189], the same spacing ParamUpdated uses to
                    // find the column.
                    row.FirstCommand = "KG[" + index + "]";
                    row.FirstParam = ToolModel.GetBestParamValueAsFloat(row.FirstCommand);
                    row.FirstParamMinValue = FiltersHelper.GetParamMinValue(filterType, 1, ToolModel.SelectedDrive);
                    row.FirstParamMaxValue = FiltersHelper.GetParamMaxValue(filterType, 1, cycleTime, dumpFactor);
                }
                if (filterParamsNumber > 1)
                {
                    row.SecondCommand = "KG[" + (63 + index) + "]";
                    row.SecondParam = ToolModel.GetBestParamValueAsFloat(row.SecondCommand);
                    row.SecondParamMinValue = FiltersHelper.GetParamMinValue(filterType, 2, ToolModel.SelectedDrive);
                    row.SecondParamMaxValue = FiltersHelper.GetParamMaxValue(filterType, 2, cycleTime, dumpFactor);
                }
                if (filterParamsNumber > 2)
                {
                    row.ThirdCommand = "KG[" + (63 * 2 + index) + "]";
                    row.ThirdParam = ToolModel.GetBestParamValueAsFloat(row.ThirdCommand);
                    row.ThirdParamMinValue = FiltersHelper.GetParamMinValue(filterType, 3, ToolModel.SelectedDrive);
                    row.ThirdParamMaxValue = FiltersHelper.GetParamMaxValue(filterType, 3, cycleTime, dumpFactor);
                }
                if (filterParamsNumber > 3)
                {
                    row.FourthCommand = "KG[" + (63 * 3 + index) + "]";
                    row.FourthParam = ToolModel.GetBestParamValueAsFloat(row.FourthCommand);
                    row.FourthParamMinValue = FiltersHelper.GetParamMinValue(filterType, 4, ToolModel.SelectedDrive);
                    row.FourthParamMaxValue = FiltersHelper.GetParamMaxValue(filterType, 4, cycleTime, dumpFactor);
                }


                // Edits made in a row go through the same handler as model parameter changes.
                row.ParameterChangedEvent += Model_ParameterChanged;
                filterCollection.Add(row);
            }

            // Post-processing by method: PosCommand rows get resource labels, and ByPosition and
            // BySpeed rows get a RangeValue from the GS range values. Other methods leave the rows
            // as loaded.
            switch (selectedScheduling)
            {
                case VelocityDesignScheduling.PosCommand:
                    //correcting index names for anxiously slowly filter - therefore IndexText
                    index = 0;
                    while ( index < filterCollection.Count)
                    {
                        switch (filterCollection[index].RowIndex)
                        {
                            case 61:
                                filterCollection[index].IndexText = Properties.Resources.IndexText61;
                                break;
                            case 62:
                                filterCollection[index].IndexText = Properties.Resources.IndexText62;
                                break;
                            case 63:
                                filterCollection[index].IndexText = Properties.Resources.IndexText63;
                                break;
                        }
                        index++;
                    }
                    break;
                case VelocityDesignScheduling.ByPosition:
                    double minCulc, maxCulc;
                    CulcParamsForPosRange(out minCulc, out maxCulc);
                    UpdatePosValueInFilter(filterCollection, minCulc, maxCulc);
                    break;
                case VelocityDesignScheduling.BySpeed:
                    double paramCulc, paramCulc2;
                    CulcParamsForSpeedRange(out paramCulc, out paramCulc2);
                    UpdateVelValueInFilter(filterCollection, paramCulc, paramCulc2);
                    break;
            }
        }

        private void UpdateParamsMaxValue(ObservableCollection<FilterRow> filterCollection, FilterType filterType)
        {
            float dampFactor;
            float cycleTime = FiltersHelper.GetCycleTimeForParamRange(ToolModel, out dampFactor);

            // Asks only for parameter number 1, so only FirstParamMaxValue changes; the other
            // limits keep the values LoadFilterRows set.
            float paramMaxValue = FiltersHelper.GetParamMaxValue(filterType, 1, cycleTime, dampFactor);

            foreach (FilterRow row in filterCollection)
            {
                row.FirstParamMaxValue = paramMaxValue;

                if (filterType == FilterType.DoubleNotch)
                {
                    row.FirstParamMaxValue = paramMaxValue;
                }
            }
        }

        /// <summary>
        /// Computes the two constants of a curve that maps row N to a speed as round(maxCulc /
        /// (minCulc - N)), putting row 1 at LowSpeedRange and row 63 at HighSpeedRange. Example: L
        /// = 1000 and H = 4000 give minCulc = 62.75 / 0.75 ≈ 83.67 and maxCulc = 62000 / 0.75 ≈
        /// 82667. Row 1 then gives 82667 / 82.67 = 1000 and row 63 gives 82667 / 20.67 = 4000.
        /// </summary>
        private void CulcParamsForSpeedRange(out double minCulc, out double maxCulc)
        {
            // param1 = (63 - _lowSpeedRange/_highSpeedRange)/(1-_lowSpeedRange/_highSpeedRange)
            // param2 = 62 * _lowSpeedRange/(1-_lowSpeedRange/_highSpeedRange)
            if (_model.HighSpeedRange != 0)
                minCulc = (63 - ((double)_model.LowSpeedRange / (double)_model.HighSpeedRange)) / (1 - (double)_model.LowSpeedRange / (double)_model.HighSpeedRange);
            else
                minCulc = (63 - _model.LowSpeedRange) / (1 - _model.LowSpeedRange);
            // When HighSpeedRange is 0, both expressions replace the ratio L/H with LowSpeedRange
            // itself.
            if (_model.HighSpeedRange != 0)
                maxCulc = 62 * _model.LowSpeedRange / (1 - (double)_model.LowSpeedRange / (double)_model.HighSpeedRange);
            else
                maxCulc = 62 * _model.LowSpeedRange / (1 - (double)_model.LowSpeedRange);
        }

        /// <summary>
        /// Orders the two boundaries so the row mapping works whichever of LowBoundaries and
        /// HighBoundaries is larger.
        /// </summary>
        private void CulcParamsForPosRange(out double min, out double max)
        {
            min = Math.Min(_model.LowBoundaries, _model.HighBoundaries);
            max = Math.Max(_model.LowBoundaries, _model.HighBoundaries);
        }

        /// <summary>
        /// Collects sensors from CA[41] to CA[44], in slot order, keeping values that are defined
        /// in SensorID and not 0; a sensor set in two slots appears twice.
        /// </summary>
        private void FindSensor(bool updateModel = true)
        {
            _sensorsList.Clear();

            {
                int sensorValue = ToolModel.GetBestParamValueAsInteger("CA[41]");

                if (Enum.IsDefined(typeof(SensorID), sensorValue))
                    if (sensorValue != 0)
                        _sensorsList.Add((SensorID)sensorValue);

                sensorValue = ToolModel.GetBestParamValueAsInteger("CA[42]");
                if (Enum.IsDefined(typeof(SensorID), sensorValue))
                    if (sensorValue != 0)
                        _sensorsList.Add((SensorID)sensorValue);

                sensorValue = ToolModel.GetBestParamValueAsInteger("CA[43]");
                if (Enum.IsDefined(typeof(SensorID), sensorValue))
                    if (sensorValue != 0)
                        _sensorsList.Add((SensorID)sensorValue);

                sensorValue = ToolModel.GetBestParamValueAsInteger("CA[44]");
                if (Enum.IsDefined(typeof(SensorID), sensorValue))
                    if (sensorValue != 0)
                        _sensorsList.Add((SensorID)sensorValue);
            }

            if (updateModel)
            {
                UpdateSensorsInModel();
            }
        }

        /// <summary>
        /// Keeps the current sensor if it is still in the list and not Disabled, and otherwise
        /// picks the first one found. With no sensors it selects Disabled, and the selection is set
        /// before the list is replaced.
        /// </summary>
        private void UpdateSensorsInModel()
        {
            if (_sensorsList.Count > 0)
            {
                if (_model.SelectedSensor == SensorID.Disabled || !_sensorsList.Contains(_model.SelectedSensor))
                {
                    _model.SelectedSensor = _sensorsList[0];
                }
            }
            else
            {
                _model.SelectedSensor = SensorID.Disabled;
            }

            _model.SensorsList = new ObservableCollection<SensorID>(_sensorsList);
        }

        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            if (!IsCurrentPage)
            {
                return;
            }

            // The value is handed to the base class before any local recalculation.
            SafelyUpdateParamByFullName(ChangedParamName, value);

            switch (ChangedParamName)
            {
                // Range changes recompute RangeValue only for the tables that use the matching
                // scheduling method.
                case "GS[1]":   //Low speed range
                case "GS[6]":   //High speed range
                case "GS[13]":  //Highest speed range
                    UpdateVelValues();
                    break;

                case "GS[19]":  //Lower boundary of the position error
                case "GS[20]":  //higher boundary of the position error
                    UpdatePosValues();
                    break;

                default:

                    // Every KG edit is mirrored into the controller model, and then the charts are
                    // redrawn.
                    if (ChangedParamName.StartsWith("KG["))
                    {
                        UpdateParameterInController(ChangedParamName, value);
                        RefreshCharts(true);
                    }
                    break;
            }
        }

        private void UpdateParameterInController(string ChangedParamName, object value)
        {
            // Sections follow the KG layout: 1–63 velocity Ki, 64–126 velocity Kp, 127–189
            // position Kp, then 252 (4 × 63) indices per filter table. numberInSection is the
            // 0-based row within a gain column, so 70 gives (70 - 1) % 63 = 6. Filter edits copy
            // the whole selected row into its filter slot, so an edit to an unselected row leaves
            // the controller unchanged.
            int indexInFilter = VelPosFilterUtils.ParamNameToParamIndex(ChangedParamName);
            int numberInSection = (indexInFilter - 1) % 63;

            if (indexInFilter >= 1 && indexInFilter <= 63)
            {
                Model.VelocityController.KiScheduled[numberInSection] = Convert.ToSingle(value);
                return;
            }
            if (indexInFilter >= 64 && indexInFilter <= 126)
            {
                Model.VelocityController.KpScheduled[numberInSection] = Convert.ToSingle(value);
                return;
            }
            if (indexInFilter >= 127 && indexInFilter <= 189)
            {
                Model.PositionController.KpScheduled[numberInSection] = Convert.ToSingle(value);
                return;
            }
            if (indexInFilter >= VEL_FIRST_PARAM_INDEX && indexInFilter <= 441)
            {
                FillFilterClass(Model.VelocityController.Filters[4],
                    _model.SelectedVel1Row);
                return;
            }
            if (indexInFilter >= 442 && indexInFilter <= 693)
            {
                FillFilterClass(Model.VelocityController.Filters[5],
                    _model.SelectedVel2Row);
                return;
            }
            if (indexInFilter >= 694 && indexInFilter <= 945)
            {
                FillFilterClass(Model.PositionController.Filters[2], 
                    _model.SelectedPosRow);
                return;
            }
        }

        /// <summary>
        /// Tabs are numbered as in SelectedTabIndex. The gain tab enables parameters unless its
        /// scheduling is Off, and the filter tabs unless the filter type is NoNotch. If a row is
        /// selected, it is reported to the design data with the tab's method and the charts are
        /// redrawn.
        /// </summary>
        private void UpdateCurrentScheduling()
        {
            switch (SelectedTabIndex)
            {
                case 0:
                    CurrentScheduling = _model.SelectedScheduling;
                    ParametersEnabled = _model.SelectedScheduling != VelocityDesignScheduling.Off;
                    if (_model.SelectedPIPRow != null)
                    {
                        Model.VelPosDesignData.OnSelectedRowIndexChanged(_model.SelectedPIPRow.RowIndex, CurrentScheduling);
                        RefreshCharts(true);
                    }
                    break;
                case 1:
                    CurrentScheduling = _model.FirstVelScheduling;
                    ParametersEnabled = _model.FirstVelFilter != FilterType.NoNotch;//Disable.
                    if (_model.SelectedVel1Row != null)
                    {
                        Model.VelPosDesignData.OnSelectedRowIndexChanged(_model.SelectedVel1Row.RowIndex, CurrentScheduling);
                        RefreshCharts(true);
                    }
                    break;
                case 2:
                    CurrentScheduling = _model.SecondVelScheduling;
                    ParametersEnabled = _model.SecondVelFilter != FilterType.NoNotch;//Disable.
                    if (_model.SelectedVel2Row != null)
                    {
                        Model.VelPosDesignData.OnSelectedRowIndexChanged(_model.SelectedVel2Row.RowIndex, CurrentScheduling);
                        RefreshCharts(true);
                    }
                    break;
                case 3:
                    CurrentScheduling = _model.FirstPosScheduling;
                    ParametersEnabled = _model.FirstPosFilter != FilterType.NoNotch;//Disable.
                    if (_model.SelectedPosRow != null)
                    {
                        Model.VelPosDesignData.OnSelectedRowIndexChanged(_model.SelectedPosRow.RowIndex, CurrentScheduling);
                        RefreshCharts(true);
                    }
                    break;
            }
        }

        /// <summary>
        /// Both speed constants are computed once and applied to every table scheduled BySpeed.
        /// </summary>
        private void UpdateVelValues()
        {
            double culc, culc2;
            CulcParamsForSpeedRange(out culc, out culc2);

            if (_model.SelectedScheduling == VelocityDesignScheduling.BySpeed)
            {
                UpdateVelValueInFilter(_model.PIPFilter, culc, culc2);
            }

            if (_model.FirstVelScheduling == VelocityDesignScheduling.BySpeed)
            {
                UpdateVelValueInFilter(_model.VelFirstFilter, culc, culc2);
            }

            if (_model.SecondVelScheduling == VelocityDesignScheduling.BySpeed)
            {
                UpdateVelValueInFilter(_model.VelSecondFilter, culc, culc2);
            }

            if (_model.FirstPosScheduling == VelocityDesignScheduling.BySpeed)
            {
                UpdateVelValueInFilter(_model.PosFirstFilter, culc, culc2);
            }
        }

        /// <summary>
        /// Both boundaries are ordered once and applied to every table scheduled ByPosition.
        /// </summary>
        private void UpdatePosValues()
        {
            double min, max;
            CulcParamsForPosRange(out min, out max);

            if (_model.SelectedScheduling == VelocityDesignScheduling.ByPosition)
            {
                UpdatePosValueInFilter(_model.PIPFilter, min, max);
            }

            if (_model.FirstVelScheduling == VelocityDesignScheduling.ByPosition)
            {
                UpdatePosValueInFilter(_model.VelFirstFilter, min, max);
            }

            if (_model.SecondVelScheduling == VelocityDesignScheduling.ByPosition)
            {
                UpdatePosValueInFilter(_model.VelSecondFilter, min, max);
            }

            if (_model.FirstPosScheduling == VelocityDesignScheduling.ByPosition)
            {
                UpdatePosValueInFilter(_model.PosFirstFilter, min, max);
            }
        }

        /// <summary>
        /// Each row's RangeValue is rounded to a whole number; see CulcParamsForSpeedRange for the
        /// row 1 and row 63 end points.
        /// </summary>
        private void UpdateVelValueInFilter(ICollection<FilterRow> filter, double culc1, double culc2)
        {
            foreach (FilterRow row in filter)
            {
                // range = param1/(culc - N)
                // KP1[N]=culc2/(culc1 - N)
                row.RangeValue = Math.Round(culc2 / (culc1 - row.RowIndex));
            }
        }

        /// <summary>
        /// Row N takes the midpoint of the N-th of 63 equal bins between min and max. For example,
        /// min 0 and max 630 give 5 for row 1 and 625 for row 63.
        /// </summary>
        private void UpdatePosValueInFilter(ICollection<FilterRow> filter, double min, double max)
        {
            foreach (FilterRow row in filter)
            {
                // KP2[N]=LowBoundaries+(HighBoundaries-LowBoundaries)*(N-0.5)/63
                row.RangeValue = Math.Round(min + ((max - min) * (row.RowIndex - 0.5) / 63));
            }
        }
        #endregion
    }
}
