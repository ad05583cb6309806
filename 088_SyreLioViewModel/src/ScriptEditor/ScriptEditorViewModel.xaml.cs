/*
 * View model for a custom-command script editor window, wrapping one DriveCustomCmdToolModel whose
 * CommandModel holds the edited command rows. Most ribbon buttons are RelayCommands that fetch an
 * action object from ActionsRepository by its type and run it against that model. The model's
 * SetEnabledRibbonButtonsEvent, subscribed in the DriveCustomCmdToolModel setter, triggers a
 * recomputation of every button flag from the row count, the selection and the clipboard. OK and
 * Apply pass the model's command collection, file name and script path to subscribers of
 * ApplyEditableCustomCommandsEvent, and OK and Cancel close the window given as the command
 * parameter.
 */
using System.Collections.ObjectModel;
using GalaSoft.MvvmLight.Command;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using SyreLio.Core.Base;
using SyreLio.Core.Base.CustomCommands;
using SyreLio.Core.Model;
using SyreLio.Tools.Action.CustomCommands;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.View.Model.Drive;
using SyreLio.View.Model.Properties;

namespace SyreLio.View.Model.ScriptEditor
{
    /// <summary>
    /// Bindings see flag and title changes through PropertyChanged, and IHelpService supplies a
    /// fixed help key.
    /// </summary>
    public class ScriptEditorViewModel : INotifyPropertyChanged, IHelpService
    {
        /// <summary>
        /// The property setter runs first, so the model's ribbon event is hooked and the model is
        /// handed to CustomCmdToolviewModel before any flag is computed. The field initializer for
        /// _customCmdToolviewModel has already run by then, so that setter never sees a null inner
        /// view model.
        /// </summary>
        public ScriptEditorViewModel(DriveCustomCmdToolModel driveCustomCmdToolModel)
        {
            this.DriveCustomCmdToolModel = driveCustomCmdToolModel;

            // With a null model every button flag keeps its default of false and no title is set,
            // because the flag logic and SetFileName both read CommandModel.
            if (this.DriveCustomCmdToolModel != null)
            {
                OnSetEnabledRibonButtonsEvent();
                // Called once per construction, only when a model was supplied.
                DriveCustomCmdToolModel.CommandModel.AttachCommandsToPropertyChangedEvent();
            }

            // Each command receives the editor Window as its parameter, but only Cancel and OK use
            // it, to close the window.
            LoadCommandsFromFileCommand = new RelayCommand<Window>(OnLoadCommandsFromFile);
            SaveCommandsToFileCommand = new RelayCommand<Window>(OnSaveCommandsToFile);
            SaveAsCommandsToFileCommand = new RelayCommand<Window>(OnSaveAsCommandsToFile);
            CutCommandsToClipboardCommand = new RelayCommand<Window>(OnCutCommandsToClipboard);
            CopyCommandsToClipboardCommand = new RelayCommand<Window>(OnCopyCommandsToClipboard);
            PasteCommandsToClipboardCommand = new RelayCommand<Window>(OnPasteCommandsToClipboard);
            AddRowCommand = new RelayCommand<Window>(OnAddRow);
            DeleteRowCommand = new RelayCommand<Window>(OnDeleteRow);
            MoveUpCommand = new RelayCommand<Window>(OnMoveUp);
            OnMoveDownCommand = new RelayCommand<Window>(OnMoveDown);
            SelectAllCommand = new RelayCommand<Window>(OnSelectAll);
            DeselectAllCommand = new RelayCommand<Window>(OnDeselectAll);
            CancelCommand = new RelayCommand<Window>(OnCancelCommand);
            OKCommand = new RelayCommand<Window>(OnOKCommand);
            ApplayCommand = new RelayCommand<Window>(OnApplayCommand);

            // SetFileName reads DriveCustomCmdToolModel.CommandModel, so it is guarded the same
            // way as the flag setup above.
            if (this.DriveCustomCmdToolModel != null)
                SetFileName();



        }
        public ICommand LoadCommandsFromFileCommand { get; set; }
        public ICommand SaveCommandsToFileCommand { get; set; }
        public ICommand SaveAsCommandsToFileCommand { get; set; }
        public ICommand CutCommandsToClipboardCommand { get; set; }
        public ICommand CopyCommandsToClipboardCommand { get; set; }
        public ICommand PasteCommandsToClipboardCommand { get; set; }
        public ICommand AddRowCommand { get; set; }
        public ICommand DeleteRowCommand { get; set; }
        public ICommand MoveUpCommand { get; set; }
        /// <summary>
        /// Unlike its siblings this property carries an "On" prefix, and XAML bindings must use
        /// that exact name.
        /// </summary>
        public ICommand OnMoveDownCommand { get; set; }
        public ICommand SelectAllCommand { get; set; }
        public ICommand DeselectAllCommand { get; set; }
        public ICommand CancelCommand { get; set; }
        public ICommand OKCommand { get; set; }
        public ICommand ApplayCommand { get; set; }

        private void OnLoadCommandsFromFile(Window window)
        {
            // The action is found by its type, and the `as` cast yields null for any entry that
            // does not implement IActionBaseExt<IToolModel>. After loading, the title is rebuilt
            // because the model's file name may have changed.
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(LoadCommandsFromFileAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
            SetFileName();
        }

        private void OnSaveCommandsToFile(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(SaveAllCommandsToFileAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
            // Refreshed after saving, since the model's file name may be set or replaced by the
            // save.
            SetFileName();

        }

        private void OnSaveAsCommandsToFile(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(SaveAsAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
            // Save As can pick a new file, so the title is rebuilt from the model's file name
            // afterwards.
            SetFileName();

        }

        private void OnCutCommandsToClipboard(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(CutCommandsAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
            // Cutting removes rows, which changes the count and selection that the button rules
            // depend on, so the model is asked to refresh the ribbon buttons.
            DriveCustomCmdToolModel.RefreshRibbonButtons();
        }

        private void OnCopyCommandsToClipboard(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(CopyCommandsToClipboardAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
            // Copying leaves the rows untouched and only fills the clipboard, so Paste is the only
            // flag re-evaluated here.
            UpdatePasteButton();
        }

        private void OnPasteCommandsToClipboard(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(PasteCommandsAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
        }

        private void OnAddRow(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(AddCommandAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
        }

        private void OnDeleteRow(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(DeleteCommandsAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
        }

        private void OnMoveUp(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(MoveUpCommandAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
        }

        private void OnMoveDown(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(MoveDownCommandAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
        }

        private void OnSelectAll(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(SelectAllCommandsAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
        }

        private void OnDeselectAll(Window window)
        {
            IActionBaseExt<IToolModel> toolAction = ActionsRepository.Instance.GetIAction(typeof(DeselectAllCommandsAction)) as IActionBaseExt<IToolModel>;
            toolAction.Execute(DriveCustomCmdToolModel);
        }
        /// <summary>
        /// Closes without raising ApplyEditableCustomCommandsEvent, so subscribers never receive
        /// the edits made in this session.
        /// </summary>
        private void OnCancelCommand(Window window)
        {
            CloseWindow(window);

        }
        /// <summary>
        /// Raises the apply event before closing, so subscribers receive the collection while the
        /// window still exists; Apply below does the same without closing.
        /// </summary>
        private void OnOKCommand(Window window)
        {
            OnApplyEditableCustomCommandsRequested(DriveCustomCmdToolModel.CommandModel.Commands, DriveCustomCmdToolModel.CommandModel.FileName,DriveCustomCmdToolModel.CommandModel.ScriptFilePath);
            CloseWindow(window);
        }
        private void OnApplayCommand(Window window)
        {
            OnApplyEditableCustomCommandsRequested(DriveCustomCmdToolModel.CommandModel.Commands, DriveCustomCmdToolModel.CommandModel.FileName,DriveCustomCmdToolModel.CommandModel.ScriptFilePath);
        }

        /// <summary>
        /// Flags are first all set optimistically, then switched off by checks that return early
        /// once later ones cannot matter. Example with 5 rows: rows 1 to 3 selected leaves
        /// everything on; rows 0 and 2 selected is not contiguous, so both move buttons go off;
        /// rows 0 to 4 selected turns off Move Up, Move Down and Select All. Insert Row stays on in
        /// every case.
        /// </summary>
        private void OnSetEnabledRibonButtonsEvent()
        {
            SelectAllButtonEnabled = true;
            DeselectAllButtonEnabled = true;
            InsertRowButtonEnabled = true;
            DeleteRowButtonEnabled = true;
            MovesRowsUpButtonEnabled = true;
            MovesRowsDownButtonEnabled = true;
            CutButtonEnabled = true;
            CopyButtonEnabled = true;
            // Paste depends only on the clipboard, never on the rows or the selection.
            PasteButtonEnabled = !DriveCustomCmdToolModel.CommandModel.IsClipboardEmpty();
            SaveButtonEnabled = true;
            SaveAsButtonEnabled = true;
            // Save and Save As follow the filtered count, which is checked separately from the
            // total count used below.
            if (DriveCustomCmdToolModel.CommandModel.FilteredCommandsCount() == 0)
            {
                SaveButtonEnabled = false;
                SaveAsButtonEnabled = false;
            }


            // With no rows only Insert Row, Paste and possibly the save buttons remain on; the
            // later selection checks are skipped because there is nothing to select.
            if (DriveCustomCmdToolModel.CommandModel.GetCommandsCount() == 0)
            {
                SelectAllButtonEnabled = false;
                DeselectAllButtonEnabled = false;
                DeleteRowButtonEnabled = false;
                MovesRowsUpButtonEnabled = false;
                MovesRowsDownButtonEnabled = false;
                CutButtonEnabled = false;
                CopyButtonEnabled = false;
                return;
            }



            // Rows exist but none is selected: Select All and Insert Row stay on, and every button
            // that acts on a selection is disabled.
            if (DriveCustomCmdToolModel.CommandModel.NoSelectedRow())
            {
                DeselectAllButtonEnabled = false;
                DeleteRowButtonEnabled = false;
                MovesRowsUpButtonEnabled = false;
                MovesRowsDownButtonEnabled = false;
                CutButtonEnabled = false;
                CopyButtonEnabled = false;
                return;
            }

            // A selection with gaps cannot be moved as one block, so both move buttons go off; the
            // checks below still run and can only disable further.
            if (!DriveCustomCmdToolModel.CommandModel.isContinious())
            {
                MovesRowsUpButtonEnabled = false;
                MovesRowsDownButtonEnabled = false;

            }

            // A selection starting at row 0 cannot move up.
            if (DriveCustomCmdToolModel.CommandModel.GetFirstSelectedIndx() == 0)
            {
                MovesRowsUpButtonEnabled = false;
                // A selection running from row 0 to Count - 1 covers every row, so Select All and
                // Move Down are also disabled and nothing is left to check.
                if (DriveCustomCmdToolModel.CommandModel.GetLastSelectedIndx() == DriveCustomCmdToolModel.CommandModel.Commands.Count - 1)
                {
                    SelectAllButtonEnabled = false;
                    MovesRowsDownButtonEnabled = false;
                    return;
                }
            }

            // A selection ending at the last row cannot move down, e.g. rows 3 and 4 out of 5.
            if (DriveCustomCmdToolModel.CommandModel.GetLastSelectedIndx() == DriveCustomCmdToolModel.CommandModel.Commands.Count - 1)
            {
                MovesRowsDownButtonEnabled = false;
            }
        }

        /// <summary>
        /// Re-reads the clipboard state without touching the other flags.
        /// </summary>
        private void UpdatePasteButton()
        {
            PasteButtonEnabled = !DriveCustomCmdToolModel.CommandModel.IsClipboardEmpty();
        }

        /// <summary>
        /// Carries the command collection plus the model's file name and script file path.
        /// </summary>
        public delegate void ApplyEditableCustomCommandsEventHandler(ObservableCollection<CustomCommand> commands, string fileName, string filePath);
        public event ApplyEditableCustomCommandsEventHandler ApplyEditableCustomCommandsEvent;

        /// <summary>
        /// Passes the model's own collection reference rather than a copy, so subscribers share the
        /// same instance the editor keeps working on. With no subscribers, OK and Apply have no
        /// effect beyond OK closing the window.
        /// </summary>
        private void OnApplyEditableCustomCommandsRequested(ObservableCollection<CustomCommand> commands, string fileName, string filePath)
        {
            if (ApplyEditableCustomCommandsEvent != null)
            {
                ApplyEditableCustomCommandsEvent(commands, fileName, filePath);
            }
        }

        private DriveCustomCmdToolModel driveCustomCmdToolModel;
        /// <summary>
        /// Replacing the model moves the ribbon-event subscription from the old model to the new
        /// one, so stale models stop driving these flags. Assigning null just unsubscribes.
        /// </summary>
        public DriveCustomCmdToolModel DriveCustomCmdToolModel
        {
            get { return driveCustomCmdToolModel; }
            set { 

                if (driveCustomCmdToolModel!=null)
                    driveCustomCmdToolModel.SetEnabledRibbonButtonsEvent -= OnSetEnabledRibonButtonsEvent;
                // The inner view model receives the new value, even null, before the backing field
                // changes.
                CustomCmdToolviewModel.CustomCmdToolModel=value;
                driveCustomCmdToolModel = value;
                if (driveCustomCmdToolModel != null)
                    driveCustomCmdToolModel.SetEnabledRibbonButtonsEvent += OnSetEnabledRibonButtonsEvent;
            }
        }

        /// <summary>
        /// Created eagerly so the setter above can assign into it during construction.
        /// </summary>
        private DriveCustomCmdToolViewModel _customCmdToolviewModel = new DriveCustomCmdToolViewModel(false);
        public DriveCustomCmdToolViewModel CustomCmdToolviewModel
        {
            get { return _customCmdToolviewModel; }
            set { _customCmdToolviewModel = value; }
        }

        private bool selectAllButtonEnabled;
        /// <summary>
        /// This setter and the other button-flag setters notify only when the value actually
        /// changes, so the repeated assignments in OnSetEnabledRibonButtonsEvent raise no redundant
        /// events.
        /// </summary>
        public bool SelectAllButtonEnabled
        {
            get { return selectAllButtonEnabled; }
            set
            {
                if (selectAllButtonEnabled != value)
                {
                    selectAllButtonEnabled = value;
                    OnPropertyChanged("SelectAllButtonEnabled");
                }
            }
        }

        private bool deselectAllButtonEnabled;
        public bool DeselectAllButtonEnabled
        {
            get { return deselectAllButtonEnabled; }
            set
            {
                if (deselectAllButtonEnabled != value)
                {
                    deselectAllButtonEnabled = value;
                    OnPropertyChanged("DeselectAllButtonEnabled");
                }
            }
        }

        private bool insertRowButtonEnabled;
        public bool InsertRowButtonEnabled
        {
            get { return insertRowButtonEnabled; }
            set
            {
                if (insertRowButtonEnabled != value)
                {
                    insertRowButtonEnabled = value;
                    OnPropertyChanged("InsertRowButtonEnabled");
                }
            }
        }

        private bool deleteRowButtonEnabled;
        public bool DeleteRowButtonEnabled
        {
            get { return deleteRowButtonEnabled; }
            set
            {
                if (deleteRowButtonEnabled != value)
                {
                    deleteRowButtonEnabled = value;
                    OnPropertyChanged("DeleteRowButtonEnabled");
                }
            }
        }

        private bool movesRowsUpButtonEnabled;
        public bool MovesRowsUpButtonEnabled
        {
            get { return movesRowsUpButtonEnabled; }
            set
            {
                if (movesRowsUpButtonEnabled != value)
                {
                    movesRowsUpButtonEnabled = value;
                    OnPropertyChanged("MovesRowsUpButtonEnabled");
                }
            }
        }

        private bool movesRowsDownButtonEnabled;
        public bool MovesRowsDownButtonEnabled
        {
            get { return movesRowsDownButtonEnabled; }
            set
            {
                if (movesRowsDownButtonEnabled != value)
                {
                    movesRowsDownButtonEnabled = value;
                    OnPropertyChanged("MovesRowsDownButtonEnabled");
                }
            }
        }

        private bool cutButtonEnabled;
        public bool CutButtonEnabled
        {
            get { return cutButtonEnabled; }
            set
            {
                if (cutButtonEnabled != value)
                {
                    cutButtonEnabled = value;
                    OnPropertyChanged("CutButtonEnabled");
                }
            }
        }

        private bool copyButtonEnabled;
        public bool CopyButtonEnabled
        {
            get { return copyButtonEnabled; }
            set
            {
                if (copyButtonEnabled != value)
                {
                    copyButtonEnabled = value;
                    OnPropertyChanged("CopyButtonEnabled");
                }
            }
        }

        private bool pasteButtonEnabled;
        public bool PasteButtonEnabled
        {
            get { return pasteButtonEnabled; }
            set
            {
                if (pasteButtonEnabled != value)
                {
                    pasteButtonEnabled = value;
                    OnPropertyChanged("PasteButtonEnabled");
                }
            }
        }

        private bool saveAsButtonEnabled;
        /// <summary>
        /// Unlike the earlier flags, this setter notifies on every assignment, even when the value
        /// is unchanged.
        /// </summary>
        public bool SaveAsButtonEnabled
        {
            get { return saveAsButtonEnabled; }
            set
            {
                saveAsButtonEnabled = value;
                OnPropertyChanged("SaveAsButtonEnabled");
            }
        }



        private bool saveButtonEnabled;
        public bool SaveButtonEnabled
        {
            get { return saveButtonEnabled; }
            set
            {
                saveButtonEnabled = value;
                OnPropertyChanged("SaveButtonEnabled");
            }
        }

        private string fileName;
        /// <summary>
        /// Holds the window title text built by SetFileName rather than a bare file name, and
        /// notifies on every assignment.
        /// </summary>
        public string FileName
        {
            get { return fileName; }
            set
            {

                fileName = value;
                OnPropertyChanged("FileName");
            }

        }

        private bool _canRun;
        /// <summary>
        /// Notifies on every assignment; nothing in this class sets it.
        /// </summary>
        public bool CanRun
        {
            get { return _canRun; }
            set
            {
                _canRun = value;
                OnPropertyChanged("CanRun");
            }
        }

        /// <summary>
        /// A null parameter, for example from a binding with no CommandParameter, is ignored
        /// instead of closing anything.
        /// </summary>
        private void CloseWindow(Window window)
        {
            if (window != null)
                window.Close();
        }


        /// <summary>
        /// Joins the localized EditCustomCommands resource and the model's file name with " - ";
        /// for a resource text R and a file name a.cmd, the title is "R - a.cmd".
        /// </summary>
        private void SetFileName()
        {
            FileName = Properties.Resources.EditCustomCommands + " - " + DriveCustomCmdToolModel.CommandModel.FileName;
            
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// The name passed must match the property name exactly, because bindings match on that
        /// string.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        #region IHelpService members

        /// <summary>
        /// Constant key identifying this editor's help topic to IHelpService callers.
        /// </summary>
        public string HelpKey { get { return "TerminalandCommandMacros"; } }

        #endregion IHelpService members

    }


}
