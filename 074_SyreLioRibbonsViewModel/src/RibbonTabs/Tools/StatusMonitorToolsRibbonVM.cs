/*
 * Ribbon view model for a status monitor tool. Eight relay commands each look up an action by type
 * in the ActionsRepository singleton and run it against the current ToolModel. Six boolean
 * properties decide which buttons are enabled. Enablement is fed back from the model: assigning
 * ToolModel moves a PropertyChanged subscription from the old model to the new one. The handler
 * then copies matching flags from a StatusMonitorToolModel into the button properties, and each of
 * those raises its own change notification for the view. Insert and Load have no enable flag here.
 */
using SyreLio.Controller.Action;
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Command;
using GalaSoft.MvvmLight.Command;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tools
{
    internal class StatusMonitorToolsRibbonVM : DynamicToolVM
    {
        #region Fields

        /// <summary>
        /// Backing fields start false, so Move Down, Move Up, Delete and Deselect All stay disabled
        /// until the model reports otherwise; the constructor turns on Select All and Save.
        /// </summary>
        private bool _moveRowDownButtonIsEnabled;
        private bool _moveRowUpButtonIsEnabled;
        private bool _deleteRowButtonIsEnabled;
        private bool _selectAllButtonIsEnabled;
        private bool _deselectAllButtonIsEnabled;
        private bool _saveButtonIsEnabled;

        #endregion Fields

        #region Properties

        public bool MoveRowDownButtonIsEnabled
        {
            get { return _moveRowDownButtonIsEnabled; }
            set
            {
                _moveRowDownButtonIsEnabled = value;
                // Notification is raised on every assignment, including one that leaves the value
                // unchanged; the other five button properties below follow the same pattern.
                OnPropertyChanged("MoveRowDownButtonIsEnabled");
            }
        }

        public bool MoveRowUpButtonIsEnabled
        {
            get { return _moveRowUpButtonIsEnabled; }
            set
            {
                _moveRowUpButtonIsEnabled = value;
                OnPropertyChanged("MoveRowUpButtonIsEnabled");
            }
        }

        public bool DeleteRowButtonIsEnabled
        {
            get { return _deleteRowButtonIsEnabled; }
            set
            {
                _deleteRowButtonIsEnabled = value;
                OnPropertyChanged("DeleteRowButtonIsEnabled"); 
            }
        }
        public bool SelectAllButtonIsEnabled
        {
            get { return _selectAllButtonIsEnabled; }
            set
            {
                _selectAllButtonIsEnabled = value;
                OnPropertyChanged("SelectAllButtonIsEnabled"); 
            }
        }
        public bool DeselectAllButtonIsEnabled
        {
            get { return _deselectAllButtonIsEnabled; }
            set
            {
                _deselectAllButtonIsEnabled = value;
                OnPropertyChanged("DeselectAllButtonIsEnabled"); 
            }
        }
        public bool SaveButtonIsEnabled
        {
            get { return _saveButtonIsEnabled; }
            set
            {
                _saveButtonIsEnabled = value;
                OnPropertyChanged("SaveButtonIsEnabled"); 
            }
        }
        /// <summary>
        ///The Tools model
        /// </summary>
        public override IToolModel ToolModel
        {
            get { return base.ToolModel; }
            set
            {
                // Detach from the outgoing model first; otherwise the replaced model would keep
                // updating this ribbon's buttons, and assigning the same model again would attach
                // the handler twice.
                if (base.ToolModel is System.ComponentModel.INotifyPropertyChanged)
                {
                    (base.ToolModel as System.ComponentModel.INotifyPropertyChanged).PropertyChanged -=
                        StatusMonitorToolsPanel_PropertyChanged;
                }
                base.ToolModel = value;
                // A model that does not raise PropertyChanged is stored but never updates the
                // buttons, which then keep their current values.
                if (base.ToolModel is System.ComponentModel.INotifyPropertyChanged)
                {
                    (base.ToolModel as System.ComponentModel.INotifyPropertyChanged).PropertyChanged +=
                        StatusMonitorToolsPanel_PropertyChanged;
                    // SetRowSelectedIndexes is called only on a model that both raises
                    // PropertyChanged and is a StatusMonitorToolModel, and only after the handler
                    // is attached, so any flag changes it raises already reach the buttons.
                    if (ToolModel is StatusMonitorToolModel)
                    {
                        ((StatusMonitorToolModel) ToolModel).SetRowSelectedIndexes();
                    }
                }
            }
        }

        public RelayCommand MoveRowDownCommand { get; set; }
        public RelayCommand MoveRowUpCommand { get; set; }
        public RelayCommand DeleteRowCommand { get; set; }
        public RelayCommand InsertRowCommand { get; set; }
        public RelayCommand SelectAllCommand { get; set; }
        public RelayCommand DeselectAllCommand { get; set; }
        public RelayCommand SaveCommand { get; set; }
        public RelayCommand LoadCommand { get; set; }

        #endregion
        #region Methods
        public StatusMonitorToolsRibbonVM()
        {
            // Select All and Save are enabled before any model is attached; the other four flags
            // stay false until the model raises their names.
            SelectAllButtonIsEnabled = true;
            SaveButtonIsEnabled = true;
            // Each command has no can-execute predicate, so availability in the view comes only
            // from the IsEnabled properties above.
            LoadCommand = new RelayCommand(LoadExec);
            SaveCommand = new RelayCommand(SaveExec);
            DeleteRowCommand = new RelayCommand(DeleteRowExec);
            InsertRowCommand = new RelayCommand(InsertRowExec);
            SelectAllCommand = new RelayCommand(SelectAllExec);
            DeselectAllCommand = new RelayCommand(DeselectAllExec);
            MoveRowUpCommand = new RelayCommand(MoveRowUpExec);
            MoveRowDownCommand = new RelayCommand(MoveRowDownExec);
            ShowTargetPanel = true;
        }
        
        /// <summary>
        /// Execute the LoadStatusMonitorFileAction action
        /// </summary>
        private void LoadExec()
        {
            // Every Exec method follows this pattern: look up the action by its type and execute
            // it with the current ToolModel. The lookup must yield an IActionBaseExt<IToolModel>,
            // since the as cast gives null for any other result.
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(LoadStatusMonitorFileAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// Execute the SaveStatusMonitorFileAction action
        /// </summary>
        private void SaveExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(SaveStatusMonitorFileAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
         

        /// <summary>
        /// Execute the DeleteStatusMonitorRowsAction action
        /// </summary>
        private void DeleteRowExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(DeleteStatusMonitorRowsAction)) as
                    IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
        /// <summary>
        /// Execute the InsertStatusMonitorRowAction action
        /// </summary>
        private void InsertRowExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(InsertStatusMonitorRowAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
        /// <summary>
        /// Execute the SelectAllStatusMonitorAction action
        /// </summary>
        private void SelectAllExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(SelectAllStatusMonitorAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
        /// <summary>
        /// Execute the DeselectAllStatusMonitorAction action
        /// </summary>
        private void DeselectAllExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(DeselectAllStatusMonitorAction)) as
                    IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// Execute the MoveUpStatusMonitorAction action
        /// </summary>
        private void MoveRowUpExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(MoveUpStatusMonitorAction)) as
                IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }
        /// <summary>
        /// Execute the MoveDownStatusMonitorAction action
        /// </summary>
        private void MoveRowDownExec()
        {
            IActionBaseExt<IToolModel> action =
                ActionsRepository.Instance.GetIAction(typeof(MoveDownStatusMonitorAction)) as
                IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// Statuses monitor Tools panel model property changed event
        /// </summary>
        /// <param name="sender">Event sender</param>
        /// <param name="e">Event parameters</param>
        private void StatusMonitorToolsPanel_PropertyChanged(object sender, 
            System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The sender argument is not used; the flags are read from the current ToolModel, and
            // events are ignored while it is not a StatusMonitorToolModel.
            StatusMonitorToolModel model = ToolModel as StatusMonitorToolModel;
            if (model == null) return;
            // Case strings must match the names the model raises exactly, including the mixed
            // IsEnable and IsEnabled prefixes; names not listed leave every button unchanged.
            switch (e.PropertyName)
            {
                case "IsEnableMoveRowsDown":
                    {
                        MoveRowDownButtonIsEnabled = model.IsEnableMoveRowsDown; 
                    }
                    break;
                case "IsEnableMoveRowsUp":
                    {
                        MoveRowUpButtonIsEnabled = model.IsEnableMoveRowsUp; 
                    }
                    break;
                case "IsEnabledDeleteRows":
                    {
                        // Example: the model raises "IsEnabledDeleteRows" with that flag true, so
                        // DeleteRowButtonIsEnabled becomes true and raises its own notification,
                        // enabling the Delete button.
                        DeleteRowButtonIsEnabled = model.IsEnabledDeleteRows; 
                    }
                    break;
                case "IsEnabledSelectAllRows":
                    {
                        SelectAllButtonIsEnabled = model.IsEnabledSelectAllRows; 
                    }
                    break;
                case "IsEnabledDeselectAllRows":
                    {
                        DeselectAllButtonIsEnabled = model.IsEnabledDeselectAllRows; 
                    }
                    break;
                case "IsEnabledSaveRows":
                    {
                        SaveButtonIsEnabled = model.IsEnabledSaveRows; 
                    }
                    break;
            }
        }
        #endregion Methods
    } 
}
