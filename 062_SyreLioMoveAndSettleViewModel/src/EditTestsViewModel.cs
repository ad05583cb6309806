/*
 * Backs a dialog for editing a list of move-and-settle tests. It adds, duplicates and deletes
 * rows, edits the first selected row in a property grid, and undoes or redoes those edits. A
 * change to the selected rows calls SetSelectedTestProperties, which builds a PropertyGridVM for
 * the first selected test and hooks that test's PropertyChanged and Distance CollectionChanged
 * events. Those two handlers turn edits into entries on UndoManager, one per property or one for a
 * whole IsPackageOfChanges group, and they also undo blank or duplicate names and cap
 * GroupDimension. The undoRedoInProgress flag is shared by Undo, Redo and these corrective writes,
 * so changes the view model makes itself are not recorded as new undo entries. Closing detaches
 * the handlers and sets IsCloseDialog.
 */
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Undo;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.PropertyGrid;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;
using SyreLio.Core.UI.WPF.UserUnits;
using SyreLio.ErrorProcessing;
using SyreLio.ExperimentBaseTool.Model;
using EditorResources = SyreLio.ExperimentBaseTool.ViewModel.Properties.Resources;
using SyreLio.MoveAndSettle.Model;
using SyreLio.MoveAndSettle.ViewModel.Properties;
using SyreLio.Target.Model.UserUnits;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows.Input;

namespace SyreLio.MoveAndSettle.ViewModel
{
    /// <summary>
    /// Its state depends on the order of calls: selecting a row hooks that test's events, and each
    /// later edit to it is checked and recorded against the snapshots held in the fields below.
    /// </summary>
    public class EditTestsViewModel : INotifyPropertyChanged
    {
        #region Members

        /// <summary>
        /// Maps a test to its grid model. It is replaced by an empty dictionary on every call of
        /// SetSelectedTestProperties, so it holds at most the one currently selected test.
        /// </summary>
        private Dictionary<SingleTestModel, PropertyGridVM> _testsPropertiesDic;
        /// <summary>
        /// While true, property and Distance changes are not turned into undo entries. It is set
        /// around Undo, Redo and the handler's own corrective writes.
        /// </summary>
        bool undoRedoInProgress;
        /// <summary>
        /// The test whose PropertyChanged and Distance events are currently hooked. It must be
        /// unhooked before it is replaced, or the old test would keep feeding undo entries.
        /// </summary>
        private MoveAndSettleSingleTestModel _selectedTest;
        /// <summary>
        /// Copy of the selected test's Distance values as they were before the latest change.
        /// Distance_CollectionChanged hands it to the undo entry as the old value, then takes a new
        /// copy.
        /// </summary>
        private ObservableCollection<double> _selectedTest_Distance;
        /// <summary>
        /// Collects (property name, old value) pairs while the test's IsPackageOfChanges is true.
        /// All of them are recorded as one undo entry when the package ends.
        /// </summary>
        private IList<KeyValuePair<string, object>> _propertiesNameOldValues = new List<KeyValuePair<string, object>>();

        /// <summary>
        /// The order of this array sets the order of the position unit drop-down, because
        /// IniyUUProperty fills the list in array order.
        /// </summary>
        public Array _possiblePositionUnits = new PositionDisplayUnits[] { PositionDisplayUnits.Micrometers, PositionDisplayUnits.Millimeters, PositionDisplayUnits.Counts, PositionDisplayUnits.Degrees, PositionDisplayUnits.Other, PositionDisplayUnits.Radians, PositionDisplayUnits.Inches };
        /// <summary>
        /// The order of this array sets the order of the velocity unit drop-down, in the same way
        /// as the position list.
        /// </summary>
        public Array _possibleVelocityUnits = new VelocityDisplayUnits[] { VelocityDisplayUnits.MicrometersPerSec, VelocityDisplayUnits.Counts, VelocityDisplayUnits.RoundsPerMinute, VelocityDisplayUnits.MillimetersPerSec, VelocityDisplayUnits.DegreesPerSec, VelocityDisplayUnits.RoundsPerSec, VelocityDisplayUnits.RadiansPerSec, VelocityDisplayUnits.InchesPerSec, VelocityDisplayUnits.Other };
        private ExperimentSettingsModel _experimentModel;
        private ObservableCollection<ISingleTestModel> _testModelsList;
        /// <summary>
        /// Starts as an empty collection so that the constructor can subscribe to it and add the
        /// first selection straight away.
        /// </summary>
        private ObservableCollection<object> _selectedTestsRows = new ObservableCollection<object>();
        private PropertyGridVM _selectedTest_properties;
        private bool? _isCloseDialog;

        #endregion
        #region Undo Redo/members

        public UndoModel UndoManager { get; set; }
        /// <summary>
        /// The setter raises PropertyChanged even when the same instance is assigned again.
        /// </summary>
        public ExperimentSettingsModel ExperimentModel
        {
            get { return _experimentModel; }
            set
            {
                if (_experimentModel != value)
                {
                    _experimentModel = value;
                }

                OnPropertyChanged("ExperimentModel");
            }
        }

        /// <summary>
        /// As with ExperimentModel, the setter raises a notification even when the value is
        /// unchanged. Assigning here does not move the CollectionChanged subscription the
        /// constructor made on the first list.
        /// </summary>
        public ObservableCollection<ISingleTestModel> TestModelsList
        {
            get { return _testModelsList; }
            set
            {
                if (_testModelsList != value)
                {
                    _testModelsList = value;
                }

                OnPropertyChanged("TestModelsList");
            }
        }

        public ObservableCollection<object> SelectedTestsRows
        {
            get { return _selectedTestsRows; }
            // Replacing the collection moves the CollectionChanged subscription from the old
            // collection to the new one, so selection changes keep reaching
            // SetSelectedTestProperties. The grid is then rebuilt for the new selection at once.
            set
            {
                if (_selectedTestsRows != value)
                {
                    if (_selectedTestsRows != null)
                    {
                        _selectedTestsRows.CollectionChanged -= SelectedTestsRows_CollectionChanged;
                    }
                    _selectedTestsRows = value;
                    if (_selectedTestsRows != null)
                    {
                        _selectedTestsRows.CollectionChanged += SelectedTestsRows_CollectionChanged;
                    }
                    OnPropertyChanged("SelectedTestsRows");
                    SetSelectedTestProperties();
                }
            }
        }

        public PropertyGridVM SelectedTest_properties
        {
            get { return _selectedTest_properties; }
            set
            {
                if (_selectedTest_properties != value)
                {
                    _selectedTest_properties = value;
                    OnPropertyChanged("SelectedTest_properties");
                }
            }
        }

        /// <summary>
        /// The setter always raises PropertyChanged, even if the value is unchanged.
        /// CloseCommandExecute sets it to true.
        /// </summary>
        public bool? IsCloseDialog
        {
            get { return _isCloseDialog; }
            set
            {
                _isCloseDialog = value;
                OnPropertyChanged("IsCloseDialog");
            }
        }
        #endregion
        

        #region ctor
        /// <summary>
        /// Wires the commands first, then the lists and handlers, and finally makes the first
        /// selection. That order matters, because adding to SelectedTestsRows already runs
        /// SetSelectedTestProperties through the handler subscribed just before it.
        /// </summary>
        public EditTestsViewModel(ObservableCollection<ISingleTestModel> testModelsList, ISingleTestModel selectedTestModel ,ExperimentSettingsModel experimentModel)
        {
            UndoManager = new UndoModel();
            this.AddNewTestModel = new RelayCommand(AddNewTestModelExecute);
            this.AddDuplicatedTestModel = new RelayCommand(AddDuplicatedTestModelExecute);
            DeleteTestsRowsCommand = new RelayCommand(DeleteTestsRows);
            DeleteAllTestsRowsCommand = new RelayCommand(DeleteAllTestsRows);
            UndoCommand = new RelayCommand(Undo);
            RedoCommand = new RelayCommand(Redo);
            CloseCommand = new RelayCommand(CloseCommandExecute);

            this.TestModelsList = testModelsList;
            this.ExperimentModel = experimentModel;
            // The field's initial collection never went through the SelectedTestsRows setter, so
            // this is the only place it gets its handler.
            this.SelectedTestsRows.CollectionChanged += SelectedTestsRows_CollectionChanged;
            // Subscribed on the argument itself. Only removals are handled there, and they unhook
            // removed tests from testModel_PropertyChanged.
            testModelsList.CollectionChanged += testModelsList_CollectionChanged;

            // A given test with TestID -1 is not preselected. For example, (null or TestID -1,
            // list of 3) selects TestModelsList[0], while an empty list leaves nothing selected
            // and the grid null.
            if (selectedTestModel != null && selectedTestModel.TestID != -1)
            {
                this.SelectedTestsRows.Add(selectedTestModel);
            }
            else if (this.TestModelsList != null && this.TestModelsList.Count > 0)
            {
                this.SelectedTestsRows.Add(this.TestModelsList[0]);
            }
        }
        #endregion

        #region AddNewTestModel

        public ICommand AddNewTestModel { get; set; }

        /// <summary>
        /// The new row gets a default name and is recorded as one undoable add, after it has been
        /// put into the list. It then becomes the only selected row.
        /// </summary>
        private void AddNewTestModelExecute()
        {
            MoveAndSettleSingleTestModel newTestModel = new MoveAndSettleSingleTestModel();
            newTestModel.TestName = GetDefaultTestName();
            this.TestModelsList.Add(newTestModel);

            this.UndoManager.AddUndoCommand(new AddRowsUndoableAction(new List<MoveAndSettleSingleTestModel>() { newTestModel }));

            // Clear and Add each raise CollectionChanged, so the grid is first set to null and
            // then rebuilt for the new test.
            this.SelectedTestsRows.Clear();
            this.SelectedTestsRows.Add(newTestModel);
        }
        #endregion

        #region AddDuplicatedTestModel

        public ICommand AddDuplicatedTestModel { get; set; }

        /// <summary>
        /// Copies the first selected row only. With nothing selected, nothing happens.
        /// </summary>
        private void AddDuplicatedTestModelExecute()
        {
            if (this.SelectedTestsRows.Count > 0)
            {
                MoveAndSettleSingleTestModel newTestModel = new MoveAndSettleSingleTestModel();
                // The cast gives null for a selected row of another type, and the reads below then
                // fail.
                MoveAndSettleSingleTestModel testModel = this.SelectedTestsRows[0] as MoveAndSettleSingleTestModel;

                newTestModel.Acceleration = testModel.Acceleration;
                newTestModel.Deceleration = testModel.Deceleration;
                newTestModel.Velocity = testModel.Velocity;
                newTestModel.Jerk = testModel.Jerk;

                newTestModel.GroupDimension = testModel.GroupDimension;
                newTestModel.IsGroupTarget = testModel.IsGroupTarget;
                newTestModel.RelativePosition = testModel.RelativePosition;
                // A new collection is built from the source's values, so editing the copy's
                // distances does not change the original's.
                newTestModel.Distance = new ObservableCollection<double>(testModel.Distance);
                newTestModel.Repetitions = testModel.Repetitions;
                newTestModel.TargetTime = testModel.TargetTime;

                // The copy keeps the source's TestID. Only the name differs, so that
                // ValidateTestName still accepts it.
                newTestModel.TestID = testModel.TestID;
                newTestModel.TestName = GetDefaultTestName();
                newTestModel.PositionUserUnit = testModel.PositionUserUnit;
                newTestModel.VelocityUserUnit = testModel.VelocityUserUnit;

                this.TestModelsList.Add(newTestModel);

                this.UndoManager.AddUndoCommand(new AddRowsUndoableAction(new List<MoveAndSettleSingleTestModel>() { newTestModel }));

                this.SelectedTestsRows.Clear();
                this.SelectedTestsRows.Add(newTestModel);
            }

        }

        /// <summary>
        /// Delegates to CollectionUtils.GetDefaultName with the resource base name and the current
        /// list's test names as input.
        /// </summary>
        private string GetDefaultTestName()
        {
            string testName = CollectionUtils.GetDefaultName(this.TestModelsList, Resources.DefaultTestName, (test) => { return test.TestName; });
            return testName;
        }
        #endregion

        #region DeleteTestsRowsCommand

        public ICommand DeleteTestsRowsCommand { get; set; }

        /// <summary>
        /// Records the undo entry before removing the rows, then selects the first remaining row so
        /// the grid is not left empty while tests remain.
        /// </summary>
        private void DeleteTestsRows()
        {
            // OfType skips selected rows of any other type. The rows are ordered by TestName, so
            // the undo entry receives them by name, not in the order they were selected.
            List<MoveAndSettleSingleTestModel> testsToDelete = this.SelectedTestsRows.OfType<MoveAndSettleSingleTestModel>().OrderBy(x => x.TestName).ToList();
            // The list passed here is a separate copy, so the later Remove and Clear calls do not
            // empty it.
            this.UndoManager.AddUndoCommand(new DeleteRowsUndoableAction(testsToDelete));
            foreach (MoveAndSettleSingleTestModel testModel in testsToDelete)
            {
                this.TestModelsList.Remove(testModel);
            }
            this.SelectedTestsRows.Clear();
            if (this.TestModelsList.Count > 0)
            {
                this.SelectedTestsRows.Add(this.TestModelsList[0]);
            }
        }
        #endregion

        #region DeleteAllTestsRowsCommand

        public ICommand DeleteAllTestsRowsCommand { get; set; }

        private void DeleteAllTestsRows()
        {
            // ToList takes a snapshot first. Passing TestModelsList itself would hand the undo
            // entry a list that Clear empties on the next line.
            this.UndoManager.AddUndoCommand(new DeleteRowsUndoableAction(this.TestModelsList.ToList()));
            this.TestModelsList.Clear();
            // Clearing the selection sets the grid to null and unhooks the previously selected
            // test.
            this.SelectedTestsRows.Clear();
        }
        #endregion

        #region UndoCommand

        public RelayCommand UndoCommand { get; set; }

        /// <summary>
        /// The flag stays true while UndoManager writes old values back into the tests, so the
        /// change events those writes cause do not create new undo entries.
        /// </summary>
        private void Undo()
        {
            this.undoRedoInProgress = true;
            this.UndoManager.Undo(this.TestModelsList);
            this.undoRedoInProgress = false;
        }
        #endregion

        #region RedoCommand

        public RelayCommand RedoCommand { get; set; }

        /// <summary>
        /// Redo is bracketed by the same flag as Undo, for the same reason.
        /// </summary>
        private void Redo()
        {
            this.undoRedoInProgress = true;
            this.UndoManager.Redo(this.TestModelsList);
            this.undoRedoInProgress = false;
        }
        #endregion

        #region CloseCommand

        public ICommand CloseCommand { get; set; }

        /// <summary>
        /// Detaches the handlers this class attached to the selected test and to the list, then
        /// signals close through IsCloseDialog. The SelectedTestsRows subscription is left in
        /// place.
        /// </summary>
        private void CloseCommandExecute()
        {
            if (_selectedTest != null)
            {
                _selectedTest.PropertyChanged -= testModel_PropertyChanged;
                _selectedTest.Distance.CollectionChanged -= Distance_CollectionChanged;
            }
            TestModelsList.CollectionChanged -= testModelsList_CollectionChanged;

            this.IsCloseDialog = true;
        }
        #endregion



        #region OnPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        #region SelectedTestProperties

        /// <summary>
        /// Rebuilds the grid for the first selected row. Only that row is edited, even when several
        /// rows are selected.
        /// </summary>
        private void SetSelectedTestProperties()
        {
            // Unhooks the previous test before switching, so edits to it no longer reach the undo
            // handlers.
            if (_selectedTest != null)
            {
                this._selectedTest.Distance.CollectionChanged -= Distance_CollectionChanged;
                this._selectedTest.PropertyChanged -= testModel_PropertyChanged;
            }
            _selectedTest = null;

            if (this.SelectedTestsRows != null && this.SelectedTestsRows.Count > 0)
            {

                // A selected row that is not a MoveAndSettleSingleTestModel gives null here, and
                // the else branch below then clears the grid.
                _selectedTest = this.SelectedTestsRows[0] as MoveAndSettleSingleTestModel;
            }
            else
            {
                _selectedTest = null;
            }

            if (_selectedTest != null)
            {
                // A new dictionary is made on each call, so the ContainsKey check below always
                // passes and the grid items are built afresh on every selection change.
                _testsPropertiesDic = new Dictionary<SingleTestModel, PropertyGridVM>();

                if (!_testsPropertiesDic.ContainsKey(_selectedTest))
                {
                    PropertyGridVM pg_vm = new PropertyGridVM();
                    pg_vm.Model = _selectedTest;
                    pg_vm.PropertiesList = new ObservableCollection<IPropItem>();
                    // The first argument becomes the item's Name, which the nested handlers look
                    // up. The second is the model property it binds to; for example,
                    // "GroupRelativePosition" binds to Distance.
                    pg_vm.PropertiesList.Add(GetModelBindingPropItem<string>("TestName", "TestName", Resources.TestName, EPropertyType.String, Resources.General_Category));
                    ModelBindingPropItem<bool> prop_IsGroupTarget = GetModelBindingPropItem<bool>("IsGroupTarget", "IsGroupTarget", Resources.GroupTarget, EPropertyType.Boolean, Resources.General_Category);
                    pg_vm.PropertiesList.Add(prop_IsGroupTarget);
                    // GroupDimension is an int but uses the positive non-zero numeric editor type
                    // with a minimum of 1. Values above 16 are pulled back to 16 later, in
                    // testModel_PropertyChanged.
                    ModelBindingPropItem<int> prop_GroupDimension = GetModelBindingPropItem<int>("GroupDimension", "GroupDimension", Resources.GroupDimension, EPropertyType.PositiveNonZeroDouble, Resources.General_Category, 1);
                    prop_GroupDimension.AllowSetErrorValue = true;
                    pg_vm.PropertiesList.Add(prop_GroupDimension);
                    ModelBindingPropItem<int> prop_Repetitions = GetModelBindingPropItem<int>("Repetitions", "Repetitions", Resources.Repetitions, EPropertyType.PositiveNonZeroDouble, Resources.General_Category, 1);
                    prop_Repetitions.AllowSetErrorValue = true;
                    pg_vm.PropertiesList.Add(prop_Repetitions);

                    CreatePositionUUProperty(pg_vm);
                    CreateVelocityUUProperty(pg_vm);

                    ModelBindingPropItem<double> prop_RelativePosition = GetModelBindingPropItem<double>("RelativePosition", "RelativePosition",
                        Resources.RelativePosition, EPropertyType.PositiveNonZeroDouble, Resources.MotionParameters_Category);
                    // Zero is refused here, while AllExceptZero lets other values through,
                    // including negative ones.
                    prop_RelativePosition.AllExceptZero = true;
                    prop_RelativePosition.AllowSetErrorText = true;
                    prop_RelativePosition.AllowSetErrorValue = true;
                    pg_vm.PropertiesList.Add(prop_RelativePosition);

                    // A second view of the relative position, bound to the Distance list and shown
                    // in a scroll grid. GroupTargetChangedHandler shows either this item or
                    // RelativePosition, never both.
                    ModelBindingPropItem<ObservableCollection<double>> prop_GroupRelativePosition = GetModelBindingPropItem<ObservableCollection<double>>("GroupRelativePosition", "Distance",
                        Resources.RelativePosition, EPropertyType.COG_ScrollGrid_double_Type_with_PositiveNonZeroAllowNagative_Validation, Resources.MotionParameters_Category);
                    prop_GroupRelativePosition.ValidateRange = true;
                    prop_GroupRelativePosition.IsSecondDescOnRight = true;
                    prop_GroupRelativePosition.IsDescriptionVisible = true;
                    prop_GroupRelativePosition.AllowSetErrorText = true;
                    prop_GroupRelativePosition.AllowSetErrorValue = true;
                    pg_vm.PropertiesList.Add(prop_GroupRelativePosition);

                    ModelBindingPropItem<double> prop_Velocity = GetModelBindingPropItem<double>("Velocity", "Velocity", Resources.Velocity, EPropertyType.PositiveNonZeroDouble, Resources.MotionParameters_Category);
                    // Set after creation rather than through the minValue parameter, which gives
                    // the same 0.001 minimum that acceleration and deceleration pass in.
                    prop_Velocity.MinValue = 0.001f;
                    prop_Velocity.AllowSetErrorText = true;
                    prop_Velocity.AllowSetErrorValue = true;
                    pg_vm.PropertiesList.Add(prop_Velocity);

                    ModelBindingPropItem<double> prop_Acceleration = GetModelBindingPropItem<double>("Acceleration", "Acceleration", Resources.Acceleration, EPropertyType.PositiveNonZeroDouble, Resources.MotionParameters_Category, 0.001f);
                    prop_Acceleration.AllowSetErrorText = true;
                    prop_Acceleration.AllowSetErrorValue = true;
                    pg_vm.PropertiesList.Add(prop_Acceleration);

                    ModelBindingPropItem<double> prop_Deceleration = GetModelBindingPropItem<double>("Deceleration", "Deceleration", Resources.Deceleration, EPropertyType.PositiveNonZeroDouble, Resources.MotionParameters_Category, 0.001f);
                    prop_Deceleration.AllowSetErrorText = true;
                    prop_Deceleration.AllowSetErrorValue = true;
                    pg_vm.PropertiesList.Add(prop_Deceleration);

                    ModelBindingPropItem<double> prop_Jerk = GetModelBindingPropItem<double>("Jerk", "Jerk", Resources.Jerk, EPropertyType.PositiveNonZeroDouble, Resources.MotionParameters_Category, 0.001f);
                    pg_vm.PropertiesList.Add(prop_Jerk);

                    ModelBindingPropItem<double> prop_TargetTime = GetModelBindingPropItem<double>("TargetTime", "TargetTime", Resources.TargetTime, EPropertyType.PositiveNonZeroDouble, Resources.Times_Category, 0.001f);
                    // TargetTime is bounded on both sides: at least 0.001 from the call above and
                    // at most 999999.
                    prop_TargetTime.MaxValue = 999999;
                    prop_TargetTime.AllowSetErrorValue = true;
                    pg_vm.PropertiesList.Add(prop_TargetTime);

                    // Gives TargetTime a fixed units label. The other motion labels come from the
                    // unit handlers below, because they follow the chosen units.
                    PropertyGridUtils.SetSecondDescription(pg_vm.PropertiesList, Resources.TargetTimeUnits, "TargetTime", true);

                    // Each handler is given the model, the items and the changed property name,
                    // and reports whether the grid must refresh. GroupTargetChangedHandler and
                    // DistanceChangedHandler can ask for a refresh, while the two unit handlers
                    // only rewrite labels.
                    pg_vm.Handlers = new List<IModelPropertyChangedHandler>() { new GroupTargetChangedHandler(), new DistanceChangedHandler(), new PositionUUChangedHandler(), new VelocityUUChangedHandler() };
                    _testsPropertiesDic[_selectedTest] = pg_vm;
                    // Hooked inside the build branch, which runs on every call, so Distance
                    // changes of the new selection reach Distance_CollectionChanged.
                    _selectedTest.Distance.CollectionChanged += Distance_CollectionChanged;
                }


                SelectedTest_properties = _testsPropertiesDic[_selectedTest];

                this._selectedTest.PropertyChanged += testModel_PropertyChanged;
                // The starting copy that the first Distance change records as its old value.
                _selectedTest_Distance = new ObservableCollection<double>(_selectedTest.Distance);
            }
            else
            {
                // Shows no grid when nothing usable is selected. _selectedTest is already null and
                // unhooked by this point.
                SelectedTest_properties = null;
            }
        }

        /// <summary>
        /// Binds to PositionUserUnit and offers the units listed in _possiblePositionUnits.
        /// </summary>
        private void CreatePositionUUProperty(PropertyGridVM pg_vm)
        {
            ModelBindingPropItem<ListItemModel> prop_PosUU = GetModelBindingPropItem<ListItemModel>("PositionUserUnit", "PositionUserUnit", Resources.PositionUserUnit,
                EPropertyType.ICollectionView, Resources.MotionParameters_Category);
            
            IniyUUProperty(pg_vm, prop_PosUU, this._possiblePositionUnits);
        }

        /// <summary>
        /// Binds to VelocityUserUnit and offers the units listed in _possibleVelocityUnits.
        /// </summary>
        private void CreateVelocityUUProperty(PropertyGridVM pg_vm)
        {
            ModelBindingPropItem<ListItemModel> prop_VelUU = GetModelBindingPropItem<ListItemModel>("VelocityUserUnit", "VelocityUserUnit", Resources.VelocityUserUnit,
                EPropertyType.ICollectionView, Resources.MotionParameters_Category);
            IniyUUProperty(pg_vm, prop_VelUU, this._possibleVelocityUnits);
        }

        /// <summary>
        /// Fills a drop-down from the given enum values, in array order. The display text comes
        /// from the resource key "&lt;enum type&gt;_&lt;value&gt;". For example,
        /// PositionDisplayUnits.Millimeters reads key "PositionDisplayUnits_Millimeters". A missing key gives a null
        /// display name.
        /// </summary>
        private void IniyUUProperty(PropertyGridVM pg_vm, ModelBindingPropItem<ListItemModel> PosUU_prop, System.Array possibleUnits)
        {
            BetterObservableCollection<ListItemModel> UnitsList = new BetterObservableCollection<ListItemModel>();
            foreach (var v in possibleUnits)
            {
                string typeName = v.GetType().Name;
                string unitName = Enum.GetName(v.GetType(), v);
                string key = string.Format("{0}_{1}", typeName, unitName);
                ListItemModel li = new ListItemModel() { Value = v, DisplayName = EditorResources.ResourceManager.GetString(key) };
                UnitsList.Add(li);
            }

            // The list is complete before it is assigned, and the item joins the grid only after
            // that, in the position after the items added before it.
            PosUU_prop.ValuesList = UnitsList;
            pg_vm.PropertiesList.Add(PosUU_prop);
        }

        /// <summary>
        /// Every item made here has AllowSetErrorText set to true and is editable unless isReadOnly
        /// is passed. With no minValue given, MinValue is null.
        /// </summary>
        private ModelBindingPropItem<T> GetModelBindingPropItem<T>(string name, string propertyName, string displayName, EPropertyType type, string category, float? minValue = null, bool isReadOnly = false)
        {
            ModelBindingPropItem<T> pi = new ModelBindingPropItem<T>();
            pi.Name = name;
            pi.PropertyName = propertyName;
            pi.DisplayName = displayName;
            pi.Type = type;
            pi.IsReadOnly = isReadOnly;
            pi.Category = category;
            pi.MinValue = minValue;
            pi.AllowSetErrorText = true;

            return pi;
        }

        #endregion


        #region GroupTargetChangedHandler

        /// <summary>
        /// Toggles the group items against the single-target items. For example, IsGroupTarget true
        /// shows GroupDimension and GroupRelativePosition and hides RelativePosition and both unit
        /// drop-downs.
        /// </summary>
        class GroupTargetChangedHandler : IModelPropertyChangedHandler
        {
            public void Execute(System.ComponentModel.INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
            {
                // A null property name is handled like an IsGroupTarget change, so the visibility
                // is also applied when no single property is named.
                if ((propertyName == null) || (propertyName == "IsGroupTarget"))
                {
                    SingleTestModel testModel = model as SingleTestModel;
                    if (testModel != null)
                    {
                        bool isGroupTarget = testModel.IsGroupTarget;
                        // Each lookup expects an item with exactly this Name, as set by
                        // GetModelBindingPropItem in SetSelectedTestProperties.
                        propertyList.FirstOrDefault(x => x.Name == "GroupDimension").IsPropertyVisible = isGroupTarget;
                        propertyList.FirstOrDefault(x => x.Name == "GroupRelativePosition").IsPropertyVisible = isGroupTarget;
                        propertyList.FirstOrDefault(x => x.Name == "RelativePosition").IsPropertyVisible = !isGroupTarget;
                        propertyList.FirstOrDefault(x => x.Name == "PositionUserUnit").IsPropertyVisible = !isGroupTarget;
                        propertyList.FirstOrDefault(x => x.Name == "VelocityUserUnit").IsPropertyVisible = !isGroupTarget;
                        refresh = true;
                    }
                    else
                    {
                        refresh = false;
                    }
                }
                else
                {
                    refresh = false;
                }
            }
        }
        #endregion

        #region DistanceChangedHandler

        /// <summary>
        /// Only asks the grid to refresh, when Distance changes or when IsPackageOfChanges changes;
        /// it edits no items.
        /// </summary>
        class DistanceChangedHandler : IModelPropertyChangedHandler
        {
            public void Execute(System.ComponentModel.INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
            {
                if ((propertyName == "Distance") || (propertyName == "IsPackageOfChanges"))
                {
                    refresh = true;
                }
                else
                {
                    refresh = false;
                }
            }
        }
        #endregion

        #region PositionUUChangedHandler

        /// <summary>
        /// Updates the unit label next to both relative-position items when the position unit
        /// changes, and on a null property name. It never asks for a refresh.
        /// </summary>
        class PositionUUChangedHandler : IModelPropertyChangedHandler
        {
            const string outerMask = "[{0}]";
            const string positionMask = "*";

            public void Execute(System.ComponentModel.INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
            {
                if ((propertyName == null) || (propertyName == "PositionUserUnit"))
                {
                    // The as-cast is not checked here, unlike in GroupTargetChangedHandler.
                    PositionDisplayUnits positionUU = (model as SingleTestModel).PositionUserUnit;
                    // UU_Utils.GetUnitNameText gets the unit, the kind Position, the pattern "[*]"
                    // built from the two masks, and "*" as the placeholder within that pattern.
                    string sPos = UU_Utils.GetUnitNameText(positionUU, DispalyUnitsType.Position, string.Format(outerMask, positionMask), positionMask);
                    PropertyGridUtils.SetSecondDescription(propertyList, sPos, "RelativePosition", true);
                    PropertyGridUtils.SetSecondDescription(propertyList, sPos, "GroupRelativePosition", true);
                }
                refresh = false;
            }
        }
        #endregion

        #region VelocityUUChangedHandler

        /// <summary>
        /// Builds three labels from one velocity unit: velocity, acceleration and jerk.
        /// Deceleration reuses the acceleration label.
        /// </summary>
        class VelocityUUChangedHandler : IModelPropertyChangedHandler
        {
            const string outerMask = "[{0}]";
            const string velocityMask = "*";

            public void Execute(System.ComponentModel.INotifyPropertyChanged model, Collection<IPropItem> propertyList, string propertyName, out bool refresh)
            {
                if ((propertyName == null) || (propertyName == "VelocityUserUnit"))
                {
                    VelocityDisplayUnits velocityUU = (model as SingleTestModel).VelocityUserUnit;
                    string sVelocity = UU_Utils.GetUnitNameText(velocityUU, DispalyUnitsType.Velocity, string.Format(outerMask, velocityMask), velocityMask);
                    string sAcceleration = UU_Utils.GetUnitNameText(velocityUU, DispalyUnitsType.Acceleration, string.Format(outerMask, velocityMask), velocityMask);
                    string sJerk = UU_Utils.GetUnitNameText(velocityUU, DispalyUnitsType.Jerk, string.Format(outerMask, velocityMask), velocityMask);

                    PropertyGridUtils.SetSecondDescription(propertyList, sVelocity, "Velocity", true);
                    PropertyGridUtils.SetSecondDescription(propertyList, sAcceleration, "Acceleration", true);
                    PropertyGridUtils.SetSecondDescription(propertyList, sAcceleration, "Deceleration", true);
                    PropertyGridUtils.SetSecondDescription(propertyList, sJerk, "Jerk", true);
                }
                refresh = false;
            }
        }
        #endregion


        #region SelectedTestsRows_CollectionChanged
        /// <summary>
        /// Any add, remove or clear on the selection rebuilds the grid, so a Clear followed by an
        /// Add runs the rebuild twice.
        /// </summary>
        void SelectedTestsRows_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            SetSelectedTestProperties();
        }
        #endregion

        #region testModel_PropertyChanged
        /// <summary>
        /// Checks the change first and may write a corrected value back. It then either records the
        /// change as its own undo entry or adds it to an open IsPackageOfChanges group. Changes are
        /// handled only when the model raises ExPropertyChangedEventArgs, because the old value is
        /// read from it.
        /// </summary>
        void testModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            MoveAndSettleSingleTestModel testModel = sender as MoveAndSettleSingleTestModel;
            ExPropertyChangedEventArgs eTest = e as ExPropertyChangedEventArgs;

            if ((testModel != null) && (eTest != null))
            {
                if (e.PropertyName == "TestName")
                {
                     // A blank name or a name used by another test is replaced with the old value.
                     // The flag keeps that replacement from being recorded, and the method
                     // returns, so the rejected edit leaves no undo entry.
                     if (!ValidateTestName(testModel))
                    {
                        this.undoRedoInProgress = true;
                        testModel.TestName = eTest.OldValue.ToString();
                        this.undoRedoInProgress = false;
                        return;
                    }
                }
                else if (e.PropertyName == "GroupDimension")
                {
                    // For example, 20 shows an information message and writes 16 back under the
                    // flag. The return means the edit itself is not recorded either.
                    if (testModel.GroupDimension > 16)
                    {
                        this.undoRedoInProgress = true;
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Information, true, "InvalidGroupDimension", new string[0]);
                        testModel.GroupDimension = 16;
                        this.undoRedoInProgress = false;
                        return;
                    }
                }
                


                bool addToUndoable = false;

                switch (e.PropertyName)
                {
                    // True starts a group by emptying the pending list. False closes it by
                    // recording every pending pair as one undo entry, unless Undo or Redo is
                    // running.
                    case "IsPackageOfChanges":
                        if (testModel.IsPackageOfChanges)
                        {
                            _propertiesNameOldValues.Clear();
                        }
                        else
                        {
                            if (!this.undoRedoInProgress)
                            {
                                UndoManager.AddUndoCommand(new EditRowUndoableAction(testModel, _propertiesNameOldValues));
                            }
                        }
                        break;
                    // Changes to these names are recordable as they are. Names not listed here and
                    // not handled in the other cases are never recorded.
                    case "TestName":
                    case "Repetitions":
                    case "RelativePosition":
                    case "UseAxisSettlingTime":
                    case "Velocity":
                    case "Acceleration":
                    case "Deceleration":
                    case "Jerk":
                    case "TargetTime":
                    case "RecordingTime":
                    case "TargetSettlingTime":
                    case "TargetSettlingRadius":
                        addToUndoable = true;
                        break;
                    case "Distance":
                        // A new Distance collection replaces the old one. The handler is moved
                        // from the old collection to the new one, and the snapshot is taken again,
                        // so that later item edits compare against the new values.
                        if (eTest.OldValue is ObservableCollection<double>)
                        {
                            ((ObservableCollection<double>)eTest.OldValue).CollectionChanged -= Distance_CollectionChanged;
                        }
                        testModel.Distance.CollectionChanged += Distance_CollectionChanged;
                        _selectedTest_Distance = new ObservableCollection<double>(testModel.Distance);
                        addToUndoable = true;
                        break;
                    // These two change which tests or rows the experiment shows, so the experiment
                    // model is asked to refresh its tests list before the change is recorded.
                    case "IsGroupTarget":
                    case "GroupDimension":
                        RaiseNeedRefreshTestsEvent();
                        addToUndoable = true;
                        break;
                }

                // Inside a group the old value only joins the pending list; outside a group it
                // becomes its own undo entry right away.
                if ((addToUndoable) && !this.undoRedoInProgress)
                {
                    if (testModel.IsPackageOfChanges)
                    {
                        _propertiesNameOldValues.Add(new KeyValuePair<string, object>(e.PropertyName, eTest.OldValue));
                    }
                    else
                    {
                        UndoManager.AddUndoCommand(new EditRowUndoableAction(testModel, e.PropertyName, eTest.OldValue));
                    }
                }
            }


        }

        /// <summary>
        /// Fails for null, empty or whitespace-only names, and for a name that another test in the
        /// list uses exactly. The match is case-sensitive, so "Test 1" and "test 1" count as
        /// different names.
        /// </summary>
        private bool ValidateTestName(MoveAndSettleSingleTestModel test)
        {
            if (string.IsNullOrWhiteSpace(test.TestName))
            {
                return false;
            }

            foreach (MoveAndSettleSingleTestModel testModel in this.TestModelsList)
            {
                // The test itself is skipped by reference, so keeping its own unchanged name does
                // not count as a clash.
                if ((testModel != test) && (testModel.TestName == test.TestName))
                {
                    return false;
                }
            }

            return true;
        }


        #endregion


        /// <summary>
        /// ExperimentModel must be set, since it is called with no null check. It is reached from
        /// IsGroupTarget and GroupDimension changes, and again when a capped GroupDimension is
        /// written back.
        /// </summary>
        void RaiseNeedRefreshTestsEvent()
        {
            this.ExperimentModel.RaiseNeedRefreshTestsList();
        }

        #region testModelsList_CollectionChanged

        /// <summary>
        /// Only removals are handled: removed tests are unhooked from testModel_PropertyChanged.
        /// Added tests are hooked only once they are selected.
        /// </summary>
        void testModelsList_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ISingleTestModel testModel in e.OldItems)
                {
                    testModel.PropertyChanged -= testModel_PropertyChanged;
                }
            }
        }
        #endregion

        /// <summary>
        /// Fires for edits inside the Distance list, such as adding, removing or replacing values.
        /// For example, with the snapshot [1, 2], adding 3 records [1, 2] as the old value, and the
        /// snapshot becomes [1, 2, 3].
        /// </summary>
        void Distance_CollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            if (_selectedTest != null)
            {
                if (!this.undoRedoInProgress)
                {
                    // No grouping by IsPackageOfChanges happens here. Each change inside the list
                    // becomes its own undo entry unless Undo or Redo is running.
                    this.UndoManager.AddUndoCommand(new EditRowUndoableAction(_selectedTest, "Distance", _selectedTest_Distance));
                }

                // The snapshot is renewed even while Undo or Redo is running, so the next recorded
                // change holds the restored values as its old value.
                _selectedTest_Distance = new ObservableCollection<double>(sender as ObservableCollection<double>);
            }
        }


    }
}
