/*
 * Ribbon tab view model that forwards ribbon button commands to an attached
 * ECAMTableEditorViewModel and keeps button states, labels and tooltips in step with the selected
 * target and the current sheet. The ToolModel setter moves the SelectedTargetChanged and
 * VisibleChanged subscriptions from the old model to the new one. Those handlers toggle the file
 * panel and switch between drive and non-drive button texts. A static ECAMGuiEventData
 * subscription, made in the constructor, takes the add and delete table commands from the current
 * sheet whenever it changes. The CanExecute predicates read the target's connection state and the
 * tables' applied and active flags, and several execute handlers dereference _toolModel without a
 * null check, so ToolModel must be set before those buttons fire.
 */
namespace SyreLio.Ribbons.ViewModel.RibbonTabs
{
    using SyreLio.Ribbons.Core.ViewModel;
    using GalaSoft.MvvmLight.Command;
    using System;
    using System.Linq;
    using SyreLio.Ribbons.ViewModel.Properties;
    using SyreLio.ECAMTableEditor.ViewModel;
    using SyreLio.Target.Model;
    using Microsoft.Practices.Prism.Commands;
    using SyreLio.Core.UI;
    using SyreLio.Core.UI.WPF;
    using SyreLio.ECAMTableEditor.Model;
    using SyreLio.ECAMTableEditor.ViewModel.Commands;
    using SyreLio.Tools.Model;

    /// <summary>
    /// Satisfies IToolRibbonTab through the ToolModel property; the button state properties below
    /// exist for the ribbon view to bind to.
    /// </summary>
    public class ECAMTableEditorRibbonViewModel : RibbonViewModelBase, IToolRibbonTab
    {
        #region Private members
        #region Fields

        /// <summary>
        /// Starts true and is compared with the target's IsDirectAccessDrive result in the
        /// selection handler, so this initial value decides whether the first refresh happens
        /// without a first-selection event.
        /// </summary>
        private bool _driveSaveIsVisible = true;
        private bool _tableManagementButtonsIsEnabled = true;
        private bool _filePanelIsEnabled = true;
        private bool _activateAllButtonIsEnabled = true;
        private bool _deactivateAllButtonIsEnabled = true;
        /// <summary>
        /// The label and tooltip strings stay null until the selection handler fills them from
        /// Resources.
        /// </summary>
        private string _activateAllButtonText;
        private string _deactivateAllButtonText;
        private string _activateAllButtonToolTip;
        private string _deactivateAllButtonToolTip;
        /// <summary>
        /// These DelegateCommand fields are not built here; the sheet-change handler copies them
        /// from the current sheet model.
        /// </summary>
        private DelegateCommand deleteTableCommand;
        private DelegateCommand deleteAllTableCommand;
        private DelegateCommand addTableCommand;
        /// <summary>
        /// Created once in the constructor and called with ToolModel as their parameter.
        /// </summary>
        private CommandImpl _saveFileCommand;
        private CommandImpl _saveAsFileCommand;
        /// <summary>
        /// Holds the tool model only when it is an ECAMTableEditorViewModel; any other IToolModel
        /// value leaves this null.
        /// </summary>
        private ECAMTableEditorViewModel _toolModel;

        #endregion
        #endregion

        #region RibbonLayout Properties
        /// <summary>
        /// Each setter in this region calls OnPropertyChanged on every assignment, even when the
        /// value is unchanged.
        /// </summary>
        public bool DriveSaveIsVisible
        {
            get
            {
                return _driveSaveIsVisible;
            }
            set
            {
                _driveSaveIsVisible = value;
                OnPropertyChanged("DriveSaveIsVisible");
            }
        }

        public bool TableManagementButtonsIsEnabled
        {
            get
            {
                return _tableManagementButtonsIsEnabled;
            }
            set
            {
                _tableManagementButtonsIsEnabled = value;
                OnPropertyChanged("TableManagementButtonsIsEnabled");
            }
        }

        public bool FilePanelIsEnabled
        {
            get
            {
                return _filePanelIsEnabled;
            }
            set
            {
                _filePanelIsEnabled = value;
                OnPropertyChanged("FilePanelIsEnabled");
            }
        }

        public bool ActivateAllButtonIsEnabled
        {
            get
            {
                return _activateAllButtonIsEnabled;
            }
            set
            {
                _activateAllButtonIsEnabled = value;
                OnPropertyChanged("ActivateAllButtonIsEnabled");
            }
        }

        public bool DeactivateAllButtonIsEnabled
        {
            get
            {
                return _deactivateAllButtonIsEnabled;
            }
            set
            {
                _deactivateAllButtonIsEnabled = value;
                OnPropertyChanged("DeactivateAllButtonIsEnabled");
            }
        }

        public string ActivateAllButtonText
        {
            get
            {
                return _activateAllButtonText;
            }
            set
            {
                _activateAllButtonText = value;
                OnPropertyChanged("ActivateAllButtonText");
            }
        }

        public string DeactivateAllButtonText
        {
            get
            {
                return _deactivateAllButtonText;
            }
            set
            {
                _deactivateAllButtonText = value;
                OnPropertyChanged("DeactivateAllButtonText");
            }
        }

        public string ActivateAllButtonToolTip
        {
            get
            {
                return _activateAllButtonToolTip;
            }
            set
            {
                _activateAllButtonToolTip = value;
                OnPropertyChanged("ActivateAllButtonToolTip");
            }
        } 

        public string DeactivateAllButtonToolTip
        {
            get
            {
                return _deactivateAllButtonToolTip;
            }
            set
            {
                _deactivateAllButtonToolTip = value;
                OnPropertyChanged("DeactivateAllButtonToolTip");
            }
        } 
        #endregion

        #region ECAM Properties
        /// <summary>
        /// Assigned in the constructor, where each one is wired to a private handler below.
        /// </summary>
        public RelayCommand CreateNewSheetComamnd { get; set; }

        public RelayCommand OpenFileCommand { get; set; }

        public RelayCommand SaveFileCommand { get; set; }

        public RelayCommand SaveASFileCommand { get; set; }

        public RelayCommand DriveSaveCommand { get; set; }

        public RelayCommand ActivateAllCommand { get; set; }

        public RelayCommand DeactivateAllCommand { get; set; }

        public RelayCommand ApplyAllCommand { get; set; }

        /// <summary>
        /// The table command properties notify on assignment so that bindings follow the commands
        /// of the newly current sheet.
        /// </summary>
        public DelegateCommand DeleteTableCommand
        {
            get
            {
                return this.deleteTableCommand;
            }
            set
            {
                this.deleteTableCommand = value;
                this.OnPropertyChanged("DeleteTableCommand");
            }
        }

        public DelegateCommand DeleteAllTableCommand
        {
            get
            {
                return this.deleteAllTableCommand;
            }
            set
            {
                this.deleteAllTableCommand = value;
                this.OnPropertyChanged("DeleteAllTableCommand");
            }
        }

        public DelegateCommand AddTableCommand
        {
            get
            {
                return this.addTableCommand;
            }
            set
            {
                this.addTableCommand = value;
                this.OnPropertyChanged("AddTableCommand");
            }
        }

        /// <summary>
        /// Assigning a new model detaches this ribbon from the previous one and attaches it to the
        /// new one.
        /// </summary>
        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }

            set
            {
                // Unsubscribing first stops a replaced model from continuing to drive this
                // ribbon's state.
                if (_toolModel != null)
                {
                    _toolModel.SelectedTargetChanged -= _toolModel_SelectedTargetChanged;
                    _toolModel.VisibleChanged -= _toolModel_VisibleChanged;
                }

                // The as cast turns a model of any other type into null, so the getter then
                // returns null and no handlers are attached.
                this._toolModel = value as ECAMTableEditorViewModel;

                if (_toolModel != null)
                {
                    _toolModel.SelectedTargetChanged += _toolModel_SelectedTargetChanged;
                    _toolModel.VisibleChanged += _toolModel_VisibleChanged;
                }
            }
        }

        #endregion

        #region Private Methods
        /// <summary>
        /// When the tool becomes visible, the selection handler runs again with null arguments.
        /// Because eventArgs is null, the first-selection branch cannot fire, and the labels
        /// refresh only if DriveSaveIsVisible no longer matches the target type.
        /// </summary>
        void _toolModel_VisibleChanged(object sender, EventArgs e)
        {
            if (ToolModel.Visible)
            {
                _toolModel_SelectedTargetChanged(null, null);
            }
        }

        /// <summary>
        /// Disables the file panel when there is no model or no selected target; otherwise enables
        /// it and decides whether the drive-specific or the all-tables labels apply.
        /// </summary>
        void _toolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            if (ToolModel == null || ToolModel.SelectedTarget == null)
            {
                FilePanelIsEnabled = false;
                return;
            }

            FilePanelIsEnabled = true;

            if (this._toolModel == null || this._toolModel.SelectedTarget == null)
            {
                return;
            }

            // The labels refresh either on a first selection, where OldTarget is null, or on a
            // mismatch. Example: DriveSaveIsVisible is true from the start and a non-drive target
            // arrives through VisibleChanged. True differs from false, so the branch runs and sets
            // the "all" texts. A second call with the same target finds false equal to false and
            // skips.
            if ((eventArgs != null && eventArgs.OldTarget == null)
                || this.DriveSaveIsVisible != this._toolModel.SelectedTarget.IsDirectAccessDrive())
            {
                // Direct-access drives show the drive save button and get single
                // activate/deactivate texts; other targets hide it and get the "all" variants.
                if (this._toolModel.SelectedTarget.IsDirectAccessDrive())
                {
                    this.DriveSaveIsVisible = true;
                    ActivateAllButtonText = Resources.ActivateButtonText;
                    DeactivateAllButtonText = Resources.DeactivateButtonText;
                    ActivateAllButtonToolTip = Resources.EcamTableEditorActivateButtonToolTip;
                    DeactivateAllButtonToolTip = Resources.EcamTableEditorDeactivateButtonToolTip;
                }
                else
                {
                    this.DriveSaveIsVisible = false;
                    ActivateAllButtonText = Resources.ActivateAllButtonText;
                    DeactivateAllButtonText = Resources.DeactivateAllButtonText;
                    ActivateAllButtonToolTip = Resources.EcamTableEditorActivateAllButtonToolTip;
                    DeactivateAllButtonToolTip = Resources.EcamTableEditorDeactivateAllButtonToolTip;
                }
            }
        }

        /// <summary>
        /// Runs on the application dispatcher so the bound properties change on the UI thread.
        /// Activate is enabled only while no table is active. For DriveECAM sheets, Deactivate
        /// mirrors whether any table is active; for any other table type it is always enabled.
        /// </summary>
        private void UpdateActiveDeactivrButtonsVisibility()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                ActivateAllButtonIsEnabled = !_toolModel.Model.CurrentSheetModel.IsOneOfTheTablesActive;
                if (_toolModel.Model.CurrentSheetModel.TableType == TableTypes.DriveECAM)
                {
                    DeactivateAllButtonIsEnabled = _toolModel.Model.CurrentSheetModel.IsOneOfTheTablesActive;
                }
                else
                {
                    DeactivateAllButtonIsEnabled = true;
                }
            });
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Subscribes to the static ECAM GUI event before wiring the commands. Only DriveSave,
        /// ApplyAll, ActivateAll and DeactivateAll receive CanExecute predicates; the others are
        /// given none.
        /// </summary>
        public ECAMTableEditorRibbonViewModel()
        {
            ECAMGuiEventData.Subscribe(ECAMGuiEventHandler);
            CreateNewSheetComamnd = new RelayCommand(CreateNewSheetExec);
            OpenFileCommand = new RelayCommand(OpenFileExec);
            SaveFileCommand = new RelayCommand(SaveFileExec);
            SaveASFileCommand = new RelayCommand(SaveASFileExec);
            DriveSaveCommand = new RelayCommand(DriveSaveExec, DriveSaveCanExec);

            _saveFileCommand = new SaveECAM_File();
            _saveAsFileCommand = new SaveAsECAM_File();

            ApplyAllCommand = new RelayCommand(ApplyAllExec, ApplyAllCommandCanExecute);
            ActivateAllCommand = new RelayCommand(ActivateAllExec, ActivateAllCommandCanExecute);
            DeactivateAllCommand = new RelayCommand(DeactivateAllExec, DeactivateCommandCanExecute);
        }

        /// <summary>
        /// Reacts only to CurrentSheetModelChanged and ignores other event types. When the model or
        /// sheet is missing, it disables the table buttons but keeps the previously assigned table
        /// commands.
        /// </summary>
        private  void  ECAMGuiEventHandler(ECAMGuiEventData sender)
        {
            ECAMGuiEventTypes ecamGuiEventTypes = sender.EventType;                   
                switch (ecamGuiEventTypes)
                {                 
                    case ECAMGuiEventTypes.CurrentSheetModelChanged:
                        if ((this._toolModel != null) && (this._toolModel.Model != null) && (this._toolModel.Model.CurrentSheetModel != null))
                        {
                            this.TableManagementButtonsIsEnabled = true;
                            this.DeleteAllTableCommand = this._toolModel.Model.CurrentSheetModel.cmdDeleteAllTables;
                            this.DeleteTableCommand = this._toolModel.Model.CurrentSheetModel.cmdDeleteTable;
                            this.AddTableCommand = this._toolModel.Model.CurrentSheetModel.cmdAddTable;
                        }
                        else
                        {
                            this.TableManagementButtonsIsEnabled = false;
                        }
                        break;
                }
        }  
        #endregion

        #region Command handler
        /// <summary>
        /// Returns without action when there is no model or target. Otherwise it picks the drive or
        /// the Gmas activate command by target type and passes true as the parameter;
        /// DeactivateAllExec follows the same pattern.
        /// </summary>
        private void ActivateAllExec()
        {
            if (this._toolModel == null || this._toolModel.SelectedTarget == null)
            {
                return;
            }
            if (this._toolModel.SelectedTarget.IsDirectAccessDrive() == true)
            {
                this._toolModel.DriveActivateCommand.Execute(true);
            }
            else
            {
                this._toolModel.GmasActivateCommand.Execute(true);
            }
        }

        private void DeactivateAllExec()
        {
            if (this._toolModel == null || this._toolModel.SelectedTarget == null)
            {
                return;
            }
            if (this._toolModel.SelectedTarget.IsDirectAccessDrive() == true)
            {
                this._toolModel.DriveDeactivateCommand.Execute(true);
            }
            else
            {
                this._toolModel.GmasDeactivateCommand.Execute(true);
            }
        }

        /// <summary>
        /// Dereferences _toolModel directly, so it needs a set tool model;
        /// ApplyAllCommandCanExecute returns false when there is none.
        /// </summary>
        private void ApplyAllExec()
        {
            this._toolModel.ActualDownloadCommand.Execute(true);
        }

        /// <summary>
        /// Passes the tool model itself as the command parameter.
        /// </summary>
        private void CreateNewSheetExec()
        {
            _toolModel.CreateNewSheetComamnd.Execute(_toolModel);
        }

        /// <summary>
        /// Queries CanExecute and calls Execute with the same ToolModel instance, so the open
        /// happens only when the tool model's command allows it.
        /// </summary>
        private void OpenFileExec()
        {
            if (_toolModel.OpenFileCommand.CanExecute(ToolModel))
            {
                _toolModel.OpenFileCommand.Execute(ToolModel);
            }                      
        }

        /// <summary>
        /// Uses this class's own save command instead of a command on the tool model, and is
        /// guarded by that command's CanExecute.
        /// </summary>
        private void SaveFileExec()
        {
            if (_saveFileCommand.CanExecute(ToolModel))
            {
                _saveFileCommand.Execute(this.ToolModel);
            }
        }

        private void SaveASFileExec()
        {
            if (_saveAsFileCommand.CanExecute(ToolModel))
            {
                _saveAsFileCommand.Execute(this.ToolModel);
            }
        }

        /// <summary>
        /// Has no guard of its own; the only check comes through DriveSaveCanExec on the
        /// RelayCommand.
        /// </summary>
        private void DriveSaveExec()
        {
            this._toolModel.SendSaveCommandToDriveCommand.Execute(this._toolModel);  
        }
        
        /// <summary>
        /// Guards only Model and CurrentSheetModel; _toolModel itself must be non-null.
        /// DeleteTableExec and DeleteAllTablesExec follow the same pattern.
        /// </summary>
        private void AddTableExec()
        {
            if (this._toolModel.Model == null || this._toolModel.Model.CurrentSheetModel == null)
            {
                return;
            }
            this._toolModel.Model.CurrentSheetModel.cmdAddTable.Execute();
        }

        private void DeleteTableExec()
        {
            if (this._toolModel.Model == null || this._toolModel.Model.CurrentSheetModel == null)
            {
                return;
            }
            this._toolModel.Model.CurrentSheetModel.cmdDeleteTable.Execute();
        }

        private void DeleteAllTablesExec()
        {
            if (this._toolModel.Model == null || this._toolModel.Model.CurrentSheetModel == null)
            {
                return;
            } 
            this._toolModel.Model.CurrentSheetModel.cmdDeleteAllTables.Execute();
        }
        #endregion

        #region CanExecute

        /// <summary>
        /// Returns false when any link in the chain to SendSaveCommandToDriveCommand is null;
        /// otherwise defers to that command's own CanExecute.
        /// </summary>
        private bool DriveSaveCanExec()
        {
            if (this._toolModel == null || this._toolModel.Model == null || this._toolModel.SendSaveCommandToDriveCommand == null)
            {
                return false;
            }

            return this._toolModel.SendSaveCommandToDriveCommand.CanExecute(this._toolModel);
        }

        /// <summary>
        /// Requires a non-null model and target, a connected target, and a current sheet with a
        /// selected table before the table-type rules apply.
        /// </summary>
        private bool ApplyAllCommandCanExecute()
        {
            if (this._toolModel == null || this.ToolModel.SelectedTarget == null)
            {
                return false;
            }
            if (this.ToolModel.SelectedTarget.Connected == false)
            {
                return false;
            }
            if (this._toolModel.Model == null || this._toolModel.Model.CurrentSheetModel == null || this._toolModel.Model.CurrentSheetModel.SelectedTable == null)
            {
                return false;
            }
            // For GmasECAM sheets with CommonTablePoints set, only Tables[0] counts. Tables
            // [applied, not applied] therefore gives false, while without common points the same
            // list gives true because one table is unapplied. An empty list gives false in both
            // cases.
            if (this._toolModel.Model.CurrentSheetModel.TableType == TableTypes.GmasECAM)
            {
                if (this._toolModel.Model.CurrentSheetModel.CommonTablePoints == true)
                {
                    if (this._toolModel.Model.CurrentSheetModel.Tables.Count == 0)
                    {
                        return false;
                    }

                    return !this._toolModel.Model.CurrentSheetModel.Tables[0].IsApplied;
                }
                else
                {
                    if (!this._toolModel.Model.CurrentSheetModel.Tables.Any(t => t.IsApplied == false))
                    {
                        return false;
                    }
                }
                return true;
            }
            // For other table types, the command stays enabled while the selected table is
            // unapplied. Once it is applied, the command is enabled only if some table reports
            // IsDataDirtyAfterApply.
            if (this._toolModel.Model.CurrentSheetModel.SelectedTable.IsApplied == true)
            {
                if (!this._toolModel.Model.CurrentSheetModel.Tables.Any(t => t.IsDataDirtyAfterApply == true))
                {
                    return false;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Shares the same connection and selection guards. Gmas sheets stay enabled while any
        /// table is inactive; other types look only at whether the selected table is inactive.
        /// </summary>
        private bool ActivateAllCommandCanExecute()
        {
            if (this._toolModel == null || this.ToolModel.SelectedTarget == null)
            {
                return false;
            }
            if (this.ToolModel.SelectedTarget.Connected == false)
            {
                return false;
            }
            if (this._toolModel.Model == null || this._toolModel.Model.CurrentSheetModel == null || this._toolModel.Model.CurrentSheetModel.SelectedTable == null)
            {
                return false;
            }
            if (this._toolModel.Model.CurrentSheetModel.TableType == TableTypes.GmasECAM)
            {
                if (!this._toolModel.Model.CurrentSheetModel.Tables.Any(t => t.IsECAMActive == false))
                {
                    return false;
                }
            }
            else if (this._toolModel.Model.CurrentSheetModel.SelectedTable.IsECAMActive == true)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// After the shared guards, Gmas sheets are always enabled. Other types are enabled only
        /// when the selected table is active.
        /// </summary>
        private bool DeactivateCommandCanExecute()
        {
            if (this._toolModel == null || this.ToolModel.SelectedTarget == null)
            {
                return false;
            }
            if (this.ToolModel.SelectedTarget.Connected == false)
            {
                return false;
            }
            if (this._toolModel.Model == null || this._toolModel.Model.CurrentSheetModel == null || this._toolModel.Model.CurrentSheetModel.SelectedTable == null)
            {
                return false;
            }
            if (this._toolModel.Model.CurrentSheetModel.TableType == TableTypes.GmasECAM)
            {
                return true;
            }
            else
            {
                if (this._toolModel.Model.CurrentSheetModel.SelectedTable.IsECAMActive == false)
                {
                    return false;
                }
            }

            return true;
        }
 #endregion
        /// <summary>
        /// Returns the drive help key only when the current sheet exists and is DriveECAM; a
        /// missing model or sheet, or any other table type, falls through to the other key.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                if ((this._toolModel != null) && (this._toolModel.Model != null) && (this._toolModel.Model.CurrentSheetModel != null) && (this._toolModel.Model.CurrentSheetModel.TableType == TableTypes.DriveECAM))
                {
                    return "EASII_Infrastructure_Ribbon_DriveECAMTableEditorTab";
                }
                return "EASII_Infrastructure_Ribbon_MaestroECAMTableEditorTab";
            }
        }
    }
}
