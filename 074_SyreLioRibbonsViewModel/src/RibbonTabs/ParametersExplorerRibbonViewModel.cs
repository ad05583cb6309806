/*
 * Backs a ribbon tab for a parameters explorer tool. Each command resolves an action or command,
 * mostly from ActionsRepository or CommandRepository, and runs it on the current tool model. The
 * view binds to many flag and text properties that enable and label the buttons. Assigning
 * ToolModel first detaches handlers from the previous model, then recomputes every flag, then
 * attaches handlers to the new model, its selected model and that model's data collection. Later
 * changes to the target, selection, data, compare state, selected items or validity then recompute
 * the affected flags. A messenger subscription keeps the connection-dependent buttons in step with
 * communication events, and column check boxes sync both ways with the model's visibility flags.
 */
using SyreLio.Controller.Action;
using SyreLio.Controller.Command;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Target.Model;
using SyreLio.Tools.Action.GmasParameterExplorer;
using SyreLio.Tools.Action.ParameterExplorer;
using SyreLio.Tools.Command.ParameterExplorer;
using SyreLio.Tools.Command.ParamaterExplorer;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.View.Tools.ParameterExplorer.ColumnsList;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;
using System.Collections.Specialized;
using System.Windows.Input;
using SyreLio.Ribbons.ViewModel.Properties;
using System.Windows;
using System.Linq;
using SyreLio.Ribbons.Core;
using System;
using System.Collections.Generic;
using SyreLio.Communication.Base;
using SyreLio.Main.Model;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    public class ParametersExplorerRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        #region Fields
        /// <summary>
        /// Current model, set only through the ToolModel setter. It is null until then, or when the
        /// assigned value is not a ParametersExplorerModel. The command handlers and most flag
        /// helpers read its members directly, so they assume a model has been assigned. Only the
        /// column handler, RemoveHandlers, AddHandlers and the compare, data and copy helpers test
        /// it for null.
        /// </summary>
        private ParametersExplorerModel toolModel;

        /// <summary>
        /// Backing fields for the bound enable flags. Each property setter raises PropertyChanged
        /// on every assignment, even when the value is unchanged.
        /// </summary>
        private bool _isEnabled;
        private bool _saveDataAsIsEnabled;
        private bool _nextPrevDifferenceIsEnabled;
        private bool _copyValueFromFileIsEnabled;
        private bool _valueFromFileIsEnabled;
        private bool _deviceLoadSaveIsEnabled;
        private bool _resetToDefaultIsEnabled;
        private bool _uploadSnapshotIsEnabled;
        private bool _globalLoadSaveIsEnabled;
        private bool _isInFileMode;
        private bool _searchIsEnabled;

        private bool _retainFileIsChecked;
        private string _deviceSaveText;
        private string _deviceLoadText;
        private string _resetToDefaultText;
        private string _resetToDefaultToolTipText;
        private string _searchText;

        private ColumnsListViewModel _columnsListControlVM;
        /// <summary>
        /// Keyed by the column names also used in the ChooseColumnsChanged switch and in the
        /// indexer lookups below. A key that is missing here makes those lookups throw
        /// KeyNotFoundException.
        /// </summary>
        private Dictionary<string, ColumnItem> _columns = new Dictionary<string, ColumnItem>();

        private delegate void CallEnabledByConnectedTarget(CommunicationEventType type);
        private delegate void CallEnabledOnHasData();
        private delegate void CallEnabledValueFromFile(bool hasData);
        #endregion

        #region Functions

        /// <summary>
        /// The order matters. Commands and columns must exist before the view binds to them. The
        /// subscription delivers communication events on the UI thread. EnabledGlobalButtons sets
        /// the initial global state. No per-model flags are computed yet, because toolModel is
        /// still null.
        /// </summary>
        public ParametersExplorerRibbonViewModel()
        {
            InitCommands();
            InitColumnsListControl();
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(SelectedTarget_CommunicationEvent, Microsoft.Practices.Prism.Events.ThreadOption.UIThread);

            EnabledGlobalButtons();
        }

        /// <summary>
        /// Each RelayCommand wraps an Exec method and has no CanExecute predicate. Button
        /// availability therefore comes only from the *IsEnabled properties the view binds to, not
        /// from the commands themselves.
        /// </summary>
        private void InitCommands()
        {
            OpenSystemFileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OpenSystemFileExec);
            GlobalLoadCommand = new GalaSoft.MvvmLight.Command.RelayCommand(GlobalLoadExec);
            GlobalSaveCommand = new GalaSoft.MvvmLight.Command.RelayCommand(GlobalSaveExec);
            GoToTargetModeCommand = new GalaSoft.MvvmLight.Command.RelayCommand(GoToTargetModeExec);
            ResetCommand = new GalaSoft.MvvmLight.Command.RelayCommand(ResetExec);
            SearchPrevCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SearchPrevExec);
            SearchNextCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SearchNextExec);
            DeviceLoadCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DeviceLoadExec);
            DeviceSaveCommand = new GalaSoft.MvvmLight.Command.RelayCommand(DeviceSaveExec);
            CopyFromFileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(CopyFromFileExec);
            PrevDifferenceCommand = new GalaSoft.MvvmLight.Command.RelayCommand(PrevDifferenceExec);
            NextDifferenceCommand = new GalaSoft.MvvmLight.Command.RelayCommand(NextDifferenceExec);
            OpenFileToCompareCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OpenFileToCompareExec);
            SaveAsCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SaveAsExec);
            SaveCommand = new GalaSoft.MvvmLight.Command.RelayCommand(SaveExec);
            OpenFileCommand = new GalaSoft.MvvmLight.Command.RelayCommand(OpenFileExec);
            UploadSnapshotCommand = new GalaSoft.MvvmLight.Command.RelayCommand(UploadSnapshotExec);
            // Generic variant, so the view can pass the KeyEventArgs of the search box to
            // TextBoxKeyDownExec.
            TextBoxKeyDownCommand = new GalaSoft.MvvmLight.Command.RelayCommand<KeyEventArgs>(TextBoxKeyDownExec);
        }

        /// <summary>
        /// Builds the six column entries once. Dictionary.Add throws on a duplicate key, so this
        /// must not run twice. ColumnItem must be a reference type, since its properties are
        /// assigned through the indexer. As a result, the list view model and this class share the
        /// same item objects, and later changes to IsCheckColumn, Visible or IsColumnsEnabled here
        /// show up in that control.
        /// </summary>
        private void InitColumnsListControl()
        {
            _columns.Add("Min", new ColumnItem("Min", Resources.MinColumnHeader));
            _columns.Add("Max", new ColumnItem("Max", Resources.MaxColumnHeader));
            _columns.Add("Default", new ColumnItem("Default", Resources.DefaultColumnHeader));
            _columns.Add("Description", new ColumnItem("Description", Resources.DescriptionColumnHeader));
            _columns.Add("ValueFromFile", new ColumnItem("ValueFromFile", Resources.ValueFromFileColumnHeader));
            _columns.Add("Permissions", new ColumnItem("Permissions", Resources.PermissionsColumnHeader));

            ColumnsListControlVM = new ColumnsListViewModel(_columns.Values.ToList());
            // Routes the user's column toggles to the tool model through the handler below.
            ColumnsListControlVM.ChooseColumnsChanged += ColumnsListControlVM_ChooseColumnsChanged;
        }

        /// <summary>
        /// Copies the model's visibility flags into the check boxes, the opposite direction of
        /// ColumnsListControlVM_ChooseColumnsChanged. It reads toolModel without a check, so it
        /// runs only from RefreshRibbonByToolModel after a model is assigned.
        /// </summary>
        private void UpdateChooseColumnsList()
        {
            _columns["Min"].IsCheckColumn = toolModel.VisibilityMin;
            _columns["Max"].IsCheckColumn = toolModel.VisibilityMax;
            _columns["Default"].IsCheckColumn = toolModel.VisibilityDefault;
            _columns["Description"].IsCheckColumn = toolModel.VisibilityDescription;
            _columns["ValueFromFile"].IsCheckColumn = toolModel.VisibilityValueFromFile;
            _columns["Permissions"].IsCheckColumn = toolModel.VisibilityPermission;
        }

        /// <summary>
        /// Pushes one toggled column into the matching model visibility flag. It does nothing
        /// before a model is assigned, and column names not listed in the switch are ignored.
        /// </summary>
        private void ColumnsListControlVM_ChooseColumnsChanged(object sender, ColumnEventArgs e)
        {
            if (toolModel == null)
                return;

            // A null (indeterminate) check state counts as unchecked, so the column is hidden.
            bool isCheckColumn = (e.IsCheckColumn ?? false);

            switch (e.ColumnName)
            {
                case "Max":
                    toolModel.VisibilityMax = isCheckColumn;
                    break;

                case "Min":
                    toolModel.VisibilityMin = isCheckColumn;
                    break;

                case "Default":
                    toolModel.VisibilityDefault = isCheckColumn;
                    break;

                case "Description":
                    toolModel.VisibilityDescription = isCheckColumn;
                    break;

                case "ValueFromFile":
                    toolModel.VisibilityValueFromFile = isCheckColumn;
                    break;

                case "Permissions":
                    toolModel.VisibilityPermission = isCheckColumn;
                    break;
            }
        }

        /// <summary>
        /// The model gets the trimmed text while the property keeps what was typed; for example, "
        /// speed " reaches the model as "speed". A null SearchText would make Trim throw here.
        /// </summary>
        private void OnSearchTextChanged()
        {
            toolModel.SearchText = SearchText.Trim();
        }

        /// <summary>
        /// The retain flag reaches the model only while the selected model is a
        /// FileBaseParametersModel. Otherwise the check box state is kept only in this view model
        /// and is not pushed later when the selection changes.
        /// </summary>
        private void OnRetainFileCheckedChanged()
        {
            FileBaseParametersModel model = toolModel.SelectedModel as FileBaseParametersModel;

            if (model != null)
            {
                toolModel.RetainFile = RetainFileIsChecked;

            }
        }

        /// <summary>
        /// Unlike most handlers, this creates a new action instance instead of taking one from
        /// ActionsRepository.
        /// </summary>
        private void OpenSystemFileExec()
        {
            LoadSystemParametersFromFileAction action = new LoadSystemParametersFromFileAction();
            action.Execute(toolModel);
        }

        /// <summary>
        /// A new GlobalLoadCommand is built on each click. The button is enabled only while some
        /// workspace target is connected, as set by EnabledGlobalButtons.
        /// </summary>
        private void GlobalLoadExec()
        {
            GlobalLoadCommand command = new GlobalLoadCommand();
            command.Execute(toolModel);
        }

        private void GlobalSaveExec()
        {
            GlobalSaveCommand command = new GlobalSaveCommand();
            command.Execute(toolModel);
        }

        /// <summary>
        /// The repository result is cast directly, so an entry of another type would throw
        /// InvalidCastException here.
        /// </summary>
        private void GoToTargetModeExec()
        {
            ChangeToSelectedTargetCommand command = (ChangeToSelectedTargetCommand)CommandRepository.Instance.GetCommand(typeof(ChangeToSelectedTargetCommand));
            command.Execute(toolModel);
        }

        /// <summary>
        /// Executed through ICommand, so toolModel is passed as a plain object parameter.
        /// </summary>
        private void ResetExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(ResetToDefaultCommand));
            command.Execute(toolModel);
        }

        private void SearchPrevExec()
        {
            SearchPrevAction action = (SyreLio.Tools.Action.ParameterExplorer.SearchPrevAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.SearchPrevAction));
            action.Execute(toolModel);
        }

        private void SearchNextExec()
        {
            SearchNextAction action = (SyreLio.Tools.Action.ParameterExplorer.SearchNextAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.SearchNextAction));
            action.Execute(toolModel);
        }

        /// <summary>
        /// Does nothing without a selected model or when that model came from a file. This matches
        /// DeviceLoadSaveIsEnabled, which is false in those cases. IsGmasTarget chooses between the
        /// two load actions.
        /// </summary>
        private void DeviceLoadExec()
        {
            if (toolModel.SelectedModel != null && !toolModel.SelectedModel.IsFromFile)
            {
                LoadGmasAction action;

                if (toolModel.SelectedModel.IsGmasTarget)
                {
                    action = (SyreLio.Tools.Action.ParameterExplorer.LoadGmasAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.LoadGmasAction));
                    action.Execute(toolModel);
                }
                else
                {
                    LoadDriveAction driveAction = (SyreLio.Tools.Action.ParameterExplorer.LoadDriveAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.LoadDriveAction));
                    driveAction.Execute(toolModel);
                }
            }
        }

        /// <summary>
        /// Mirrors DeviceLoadExec with the save actions, under the same guard on a selected,
        /// non-file model.
        /// </summary>
        private void DeviceSaveExec()
        {
            if (toolModel.SelectedModel != null && !toolModel.SelectedModel.IsFromFile)
            {
                SaveGmasAction action;

                if (toolModel.SelectedModel.IsGmasTarget)
                {
                    action = (SyreLio.Tools.Action.ParameterExplorer.SaveGmasAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.SaveGmasAction));
                    action.Execute(toolModel);
                }
                else
                {
                    SaveDriveAction driveAction = (SyreLio.Tools.Action.ParameterExplorer.SaveDriveAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.SaveDriveAction));
                    driveAction.Execute(toolModel);
                }
            }
        }

        private void CopyFromFileExec()
        {
            ICommand command = CommandRepository.Instance.GetCommand(typeof(SyreLio.Tools.Command.ParameterExplorer.CopyValueFromFileCommand));
            command.Execute(toolModel);
        }

        /// <summary>
        /// ToolModel is converted with as, so the action receives null if the stored model were of
        /// another type.
        /// </summary>
        private void PrevDifferenceExec()
        {
            PrevDifferentAction action = (SyreLio.Tools.Action.ParameterExplorer.PrevDifferentAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.PrevDifferentAction));
            action.Execute(ToolModel as SyreLio.Tools.Model.GmasParameterExplorer.ParametersExplorerModel);
        }

        private void NextDifferenceExec()
        {
            NextDifferenceAction action = (SyreLio.Tools.Action.ParameterExplorer.NextDifferenceAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.NextDifferenceAction));
            action.Execute(ToolModel as ParametersExplorerModel);
        }

        private void OpenFileToCompareExec()
        {
            ValueFromFileAction action = (SyreLio.Tools.Action.ParameterExplorer.ValueFromFileAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.ValueFromFileAction));
            action.Execute(ToolModel as ParametersExplorerModel);
        }

        /// <summary>
        /// IsGmasTarget is tested before IsSystem, so a model with both set takes the first branch.
        /// Any other model goes to the drive action. SelectedModel is read without a null check;
        /// the Save As button is enabled only when GetHasData is true, and that requires a selected
        /// model.
        /// </summary>
        private void SaveAsExec()
        {
            SaveAsGmasParametersToFileAction action;

            if (toolModel.SelectedModel.IsGmasTarget)
            {
                action = (SaveAsGmasParametersToFileAction)ActionsRepository.Instance.GetIAction(typeof(SaveAsGmasParametersToFileAction));
                action.Execute(toolModel);
            }
            else if (toolModel.SelectedModel.IsSystem)
            {
                SaveAsSystemParametersToFileAction systemAction;
                systemAction = (SaveAsSystemParametersToFileAction)ActionsRepository.Instance.GetIAction(typeof(SaveAsSystemParametersToFileAction));
                systemAction.Execute(toolModel);
            }
            else
            {
                SaveAsDriveParametersAction driveAction = (SyreLio.Tools.Action.ParameterExplorer.SaveAsDriveParametersAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.SaveAsDriveParametersAction));
                driveAction.Execute(toolModel);
            }
        }

        /// <summary>
        /// Only file-based models can be saved in place. For any other selected model, including
        /// none, nothing happens. Branch order is the same as in SaveAsExec.
        /// </summary>
        private void SaveExec()
        {
            FileBaseParametersModel fileModel = toolModel.SelectedModel as FileBaseParametersModel;
            if (fileModel != null)
            {
                if (fileModel.IsGmasTarget)
                {
                    SaveGmasParametersToFileAction action = (SaveGmasParametersToFileAction)ActionsRepository.Instance.GetIAction(typeof(SaveGmasParametersToFileAction));
                    action.Execute(toolModel, false);
                }
                else if (fileModel.IsSystem)
                {
                    SaveSystemParametersToFileAction systemAction;
                    systemAction = (SaveSystemParametersToFileAction)ActionsRepository.Instance.GetIAction(typeof(SaveSystemParametersToFileAction));
                    systemAction.Execute(toolModel);
                }
                else
                {
                    SaveDriveParametersAction driveAction =
                        (SaveDriveParametersAction)ActionsRepository.Instance.GetIAction(typeof(SaveDriveParametersAction));
                    driveAction.Execute(toolModel);
                }
            }
        }

        private void OpenFileExec()
        {
            LoadParametersFromFileAction action = (SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFileAction)ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFileAction));
            action.Execute(ToolModel as ParametersExplorerModel);
        }

        /// <summary>
        /// Runs only while the selected target is connected. The action is chosen by the runtime
        /// type of the selected model. A model that is neither GmasParametersModel nor
        /// DriveParametersModel results in no action.
        /// </summary>
        private void UploadSnapshotExec()
        {
            ParametersExplorerModel parExpModel = (ToolModel as ParametersExplorerModel);

            if (ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected)
            {
                GmasParametersModel gmasParametersModel = parExpModel.SelectedModel as GmasParametersModel;

                if (gmasParametersModel != null)
                {
                    LoadGmasDataAction loadGmasAction = (LoadGmasDataAction)ActionsRepository.Instance.GetIAction(typeof(LoadGmasDataAction));
                    loadGmasAction.Execute(parExpModel);
                }
                else if (parExpModel.SelectedModel is DriveParametersModel)
                {
                    DriveParametersModel driveParametersModel = (DriveParametersModel)parExpModel.SelectedModel;
                    LoadDriveDataAction driveAction = (LoadDriveDataAction)ActionsRepository.Instance.GetIAction(typeof(LoadDriveDataAction));
                    driveAction.Execute(parExpModel);
                }
            }
        }

        /// <summary>
        /// Pressing Return in the search box has the same effect as Search Next. Other keys pass
        /// through untouched.
        /// </summary>
        private void TextBoxKeyDownExec(KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                SearchNextAction action = (SearchNextAction)ActionsRepository.Instance.GetIAction(typeof(SearchNextAction));
                action.Execute(toolModel);
            }
        }

        /// <summary>
        /// Full recompute after a model is assigned. SelectedModelChanged sets most flags. The next
        /// call reapplies the connection-dependent ones, and UpdateChooseColumnsList then loads the
        /// model's column visibility into the check boxes.
        /// </summary>
        private void RefreshRibbonByToolModel()
        {
            SelectedModelChanged();
            EnabledByConnectedTarget(toolModel.SelectedTarget, toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected);
            UpdateChooseColumnsList();
        }

        /// <summary>
        /// Must run while toolModel still holds the old model, which is why the ToolModel setter
        /// calls it first. Skipping it would leave the old model raising events into this view
        /// model. It detaches from the current Data collection; selectedModel_DataChanged keeps the
        /// collection handler on that same collection.
        /// </summary>
        private void RemoveHandlers()
        {
            if (toolModel != null)
            {
                toolModel.SelectedTargetChanged -= toolModel_SelectedTargetChanged;
                toolModel.SelectedModelChanged -= toolModel_SelectedModelChanged;

                if (toolModel.SelectedModel != null)
                {
                    GmasParametersModel gmasModel = toolModel.SelectedModel as GmasParametersModel;
                    if (gmasModel != null)
                        gmasModel.IsValidChanged -= gmasModel_IsValidChanged;
                    toolModel.SelectedModel.DataChanged -= selectedModel_DataChanged;
                    toolModel.SelectedModel.CompareChanged -= SelectedModel_CompareChanged;
                    toolModel.SelectedModel.SelectedItemsChanged -= selectedModel_SelectedItemsChanged;

                    if (toolModel.SelectedModel.Data != null)
                        toolModel.SelectedModel.Data.CollectionChanged -= Data_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Attaches the same handler set that RemoveHandlers detaches, so the two must stay
        /// symmetric. A handler added twice to the same event would fire twice.
        /// </summary>
        private void AddHandlers()
        {
            if (toolModel != null)
            {
                toolModel.SelectedTargetChanged += toolModel_SelectedTargetChanged;
                toolModel.SelectedModelChanged += toolModel_SelectedModelChanged;
                
                if (toolModel.SelectedModel != null)
                {
                    GmasParametersModel gmasModel = toolModel.SelectedModel as GmasParametersModel;
                    if (gmasModel != null)
                        gmasModel.IsValidChanged += gmasModel_IsValidChanged;
                    toolModel.SelectedModel.SelectedItemsChanged += selectedModel_SelectedItemsChanged;
                    toolModel.SelectedModel.DataChanged += selectedModel_DataChanged;
                    toolModel.SelectedModel.CompareChanged += SelectedModel_CompareChanged;

                    if (toolModel.SelectedModel.Data != null)
                        toolModel.SelectedModel.Data.CollectionChanged += Data_CollectionChanged;
                }
            }
        }

        /// <summary>
        /// Same subscriptions as the selected-model part of AddHandlers. Used when the selection
        /// changes within an already attached model.
        /// </summary>
        private void AddSelectedModelHandlers(ParametersModel selectedModel)
        {
            GmasParametersModel gmasModel = selectedModel as GmasParametersModel;
            if(gmasModel != null)
            {
                gmasModel.IsValidChanged += gmasModel_IsValidChanged;
            }
            selectedModel.DataChanged += selectedModel_DataChanged;
            selectedModel.CompareChanged += SelectedModel_CompareChanged;
            selectedModel.SelectedItemsChanged += selectedModel_SelectedItemsChanged;

            if (selectedModel.Data != null)
                selectedModel.Data.CollectionChanged += Data_CollectionChanged;
        }

        /// <summary>
        /// The sender is the GmasParametersModel that raised the event. The whole tab's IsEnabled
        /// follows its validity.
        /// </summary>
        private void gmasModel_IsValidChanged(object sender, EventArgs e)
        {
            IsEnabled = (sender as GmasParametersModel).IsValid;
        }

        /// <summary>
        /// Selection affects only Copy Value From File, which needs a writable selected row with a
        /// file value.
        /// </summary>
        private void selectedModel_SelectedItemsChanged(object sender, EventArgs e)
        {
            EnableCopyValueFromFile(IsCompareState());
        }

        /// <summary>
        /// Moves the collection handler from the old collection to the new one, so only the current
        /// collection triggers updates. Then it recomputes the data-dependent flags, for example
        /// after a reload replaces Data with an empty collection.
        /// </summary>
        private void selectedModel_DataChanged(object sender, DataChangedEventArgs e)
        {
            if ((e).New != null)
                (e).New.CollectionChanged += Data_CollectionChanged;

            if ((e).Old != null)
                (e).Old.CollectionChanged -= Data_CollectionChanged;

            EnabledOnHasData();
        }

        private void Data_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            EnabledOnHasData();
        }

        /// <summary>
        /// Dispatcher.Invoke runs the delegate synchronously on the UI thread, so collection change
        /// notifications can arrive from any thread. The nested Invoke inside EnableValueFromFile
        /// then runs on the UI thread as well.
        /// </summary>
        private void EnabledOnHasData()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                bool toEnable = GetHasData();
                SaveDataAsIsEnabled = toEnable;
                EnableValueFromFile(toEnable);
            });
        }

        /// <summary>
        /// Both the difference navigation buttons and Copy Value From File depend on the selected
        /// model being in compare mode.
        /// </summary>
        private void EnabledOnCompare()
        {
            bool compare = IsCompareState();

            NextPrevDifferenceIsEnabled = compare;
            EnableCopyValueFromFile(compare);
        }

        private bool IsCompareState()
        {
            return toolModel != null && toolModel.SelectedModel != null && toolModel.SelectedModel.Compare;
        }

        /// <summary>
        /// Enabled only in compare mode with at least one selected TreeNode whose row qualifies.
        /// For example, selecting a read-only row plus a writable row with a file value makes Any
        /// return true, so the button is enabled. Selected items that are not TreeNode are skipped
        /// by OfType.
        /// </summary>
        private void EnableCopyValueFromFile(bool compare)
        {
            CopyValueFromFileIsEnabled = compare &&
                                         toolModel != null &&
                                         toolModel.SelectedModel != null &&
                                         toolModel.SelectedModel.SelectedItems != null &&
                                         toolModel.SelectedModel.SelectedItems.OfType<TreeNode>().Any(HasSelectedWritableItem);
        }

        /// <summary>
        /// A node qualifies when its Tag is a TargetRow that is not read-only and has a non-null
        /// ValueFromFile. A node with any other Tag, or none, does not qualify.
        /// </summary>
        private bool HasSelectedWritableItem(TreeNode node)
        {
            TargetRow tagTargetRow = node.Tag as TargetRow;

            if (tagTargetRow == null)
            {
                return false;
            }

            return !tagTargetRow.IsReadOnly && tagTargetRow.ValueFromFile != null;
        }

        /// <summary>
        /// True only when a selected model has a non-null Data collection with at least one item.
        /// An empty collection (Count 0) disables Save As and Value From File.
        /// </summary>
        private bool GetHasData()
        {
            return toolModel != null &&
                   toolModel.SelectedModel != null &&
                   toolModel.SelectedModel.Data != null &&
                   toolModel.SelectedModel.Data.Count > 0;
        }

        /// <summary>
        /// When hasData is false, the &amp;&amp; stops before toolModel is read. When it is true,
        /// it came from GetHasData, which already confirmed toolModel is non-null. File-based
        /// models never enable Value From File.
        /// </summary>
        private void EnableValueFromFile(bool hasData)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                ValueFromFileIsEnabled = hasData && toolModel.SelectedModel != null && !toolModel.SelectedModel.IsFromFile;
            });
        }

        /// <summary>
        /// Exact counterpart of AddSelectedModelHandlers, applied to the previously selected model.
        /// </summary>
        private void RemoveSelectedModelHandlers(ParametersModel selectedModel)
        {
            GmasParametersModel gmasModel = selectedModel as GmasParametersModel;
            if (gmasModel != null)
            {
                gmasModel.IsValidChanged -= gmasModel_IsValidChanged;
            }
            selectedModel.DataChanged -= selectedModel_DataChanged;
            selectedModel.CompareChanged -= SelectedModel_CompareChanged;
            selectedModel.SelectedItemsChanged -= selectedModel_SelectedItemsChanged;

            if (selectedModel.Data != null)
                selectedModel.Data.CollectionChanged -= Data_CollectionChanged;
        }
        #endregion

        #region Event Handlers

        /// <summary>
        /// The ValueFromFile column appears only while the selected model is comparing. The
        /// compare-dependent buttons are then recomputed.
        /// </summary>
        private void SelectedModel_CompareChanged(object sender, EventArgs e)
        {
            _columns["ValueFromFile"].Visible = toolModel.SelectedModel.Compare;
            EnabledOnCompare();
        }

        /// <summary>
        /// Flags and columns are recomputed from the new selection first. Then the handlers move
        /// from the old model to the new one, so later events come only from the current selection.
        /// </summary>
        private void toolModel_SelectedModelChanged(object sender, SelectedModelChangedEventArgs e)
        {
            VisibleColumnsList();
            SelectedModelChanged();

            if (e.Old != null)
                RemoveSelectedModelHandlers(e.Old);

            if (e.New != null)
                AddSelectedModelHandlers(e.New);
        }

        /// <summary>
        /// The new target is passed on, but the connected state is read from
        /// toolModel.SelectedTarget. The two are expected to be the same object once the change is
        /// raised.
        /// </summary>
        private void toolModel_SelectedTargetChanged(object sender, SyreLio.Target.Model.TargetSelectionEventArgs eventArgs)
        {
            EnabledByConnectedTarget(eventArgs.NewTarget, toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected);
        }

        /// <summary>
        /// For example, a connected target with a defined device type and a selected model not
        /// loaded from a file enables device load/save, reset and upload. A file-based model or a
        /// disconnected target turns all three off.
        /// </summary>
        private void EnabledByConnectedTarget(TargetModel targetModel, bool isConnected)
        {
            bool targetConnected = IsTargetConnected(targetModel, isConnected);
            bool isEditable = targetConnected && toolModel.SelectedModel != null && !toolModel.SelectedModel.IsFromFile;

            DeviceLoadSaveIsEnabled = isEditable;
            // SelectedModelChanged calls this method after its own assignment to
            // ResetToDefaultIsEnabled. The value set here is the one that stands after a selection
            // change.
            ResetToDefaultIsEnabled = isEditable;

            EnabledUploadSnapshot(targetConnected);
        }

        private void EnabledUploadSnapshot(bool isTargetConnected)
        {
            UploadSnapshotIsEnabled = isTargetConnected && toolModel.SelectedModel != null && !toolModel.SelectedModel.IsFromFile;
        }

        /// <summary>
        /// Being connected is not enough: PersonalityUtils must also report a device type other
        /// than Undefined for the target.
        /// </summary>
        private bool IsTargetConnected(TargetModel targetModel, bool isConnected)
        {
            return isConnected && PersonalityUtils.GetTargetDeviceType(targetModel) != DeviceType.Undefined;
        }

        /// <summary>
        /// IsConnect changed
        /// </summary>
        private void SelectedTarget_CommunicationEvent(CommunicationEventData data)
        {
            // Every communication event refreshes the global buttons across all targets. The
            // per-device flags are updated only when the event concerns the selected target of an
            // assigned model.
            EnabledGlobalButtons();

            if (ToolModel != null &&
                data.TargetModel != null &&
                data.TargetModel == ToolModel.SelectedTarget)
            {
                EnabledByConnectedTarget(data.CommunicationEventType);
            }
        }

        /// <summary>
        /// Global load/save needs at least one connected target anywhere in the workspace, not just
        /// the selected one.
        /// </summary>
        private void EnabledGlobalButtons()
        {
            bool connect = MainModel.Instance.Workspace.Targets.Any((target) => target.Connected);
            GlobalLoadSaveIsEnabled = connect;
        }

        /// <summary>
        /// Only Connect and Disconnect change the flags; any other event type leaves them
        /// unchanged. The Invoke runs synchronously on the UI thread.
        /// </summary>
        private void EnabledByConnectedTarget(SyreLio.Communication.Base.CommunicationEventType type)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(delegate
            {
                if (type == SyreLio.Communication.Base.CommunicationEventType.Connect)
                {
                    EnabledByConnectedTarget(toolModel.SelectedTarget, true);
                }
                else if (type == SyreLio.Communication.Base.CommunicationEventType.Disconnect)
                {
                    EnabledByConnectedTarget(toolModel.SelectedTarget, false);
                }
            });
        }

        /// <summary>
        /// True only for a selected model loaded from a file. With no selection, the view is not in
        /// file mode.
        /// </summary>
        private void EnabledOnFileMode()
        {
            bool isFileMode = toolModel.SelectedModel != null && toolModel.SelectedModel.IsFromFile;
            IsInFileMode = isFileMode;

        }

        /// <summary>
        /// Recomputes every selection-dependent flag in sequence. Only the IsEnabled step is
        /// guarded against a null toolModel. The calls after it dereference toolModel, so a model
        /// must be assigned.
        /// </summary>
        private void SelectedModelChanged()
        {
            if (toolModel != null)
            {
                GmasParametersModel gmasModel = toolModel.SelectedModel as GmasParametersModel;
                // Models other than GmasParametersModel, including no selection, always leave the
                // tab enabled. Only the GMAS model's validity can disable it.
                IsEnabled = gmasModel == null ? true : gmasModel.IsValid;
            }
            EnabledOnHasData();
            EnabledUploadSnapshot(IsTargetConnected(toolModel.SelectedTarget, toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected));
            EnabledOnFileMode();
            EnableValueFromFile(GetHasData());
            EnabledOnCompare();
            VisibleBySelectedModelType();
            SearchIsEnabled = toolModel.SelectedModel != null;

            // Here, reset is allowed for a usable connected target or for a file-based model. The
            // EnabledByConnectedTarget call on the next line then replaces this value with its own
            // isEditable result.
            ResetToDefaultIsEnabled = IsTargetConnected(toolModel.SelectedTarget, toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected) || (toolModel.SelectedModel != null && toolModel.SelectedModel.IsFromFile);
            EnabledByConnectedTarget(toolModel.SelectedTarget, toolModel.SelectedTarget != null && toolModel.SelectedTarget.Connected);
        }

        /// <summary>
        /// Chooses the device button labels and reset texts from the kind of the selected model.
        /// Drive models get their own texts, and every other case falls back to the GMAS texts.
        /// </summary>
        private void VisibleBySelectedModelType()
        {
            if (toolModel.SelectedModel != null && !toolModel.SelectedModel.IsFromFile)
            {
                if (toolModel.SelectedModel.IsGmasTarget)
                {
                    DeviceLoadText = Resources.GMASParametresExplorerGMASLoadButtonToolTip;
                    DeviceSaveText = Resources.GMASParametresExplorerGMASSaveButtonToolTip;
                    ResetToDefaultText = Resources.ResetToDefaultText;
                    ResetToDefaultToolTipText = Resources.ResetToDefaultTooltip;
                }
                else//Drive selected
                {
                    DeviceLoadText = Resources.DriveLoadText;
                    DeviceSaveText = Resources.DriveSaveText;
                    ResetToDefaultText = Resources.ResetToDefaultDriveText;
                    ResetToDefaultToolTipText = Resources.ResetToDefaultDriveTooltip;
                }
            }
            else
            {
                // With no selection or a file-based model, device load/save is switched off and
                // the labels revert to the GMAS defaults.
                DeviceLoadSaveIsEnabled = false;
                DeviceLoadText = Resources.GMASParametresExplorerGMASLoadButtonToolTip;
                DeviceSaveText = Resources.GMASParametresExplorerGMASSaveButtonToolTip;
                ResetToDefaultText = Resources.ResetToDefaultText;
                ResetToDefaultToolTipText = Resources.ResetToDefaultTooltip;
            }
        }

        #endregion

        #region ColumnsList

        /// <summary>
        /// Without a selected model, every column check box is disabled and visibility is left as
        /// it was. Otherwise all are enabled again, ValueFromFile follows compare mode, and Min/Max
        /// show only for GMAS or system models; a drive model, for example, hides both.
        /// </summary>
        private void VisibleColumnsList()
        {
            if (toolModel.SelectedModel == null)
            {
                foreach (var item in _columns)
                {
                    item.Value.IsColumnsEnabled = false;
                }

                return;
            }

            foreach (var item in _columns)
            {
                item.Value.IsColumnsEnabled = true;
            }

            _columns["ValueFromFile"].Visible = toolModel.SelectedModel.Compare;
            _columns["Min"].Visible = toolModel.SelectedModel.IsGmasTarget || toolModel.SelectedModel.IsSystem;
            _columns["Max"].Visible = toolModel.SelectedModel.IsGmasTarget || toolModel.SelectedModel.IsSystem;
        }
        #endregion

        #region IToolRibbonTab Members

        /// <summary>
        /// The setter order matters: detach from the old model, replace it, recompute the flags,
        /// attach handlers, then apply column visibility. The value is converted with as, and the
        /// refresh then reads the model's members, so callers are expected to pass a
        /// ParametersExplorerModel.
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return toolModel;
            }
            set
            {
                RemoveHandlers();

                toolModel = value as ParametersExplorerModel;

                RefreshRibbonByToolModel();
                AddHandlers();
                VisibleColumnsList();
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Fixed key this tab reports for locating its help topic.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                return "EASII_Infrastructure_Ribbon_ParametersexplorerTab";
            }
        }

        #region IsEnabled
        /// <summary>
        /// Follows GmasParametersModel.IsValid when such a model is selected, and is true
        /// otherwise.
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }
        #endregion

        #region SaveDataAsIsEnabled

        /// <summary>
        /// True whenever the selected model has data, as computed by GetHasData.
        /// </summary>
        public bool SaveDataAsIsEnabled
        {
            get { return _saveDataAsIsEnabled; }
            set
            {
                _saveDataAsIsEnabled = value;
                OnPropertyChanged("SaveDataAsIsEnabled");
            }
        }
        #endregion
        #region NextPrevDifferenceIsEnabled

        public bool NextPrevDifferenceIsEnabled
        {
            get { return _nextPrevDifferenceIsEnabled; }
            set
            {
                _nextPrevDifferenceIsEnabled = value;
                OnPropertyChanged("NextPrevDifferenceIsEnabled");
            }
        }
        #endregion
        #region CopyValueFromFileIsEnabled

        public bool CopyValueFromFileIsEnabled
        {
            get { return _copyValueFromFileIsEnabled; }
            set
            {
                _copyValueFromFileIsEnabled = value;
                OnPropertyChanged("CopyValueFromFileIsEnabled");
            }
        }
        #endregion
        #region ValueFromFileIsEnabled

        /// <summary>
        /// Requires data and a selected model that did not come from a file; see
        /// EnableValueFromFile.
        /// </summary>
        public bool ValueFromFileIsEnabled
        {
            get { return _valueFromFileIsEnabled; }
            set
            {
                _valueFromFileIsEnabled = value;
                OnPropertyChanged("ValueFromFileIsEnabled");
            }
        }
        #endregion
        #region DeviceLoadSaveIsEnabled

        /// <summary>
        /// Set by EnabledByConnectedTarget, and forced to false by VisibleBySelectedModelType for
        /// file-based or missing selections.
        /// </summary>
        public bool DeviceLoadSaveIsEnabled
        {
            get { return _deviceLoadSaveIsEnabled; }
            set
            {
                _deviceLoadSaveIsEnabled = value;
                OnPropertyChanged("DeviceLoadSaveIsEnabled");
            }
        }
        #endregion
        #region ResetToDefaultIsEnabled

        public bool ResetToDefaultIsEnabled
        {
            get { return _resetToDefaultIsEnabled; }
            set
            {
                _resetToDefaultIsEnabled = value;
                OnPropertyChanged("ResetToDefaultIsEnabled");
            }
        }
        #endregion
        #region UploadSnapshotIsEnabled

        /// <summary>
        /// True only for a usable connected target with a non-file selected model.
        /// </summary>
        public bool UploadSnapshotIsEnabled
        {
            get { return _uploadSnapshotIsEnabled; }
            set
            {
                _uploadSnapshotIsEnabled = value;
                OnPropertyChanged("UploadSnapshotIsEnabled");
            }
        }

        #endregion

        #region GlobalLoadSaveIsEnabled

        /// <summary>
        /// Reflects whether any target in the workspace is connected, recomputed on each
        /// communication event.
        /// </summary>
        public bool GlobalLoadSaveIsEnabled
        {
            get { return _globalLoadSaveIsEnabled; }
            set
            {
                _globalLoadSaveIsEnabled = value;
                OnPropertyChanged("GlobalLoadSaveIsEnabled");
            }
        }
        #endregion
        #region IsInFileMode
        public bool IsInFileMode
        {
            get { return _isInFileMode; }
            set
            {
                _isInFileMode = value;
                OnPropertyChanged("IsInFileMode");
            }
        }
        #endregion

        #region SearchIsEnabled
        public bool SearchIsEnabled
        {
            get { return _searchIsEnabled; }
            set
            {
                _searchIsEnabled = value;
                OnPropertyChanged("SearchIsEnabled");
            }
        }
        #endregion

        #region RetainFileIsChecked

        /// <summary>
        /// The value is pushed to the model before the change is announced, so bindings observe the
        /// model already updated.
        /// </summary>
        public bool RetainFileIsChecked
        {
            get { return _retainFileIsChecked; }
            set
            {
                _retainFileIsChecked = value;
                OnRetainFileCheckedChanged();
                OnPropertyChanged("RetainFileIsChecked");
            }
        }
        #endregion
        #region DeviceSaveText

        public string DeviceSaveText
        {
            get { return _deviceSaveText; }
            set
            {
                _deviceSaveText = value;
                OnPropertyChanged("DeviceSaveText");
            }
        }
        #endregion
        #region DeviceLoadText

        public string DeviceLoadText
        {
            get { return _deviceLoadText; }
            set
            {
                _deviceLoadText = value;
                OnPropertyChanged("DeviceLoadText");
            }
        }
        #endregion
        #region ResetToDefaultText

        public string ResetToDefaultText
        {
            get { return _resetToDefaultText; }
            set
            {
                _resetToDefaultText = value;
                OnPropertyChanged("ResetToDefaultText");
            }
        }
        #endregion

        #region ResetToDefaultToolTipText

        public string ResetToDefaultToolTipText
        {
            get { return _resetToDefaultToolTipText; }
            set
            {
                _resetToDefaultToolTipText = value;
                OnPropertyChanged("ResetToDefaultToolTipText");
            }
        }
        #endregion
        #region SearchText
        /// <summary>
        /// The model's search text is updated before PropertyChanged is raised. Every assignment,
        /// including an unchanged value, is forwarded.
        /// </summary>
        public string SearchText
        {
            get { return _searchText; }
            set
            {
                _searchText = value;
                OnSearchTextChanged();
                OnPropertyChanged("SearchText");
            }
        }
        #endregion

        #region ColumnsListControlVM
        /// <summary>
        /// Holds the column chooser built in InitColumnsListControl, whose items are shared with
        /// _columns.
        /// </summary>
        public ColumnsListViewModel ColumnsListControlVM
        {
            get { return _columnsListControlVM; }
            set
            {
                _columnsListControlVM = value;
                OnPropertyChanged("ColumnsListControlVM");
            }
        }
        #endregion
        #region OpenFileCommand

        /// <summary>
        /// Command properties are assigned in InitCommands. Replacing one through its public setter
        /// raises no change notification, so a bound view keeps the old instance.
        /// </summary>
        public GalaSoft.MvvmLight.Command.RelayCommand OpenFileCommand
        {
            get;
            set;
        }
        #endregion
        #region OpenSystemFileCommand

        public GalaSoft.MvvmLight.Command.RelayCommand OpenSystemFileCommand
        {
            get;
            set;
        }
        #endregion
        #region SaveCommand

        public GalaSoft.MvvmLight.Command.RelayCommand SaveCommand
        {
            get;
            set;
        }
        #endregion

        #region SaveAsCommand

        public GalaSoft.MvvmLight.Command.RelayCommand SaveAsCommand
        {
            get;
            set;
        }
        #endregion

        #region UploadSnapshotCommand

        public GalaSoft.MvvmLight.Command.RelayCommand UploadSnapshotCommand
        {
            get;
            set;
        }
        #endregion

        #region DeviceLoadCommand

        public GalaSoft.MvvmLight.Command.RelayCommand DeviceLoadCommand
        {
            get;
            set;
        }
        #endregion

        #region DeviceSaveCommand

        public GalaSoft.MvvmLight.Command.RelayCommand DeviceSaveCommand
        {
            get;
            set;
        }
        #endregion

        #region ResetCommand

        public GalaSoft.MvvmLight.Command.RelayCommand ResetCommand
        {
            get;
            set;
        }
        #endregion

        #region GoToTargetModeCommand

        public GalaSoft.MvvmLight.Command.RelayCommand GoToTargetModeCommand
        {
            get;
            set;
        }
        #endregion

        #region GlobalLoadCommand

        public GalaSoft.MvvmLight.Command.RelayCommand GlobalLoadCommand
        {
            get;
            set;
        }
        #endregion

        #region GlobalSaveCommand

        public GalaSoft.MvvmLight.Command.RelayCommand GlobalSaveCommand
        {
            get;
            set;
        }
        #endregion

        #region OpenFileToCompare

        public GalaSoft.MvvmLight.Command.RelayCommand OpenFileToCompareCommand
        {
            get;
            set;
        }
        #endregion
        #region CopyFromFile

        public GalaSoft.MvvmLight.Command.RelayCommand CopyFromFileCommand
        {
            get;
            set;
        }
        #endregion
        #region NextDifference

        public GalaSoft.MvvmLight.Command.RelayCommand NextDifferenceCommand
        {
            get;
            set;
        }
        #endregion
        #region PrevDifference

        public GalaSoft.MvvmLight.Command.RelayCommand PrevDifferenceCommand
        {
            get;
            set;
        }
        #endregion

        #region SearchPrevCommand

        public GalaSoft.MvvmLight.Command.RelayCommand SearchPrevCommand
        {
            get;
            set;
        }
        #endregion
        #region SearchNextCommand

        public GalaSoft.MvvmLight.Command.RelayCommand SearchNextCommand
        {
            get;
            set;
        }
        #endregion
        #region TextBoxKeyDownCommand

        public GalaSoft.MvvmLight.Command.RelayCommand<KeyEventArgs> TextBoxKeyDownCommand
        {
            get;
            set;
        }
        #endregion
        #endregion
    }

}
