/*
 * Ribbon view model for a command-macro editing tool. Each ribbon button is a RelayCommand whose
 * handler looks up an action by its type in ActionsRepository and runs it on the current
 * ToolModel. When a CommandSendingToolModel is assigned, the view model subscribes to its
 * SetEnabledRibbonButtonsEvent and recomputes six enable flags straight away from the model's
 * command count, selection and clipboard. That same handler runs again each time the model raises
 * the event. Copy and Cut refresh only the paste flag themselves, and every flag setter raises
 * PropertyChanged by name so bound buttons follow.
 */
using SyreLio.Ribbons.Core.ViewModel;
using SyreLio.Tools.Model;
using GalaSoft.MvvmLight.Command;
using SyreLio.Controller.Action;
using SyreLio.Tools.Action.CustomCommands;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tools
{
    /// <summary>
    /// CommandMacrosToolsRibbonVM
    /// </summary>
    class CommandMacrosToolsRibbonVM : DynamicToolVM
    {
        #region Fields ...
        /// <summary>
        /// Backing field for the general row-editing flag; it is cleared when the model has no
        /// commands or no selected row.
        /// </summary>
        private bool _buttonsIsEnabled;
        /// <summary>
        /// Backing field for the save flag; it is cleared when no command passes the model's
        /// filter.
        /// </summary>
        private bool _saveButtonIsEnabled;
        /// <summary>
        /// Backing field for the paste flag; it mirrors whether the model's clipboard holds
        /// anything.
        /// </summary>
        private bool _pasteButtonIsEnabled;
        /// <summary>
        /// Backing field for the move-down flag; it is cleared for non-contiguous selections or a
        /// selection ending on the last row.
        /// </summary>
        private bool _moveRowsDownButtonIsEnabled;
        /// <summary>
        /// Backing field for the select-all flag; it is cleared when there are no commands or when
        /// the selection already spans first to last row.
        /// </summary>
        private bool _selectAllButtonIsEnabled;
        /// <summary>
        /// Backing field for the move-up flag; it is cleared for non-contiguous selections or a
        /// selection starting at row 0.
        /// </summary>
        private bool _moveRowsUpButtonIsEnabled;
        #endregion

        #region Properties ...
        /// <summary>
        /// ToolModel
        /// </summary>
        public override IToolModel ToolModel
        {
            get
            {
                return base.ToolModel;
            }
            set
            {
                // The base stores the model first, so the type test and the handler below read the
                // new value.
                base.ToolModel = value;
                // Only a CommandSendingToolModel exposes the enable event and a CommandModel; for
                // any other model the flags and ShowTargetPanel keep whatever values they already
                // had.
                if (ToolModel is CommandSendingToolModel)
                {
                    ((CommandSendingToolModel)ToolModel).SetEnabledRibbonButtonsEvent += ToolModel_SetEnabledRibbonButtonsEvent;
                    // Runs the handler once now so the flags match the new model without waiting
                    // for its first event.
                    ToolModel_SetEnabledRibbonButtonsEvent();
                    // The target panel is shown only for tools that are not the main tool.
                    ShowTargetPanel = !ToolModel.IsMainTool;
                }
            }
        }
        /// <summary>
        /// ButtonsIsEnabled
        /// </summary>
        public bool ButtonsIsEnabled
        {
            get { return _buttonsIsEnabled; }
            set
            {
                _buttonsIsEnabled = value;
                // The change is raised with a literal name, so renaming the property without
                // updating this string silently breaks its binding.
                OnPropertyChanged("ButtonsIsEnabled");
            }
        }

        /// <summary>
        /// SaveButtonIsEnabled
        /// </summary>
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
        /// PasteButtonIsEnabled
        /// </summary>
        public bool PasteButtonIsEnabled
        {
            get { return _pasteButtonIsEnabled; }
            set
            {
                _pasteButtonIsEnabled = value;
                OnPropertyChanged("PasteButtonIsEnabled");
            }
        }
        /// <summary>
        /// MoveRowsDownButtonIsEnabled
        /// </summary>
        public bool MoveRowsDownButtonIsEnabled
        {
            get { return _moveRowsDownButtonIsEnabled; }
            set
            {
                _moveRowsDownButtonIsEnabled = value;
                OnPropertyChanged("MoveRowsDownButtonIsEnabled");
            }
        }

        /// <summary>
        /// SelectAllButtonIsEnabled
        /// </summary>
        public bool SelectAllButtonIsEnabled
        {
            get { return _selectAllButtonIsEnabled; }
            set
            {
                _selectAllButtonIsEnabled = value;
                OnPropertyChanged("SelectAllButtonIsEnabled");
            }
        }
        /// <summary>
        /// MoveRowsUpButtonIsEnabled
        /// </summary>
        public bool MoveRowsUpButtonIsEnabled
        {
            get { return _moveRowsUpButtonIsEnabled; }
            set
            {
                _moveRowsUpButtonIsEnabled = value;
                OnPropertyChanged("MoveRowsUpButtonIsEnabled");
            }
        }

        /// <summary>
        /// SaveCommand
        /// </summary>
        public RelayCommand SaveCommand { get; set; }

        /// <summary>
        /// SaveAsCommand
        /// </summary>
        public RelayCommand SaveAsCommand { get; set; }

        /// <summary>
        /// LoadCommand
        /// </summary>
        public RelayCommand LoadCommand { get; set; }

        /// <summary>
        /// SelectAllCommand
        /// </summary>
        public RelayCommand SelectAllCommand { get; set; }

        /// <summary>
        /// DeselectAllCommand
        /// </summary>
        public RelayCommand DeselectAllCommand { get; set; }

        /// <summary>
        /// CopyCommand
        /// </summary>
        public RelayCommand CopyCommand { get; set; }

        /// <summary>
        /// CutCommand
        /// </summary>
        public RelayCommand CutCommand { get; set; }

        /// <summary>
        /// PasteCommand
        /// </summary>
        public RelayCommand PasteCommand { get; set; }

        /// <summary>
        /// DeleteRowCommand
        /// </summary>
        public RelayCommand DeleteRowCommand { get; set; }

        /// <summary>
        /// InsertRowCommand
        /// </summary>
        public RelayCommand InsertRowCommand { get; set; }

        /// <summary>
        /// MoveRowUpCommand
        /// </summary>
        public RelayCommand MoveRowUpCommand { get; set; }

        /// <summary>
        /// MoveRowDownCommand
        /// </summary>
        public RelayCommand MoveRowDownCommand { get; set; }

        /// <summary>
        /// ClearCommand
        /// </summary>
        public RelayCommand ClearCommand { get; set; }
        #endregion

        #region Constructor ...
        /// <summary>
        /// Constructor
        /// </summary>
        public CommandMacrosToolsRibbonVM()
        {
            // None of the commands has a CanExecute; whether a button is usable is expressed only
            // through the IsEnabled properties.
            SaveCommand = new RelayCommand(SaveExec);
            SaveAsCommand = new RelayCommand(SaveAsExec);
            LoadCommand = new RelayCommand(LoadExec);
            SelectAllCommand = new RelayCommand(SelectAllExec);
            DeselectAllCommand = new RelayCommand(DeselectAllExec);
            CopyCommand = new RelayCommand(CopyExec);
            CutCommand = new RelayCommand(CutExec);
            PasteCommand = new RelayCommand(PasteExec);
            DeleteRowCommand = new RelayCommand(DeleteRowExec);
            InsertRowCommand = new RelayCommand(InsertRowExec);
            MoveRowUpCommand = new RelayCommand(MoveRowUpExec);
            MoveRowDownCommand = new RelayCommand(MoveRowDownExec);
            ClearCommand = new RelayCommand(ClearExec);
            // Starts true and is recomputed when a CommandSendingToolModel is assigned.
            ShowTargetPanel = true;
        }
        #endregion

        #region Commands events ...
        /// <summary>
        /// SaveExec
        /// </summary>
        private void SaveExec()
        {
            // Every Exec handler follows this shape: fetch the action by its type, cast it to
            // IActionBaseExt<IToolModel>, and execute it on the current tool model.
            var action = ActionsRepository.Instance.GetIAction(typeof(SaveAllCommandsToFileAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// SaveAsExec
        /// </summary>
        private void SaveAsExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(SaveAsAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// LoadExec
        /// </summary>
        private void LoadExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(LoadCommandsFromFileAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// SelectAllExec
        /// </summary>
        private void SelectAllExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(SelectAllCommandsAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// DeselectAllExec
        /// </summary>
        private void DeselectAllExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(DeselectAllCommandsAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// CopyExec
        /// </summary>
        private void CopyExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(CopyCommandsToClipboardAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
            // Copying changes the clipboard, so the paste flag is re-read here; the
            // selection-based flags are left to the model's event.
            UpdatePasteButton();
        }

        /// <summary>
        /// CutExec
        /// </summary>
        private void CutExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(CutCommandsAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
            // Cutting also fills the clipboard, so the paste flag is re-read in the same way as
            // after Copy.
            UpdatePasteButton();
        }

        /// <summary>
        /// PasteExec
        /// </summary>
        private void PasteExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(PasteCommandsAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// DeleteRowExec
        /// </summary>
        private void DeleteRowExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(DeleteCommandsAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// InsertRowExec
        /// </summary>
        private void InsertRowExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(AddCommandAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// MoveRowUpExec
        /// </summary>
        private void MoveRowUpExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(MoveUpCommandAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// MoveRowDownExec
        /// </summary>
        private void MoveRowDownExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(MoveDownCommandAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }

        /// <summary>
        /// ClearExec
        /// </summary>
        private void ClearExec()
        {
            var action = ActionsRepository.Instance.GetIAction(typeof(ClearCommandMacrosAction)) as IActionBaseExt<IToolModel>;
            action.Execute(ToolModel);
        }


        /// <summary>
        /// Event handler for signal that the command is ended
        /// </summary>
        private void ToolModel_SetEnabledRibbonButtonsEvent()
        {
            // Starts by setting every flag to true (paste follows the clipboard), then each check
            // below only clears flags; the early returns stop once no later check could change
            // anything.
            if (ToolModel is CommandSendingToolModel)
            {
                var tempToolModel = ToolModel as CommandSendingToolModel;
                ButtonsIsEnabled = true;
                SelectAllButtonIsEnabled = true;
                MoveRowsUpButtonIsEnabled = true;
                MoveRowsDownButtonIsEnabled = true;
                SaveButtonIsEnabled = true;
                PasteButtonIsEnabled = !tempToolModel.CommandModel.IsClipboardEmpty();
                // Save needs at least one command that passes the filter, checked apart from the
                // total count.
                if (tempToolModel.CommandModel.FilteredCommandsCount() == 0)
                {
                    SaveButtonIsEnabled = false;
                }

                // With no commands at all, editing, select-all and both moves are off, while save
                // and paste keep the values set above.
                if (tempToolModel.CommandModel.GetCommandsCount() == 0)
                {
                    ButtonsIsEnabled = false;
                    SelectAllButtonIsEnabled = false;
                    MoveRowsUpButtonIsEnabled = false;
                    MoveRowsDownButtonIsEnabled = false;
                    return;
                }

                // Commands exist but none is selected, so select-all stays on while editing and
                // both moves are off.
                if (tempToolModel.CommandModel.NoSelectedRow())
                {
                    ButtonsIsEnabled = false;
                    MoveRowsUpButtonIsEnabled = false;
                    MoveRowsDownButtonIsEnabled = false;
                    return;
                }

                // When isContinious returns false both move flags are cleared; the index checks
                // below can only clear flags further, never restore them.
                if (tempToolModel.CommandModel.isContinious() == false)
                {
                    MoveRowsUpButtonIsEnabled = false;
                    MoveRowsDownButtonIsEnabled = false;
                }

                // This holds the count, not an index, so the last valid index is lastCommandIndx -
                // 1; for example 5 commands give a last index of 4.
                int lastCommandIndx = tempToolModel.CommandModel.GetCommandsCount();
                // A selection starting at row 0 cannot move up; if it also ends on the last row
                // (rows 0 to 4 of 5), select-all and move-down are cleared too.
                if (tempToolModel.CommandModel.GetFirstSelectedIndx() == 0)
                {
                    MoveRowsUpButtonIsEnabled = false;
                    if (tempToolModel.CommandModel.GetLastSelectedIndx() == (lastCommandIndx - 1))
                    {
                        SelectAllButtonIsEnabled = false;
                        MoveRowsDownButtonIsEnabled = false;
                        return;
                    }
                }

                // A selection ending on the last row cannot move down; for example 5 commands with
                // last selected index 4.
                if (tempToolModel.CommandModel.GetLastSelectedIndx() == (lastCommandIndx - 1))
                {
                    MoveRowsDownButtonIsEnabled = false;
                }
            }
        }

        /// <summary>
        /// UpdatePasteButton
        /// </summary>
        private void UpdatePasteButton()
        {
            // Touches only the paste flag, so Copy and Cut leave the selection-based flags as the
            // last event set them.
            if (ToolModel is CommandSendingToolModel)
            {
                PasteButtonIsEnabled = !(ToolModel as CommandSendingToolModel).CommandModel.IsClipboardEmpty();
            }
        }
        #endregion
        #region Help ...

        /// <summary>
        /// Help Key
        /// </summary>
        public override string HelpKey
        {
            // Fixed key naming the help topic for this ribbon tab.
            get { return "EASII_Infrastructure_Ribbon_CommandMacrosTab"; }
        }
        #endregion
    }
}
