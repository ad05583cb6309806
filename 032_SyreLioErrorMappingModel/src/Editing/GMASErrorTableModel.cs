/*
 * Editing model for a GMAS error map, made of a collection of dimension tables (each with its own
 * target axis) plus a 3D grid of cells in Table3Dimension, that turns every edit into a dirty
 * state for its owner. Cell Value changes, table parameter changes, AutoEnable and TableDimensions
 * all end in UpdateChangedParamsAndIsChanged, which sets HasChangedParams and IsChanged and raises
 * their events. Per-table events are relayed as this model's own events, and target axis names are
 * copied into Chart3DVM: tables 0 and 1 give X and Z, and the model's own target gives Y.
 * Subscriptions are manual, so callers pair
 * RegisterTableValuesChanges/UnregisterTableValuesChanges and
 * RegisterCollectionChanged/UnRegisterCollectionChanged, while AddNewGmasErrorTBL and
 * ClearGmasErrorTBL manage each table's ParameterChanged link.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;


namespace SyreLio.ErrorMapping.Model.Editing
{
    public class GMASErrorTableModel : ErrorMappingEditingModel
    {
        /// <summary>
        /// The defaults span the whole double range, and the setters below copy any new bound into
        /// every dimension table.
        /// </summary>
        private double _moduloLow = double.MinValue;
        private double _moduloHigh = double.MaxValue;
        #region Ctor
        /// <summary>
        /// Assigning TableDimensions = D1 runs its setter, which sets IsDimensionChanged back to
        /// true and marks the model changed; IsChanged is reset to false at the end so a new model
        /// starts clean, while HasChangedParams starts true and stays true.
        /// </summary>
        public GMASErrorTableModel()
        {
            IsDimensionChanged = false;
            TableDimensions = DimensionEnum.D1;
            ErrorTableModel = new BetterObservableCollection<GmasErrorDimensionTableModel>();

            // The collection handler is attached only around the first Add so the initial table
            // gets its insert, legality and property handlers; later tables get them only while
            // RegisterCollectionChanged is in effect.
            ErrorTableModel.CollectionChanged += ErrorTableModel_CollectionChanged;
            AddNewGmasErrorTBL();
            ErrorTableModel.CollectionChanged -= ErrorTableModel_CollectionChanged;

            Chart3DVM = new Chart3DViewModel();
            IsChanged = false;
            OnUpdatingAutoEnableFromMaestro = false;
        }
        #endregion

        #region Properties &f

        public bool IsFileExist { get; set; }

        private bool _isReset;
        public bool IsReset
        {
            get { return _isReset; }
            set
            {
                if (_isReset != value)
                {
                    _isReset = value;
                    OnPropertyChanged("IsReset");
                }
            }
        }

        private bool _isModulo;
        public bool IsModulo
        {
            get { return _isModulo; }
            set
            {
                // Unlike the other flags, IsModulo raises PropertyChanged even when the value is
                // unchanged.
                _isModulo = value;
                OnPropertyChanged("IsModulo");
            }
        }

        public double ModuloLow
        {
            get { return _moduloLow; }
            set
            {
                _moduloLow = value;
                OnPropertyChanged("ModuloLow");
                // Pushes the new bound to each table that exists now; tables added later are not
                // updated by this call.
                UpdateModuloParameters(true);
            }
        }

        public double ModuloHigh
        {
            get { return _moduloHigh; }
            set
            {
                _moduloHigh = value;
                OnPropertyChanged("ModuloHigh");
                UpdateModuloParameters(false);
            }
        }

        #region Methods


        private void UpdateModuloParameters(bool isLow)
        {
            // ErrorTableModel is null only if its setter was given null, and then the bound is
            // just stored here.
            if (ErrorTableModel != null)
            {
                if (isLow)
                {
                    foreach (var table in ErrorTableModel)
                    {
                        table.ModuloLow = ModuloLow;
                    }
                }
                else
                {
                    foreach (var table in ErrorTableModel)
                    {
                        table.ModuloHigh = ModuloHigh;
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Starts true, so the first UpdateChangedParamsAndIsChanged(true, ...) raises no
        /// HasChangedParamsChangedEvent.
        /// </summary>
        private bool _hasChangedParams = true;
        public bool HasChangedParams
        {
            get
            {
                return _hasChangedParams;
            }
            set
            {
                // Any assignment, even one that leaves the value unchanged, clears IsReset first,
                // so a reset state ends with the next edit.
                if (IsReset == true)
                {
                    IsReset = false;
                }
                if (_hasChangedParams != value)
                {
                    _hasChangedParams = value;
                    if (HasChangedParamsChangedEvent != null)
                        HasChangedParamsChangedEvent(this, new EventArgs());
                }
            }
        }
        public event EventHandler HasChangedParamsChangedEvent;


        private bool _isChanged;
        public bool IsChanged
        {
            get { return _isChanged; }
            set
            {
                if (_isChanged != value)
                {
                    _isChanged = value;
                    if (IsChanged_ChangedEvent != null)
                        IsChanged_ChangedEvent(this, new EventArgs());
                }
            }
        }
        public event EventHandler IsChanged_ChangedEvent;

        /// <summary>
        /// While this is true, AutoEnable changes are stored and announced through PropertyChanged
        /// but not counted as edits.
        /// </summary>
        public bool OnUpdatingAutoEnableFromMaestro { get; set; }
        private bool _autoEnable;
        public bool AutoEnable
        {
            get { return _autoEnable; }
            set
            {
                if (_autoEnable != value)
                {
                    _autoEnable = value;
                    OnPropertyChanged("AutoEnable");
                    if (OnUpdatingAutoEnableFromMaestro == false)
                    {
                        UpdateChangedParamsAndIsChanged(true, true);
                    }
                }
            }
        }

        private Dimension3 _table3Dimension;

        public Dimension3 Table3Dimension
        {
            get { return _table3Dimension; }
            set
            {
                // Replacing the 3D table does not move cell subscriptions, so call
                // UnregisterTableValuesChanges before the swap and RegisterTableValuesChanges
                // after it.
                if (_table3Dimension != value)
                {
                    _table3Dimension = value;
                    OnPropertyChanged("Table3Dimension");
                    if (Table3Dimension_ChangedEvent != null)
                        Table3Dimension_ChangedEvent(this, new EventArgs());
                }
            }
        }
        public event EventHandler Table3Dimension_ChangedEvent;

        private DimensionEnum? _tableDimensions;
        public DimensionEnum? TableDimensions
        {
            get
            {
                return _tableDimensions;
            }
            set
            {
                // IsDimensionChanged records whether the latest assignment changed the value: D1
                // to D2 sets it true, D2 to D2 sets it false. TableDimensionsChangedEvent
                // listeners run before PropertyChanged and before the model is marked changed.
                if (_tableDimensions != value)
                {
                    IsDimensionChanged = true;
                    _tableDimensions = value;
                    if (TableDimensionsChangedEvent != null)
                        TableDimensionsChangedEvent(this, new EventArgs());
                    OnPropertyChanged("TableDimensions");
                    UpdateChangedParamsAndIsChanged(true, true);
                }
                else
                {
                    IsDimensionChanged = false;
                }
            }
        }
        public EventHandler TableDimensionsChangedEvent;

        private BetterObservableCollection<GmasErrorDimensionTableModel> _errorTableModel;
        public BetterObservableCollection<GmasErrorDimensionTableModel> ErrorTableModel
        {
            get { return _errorTableModel; }
            set
            {
                // Swapping the collection does not move the CollectionChanged handler, which stays
                // on the collection it was attached to.
                if (_errorTableModel != value)
                {
                    _errorTableModel = value;
                    OnPropertyChanged("ErrorTableModel");
                }
            }
        }

        public EventHandler ErrorTableModel_CollectionChangedEvent;

        private Chart3DViewModel _chart3dVM;
        public Chart3DViewModel Chart3DVM
        {
            get { return _chart3dVM; }
            set
            {
                _chart3dVM = value;
                OnPropertyChanged("Chart3DVM");
            }
        }

        public bool IsDimensionChanged { get; set; }

        private TableGmasIndex _charIndexTable;
        public TableGmasIndex CharIndexTable
        {
            get { return _charIndexTable; }
            set
            {
                _charIndexTable = value;
                OnPropertyChanged("CharIndexTable");
            }
        }
        #endregion

        #region Override Proreties
        //check can add table errors
        public override bool GetCanCreateTable
        {
            get
            {
                // A null collection means no table can be built, while an empty collection passes
                // the loop and counts as legal.
                if (ErrorTableModel == null)
                    return false;

                foreach (var table in ErrorTableModel)
                {
                    if (table.ParamsLegal == false)
                        return false;
                }
                return true;
            }
        }
        #endregion

        #region Methods


        #region registration values change
        /// <summary>
        /// Keeps cell subscriptions in step when rows are added to or removed from a 2D slice. New
        /// rows get a row handler and handlers for the cells they already hold.
        /// </summary>
        private void Dimension2_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Old rows are unhooked before new ones are hooked, so a Replace that puts the same
            // row back ends with it subscribed once.
            if (e.OldItems != null)
            {
                foreach (Dimension1 item in e.OldItems)
                {
                    item.CollectionChanged -= ListDimension_CollectionChanged;
                    foreach (CellData cell in item)
                    {
                        cell.PropertyChanged -= item_PropertyChanged;
                    }
                }
            }
            if (e.NewItems != null)
            {
                foreach (Dimension1 item in e.NewItems)
                {
                    item.CollectionChanged += ListDimension_CollectionChanged;
                    // Cells already in a new row are hooked here because they were added before
                    // the row had a handler.
                    foreach (CellData cell in item)
                    {
                        cell.PropertyChanged += item_PropertyChanged;
                    }
                }
            }
        }

        private void ListDimension_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (CellData item in e.OldItems)
                {
                    item.PropertyChanged -= item_PropertyChanged;
                }
            }
            if (e.NewItems != null)
            {
                foreach (CellData item in e.NewItems)
                {
                    item.PropertyChanged += item_PropertyChanged;
                }
            }
        }

        private void item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only Value edits mark the model changed; other cell property notifications are
            // ignored.
            if (e.PropertyName == "Value")
            { UpdateChangedParamsAndIsChanged(true, true); }


        }
        /// <summary>
        /// Hooks every slice, row and cell of the current Table3Dimension; calling it twice without
        /// Unregister doubles each handler, so each Value edit would run the update twice.
        /// </summary>
        public void RegisterTableValuesChanges()
        {
            if (Table3Dimension != null)
            {
                foreach (Dimension2 dim2 in Table3Dimension)
                {
                    dim2.CollectionChanged += Dimension2_CollectionChanged;

                    foreach (Dimension1 item in dim2)
                    {
                        item.CollectionChanged += ListDimension_CollectionChanged;
                        foreach (CellData cell in item)
                        {
                            cell.PropertyChanged += item_PropertyChanged;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Walks whatever Table3Dimension is current, so it must run against the same table that
        /// was registered.
        /// </summary>
        public void UnregisterTableValuesChanges()
        {
            if (Table3Dimension != null)
            {
                foreach (Dimension2 dim2 in Table3Dimension)
                {
                    dim2.CollectionChanged -= Dimension2_CollectionChanged;

                    foreach (Dimension1 item in dim2)
                    {
                        item.CollectionChanged -= ListDimension_CollectionChanged;
                        foreach (CellData cell in item)
                        {
                            cell.PropertyChanged -= item_PropertyChanged;
                        }
                    }
                }
            }
        }
        #endregion
        public void RegisterCollectionChanged()
        {
            ErrorTableModel.CollectionChanged += ErrorTableModel_CollectionChanged;
        }
        public void UnRegisterCollectionChanged()
        {
            ErrorTableModel.CollectionChanged -= ErrorTableModel_CollectionChanged;
        }
        public void AddNewGmasErrorTBL()
        {
            GmasErrorDimensionTableModel GMAStbl = new GmasErrorDimensionTableModel();

            // ParameterChanged is hooked here whether or not RegisterCollectionChanged is active,
            // so every added table's parameter edits mark the model changed.
            GMAStbl.ParameterChanged += ErrorTableModel_ParameterChanged;
            ErrorTableModel.Add(GMAStbl);
        }


        #region clear table
        public void ClearGmasErrorTBL()
        {
            // Unhooks ParameterChanged from each table before Clear so removed tables stop marking
            // this model changed.
            foreach (var table in ErrorTableModel)
            {
                table.ParameterChanged -= ErrorTableModel_ParameterChanged;
            }

            ErrorTableModel.Clear();
        }
        #endregion

        #region CollectionChanged
        private void ErrorTableModel_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null)
            {
                // Adds and removes are handled in one pass, so a Replace moves the subscriptions
                // from the old table to the new one.
                foreach (var item in e.NewItems)
                {
                    (item as GmasErrorDimensionTableModel).IsInsertValuesChangedEvent += ErrorTableModel_IsInsertValuesChanged;
                    (item as GmasErrorDimensionTableModel).IsParamsLegalChangedEvent += ErrorTableModel_IsParamsLegalChanged;
                    (item as GmasErrorDimensionTableModel).PropertyChanged += GMASErrorTableModel_PropertyChanged;
                }
            }
            if (e.OldItems != null)
            {
                foreach (var item in e.OldItems)
                {
                    (item as GmasErrorDimensionTableModel).IsInsertValuesChangedEvent -= ErrorTableModel_IsInsertValuesChanged;
                    (item as GmasErrorDimensionTableModel).IsParamsLegalChangedEvent -= ErrorTableModel_IsParamsLegalChanged;
                    (item as GmasErrorDimensionTableModel).PropertyChanged -= GMASErrorTableModel_PropertyChanged;
                }
            }
        }
        #endregion

        private void GMASErrorTableModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "TargetAxisName":
                    {

                        // Whichever table raised the change, both names are reread: table 0 gives
                        // the X axis, table 1 (if present) the Z axis, and an empty name becomes
                        // null.
                        Chart3DVM.AxisNameX = !string.IsNullOrEmpty(ErrorTableModel[0].TargetAxisName) ? ErrorTableModel[0].TargetAxisName : null;
                        if (ErrorTableModel.Count > 1)
                        {
                            Chart3DVM.AxisNameZ = !string.IsNullOrEmpty(ErrorTableModel[1].TargetAxisName) ? ErrorTableModel[1].TargetAxisName : null;
                        }
                        break;
                    }
                default: break;
            }
        }
        protected override void OnParameterChanged(string ChangedParamName, object value)
        {

            if (ChangedParamName == "TargetAxisName")
            {
                // The model's own target axis becomes the Y axis; other parameter names lead to no
                // action here.
                Chart3DVM.AxisNameY = !string.IsNullOrEmpty(this.TargetAxisName) ? this.TargetAxisName : null;
                this.UpdateChangedParamsAndIsChanged(true, true);
            }
        }

        private void ErrorTableModel_ParameterChanged(string ChangedParamName, object value)
        {
            // Any parameter of any table marks the model changed, whatever its name or value.
            this.UpdateChangedParamsAndIsChanged(true, true);
        }
        public void UpdateChangedParamsAndIsChanged(bool hasChangedParams, bool ischange)
        {
            // HasChangedParams goes first, so IsReset is cleared before IsChanged listeners run;
            // each flag raises its event only when its value flips.
            HasChangedParams = hasChangedParams;
            IsChanged = ischange;
        }
        public void ErrorTableModel_IsInsertValuesChanged(object sender, EventArgs e)
        {
            // Relays a table's insert-values change as this model's event, with this model as
            // sender.
            if (ErrorTableModel_CollectionChangedEvent != null)
                ErrorTableModel_CollectionChangedEvent(this, new EventArgs());
        }
        public void ErrorTableModel_IsParamsLegalChanged(object sender, EventArgs e)
        {
            // Lets listeners of CanCreateTableEvent recheck GetCanCreateTable after a table's
            // legality flips.
            if (CanCreateTableEvent != null)
                CanCreateTableEvent(this, new EventArgs());
        }

        /// <summary>
        /// Total cells is the product of each table's NumberOfPoint: tables of 10, 5 and 4 points
        /// give 200. It returns 0 if any table is not legal, and 1 for an empty collection.
        /// </summary>
        public int GetCellCount()
        {
            if (!GetCanCreateTable)
                return 0;

            int cellsCount = 1;
            foreach (var table in ErrorTableModel)
            {
                cellsCount *= table.NumberOfPoint;
            }
            return cellsCount;
        }
        #endregion
    }
}
