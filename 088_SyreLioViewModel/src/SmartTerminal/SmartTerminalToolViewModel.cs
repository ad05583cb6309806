/*
 * Connects a smart-terminal tool model to its view: it keeps a title for the command list, puts a
 * picked command's body into the terminal text, and keeps the tool model's command list in step
 * with the terminal settings. Assigning ToolModel hooks the model's active and visible changes and
 * the settings' command-set and header changes. Becoming visible adds the file-name and
 * edit-request handlers, and becoming active reloads commands from settings. An edit request fills
 * a drive custom command model, builds a ScriptEditorViewModel over it and raises
 * ShowScriptEditorDialogEvent. Applying from that editor writes the non-empty commands back and
 * saves them to settings.
 */
using Common.Logging;
using SyreLio.Core.Base;
using SyreLio.Core.Base.CustomCommands;
using SyreLio.Core.UI.WPF;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Command.Drive;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.View.Model.Properties;
using SyreLio.View.Model.ScriptEditor;
using SyreLio.Workspace.Action;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;

namespace SyreLio.View.Model.SmartTerminal
{
    public class SmartTerminalToolViewModel : INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(SmartTerminalToolViewModel));
        /// <summary>
        /// Raised by toolModel_EditCustomCommandsEvent only after ScriptEditorVM has been set, so a
        /// handler can already read the new editor; the event args passed are null.
        /// </summary>
        public event EventHandler ShowScriptEditorDialogEvent;

        public void ActiavteShowScriptEditorDialogEvent()
        {
            // With no subscribers the event is null and nothing happens.
            if (ShowScriptEditorDialogEvent != null)
            {
                ShowScriptEditorDialogEvent(this, null);
            }
        }

        private SmartTerminalToolModel _toolModel;
        public IToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }

            set
            {
                // Handlers come off the previous model before the field is replaced, so the old
                // model's events no longer reach this view model.
                if (_toolModel != null)
                {
                    UnregisterToToolModelEvents();
                }

                // A value that is not a SmartTerminalToolModel leaves the field null, so no events
                // are hooked and the getter returns null.
                _toolModel = value as SmartTerminalToolModel;

                if (_toolModel != null)
                {
                    RegisterToToolModelEvents();
                }
                OnPropertyChanged("ToolModel");
            }
        }

        private ScriptEditorViewModel _scriptEditorVM;
        public ScriptEditorViewModel ScriptEditorVM
        {
            get
            {
                return _scriptEditorVM;
            }

            set
            {
                // The apply handler is moved from the old editor to the new one, so only the
                // current editor can write commands back.
                if (_scriptEditorVM != null)
                {
                    _scriptEditorVM.ApplyEditableCustomCommandsEvent -= new ScriptEditorViewModel.ApplyEditableCustomCommandsEventHandler(Instance_ApplyEditableCustomCommandsEvent);
                }

                _scriptEditorVM = value;

                if (_scriptEditorVM != null)
                {
                    _scriptEditorVM.ApplyEditableCustomCommandsEvent += new ScriptEditorViewModel.ApplyEditableCustomCommandsEventHandler(Instance_ApplyEditableCustomCommandsEvent);
                }
            }
        }

       
        private string customCommandsListName;
        public string CustomCommandsListName
        {
            get
            {

                return customCommandsListName;
            }
            set
            {
                customCommandsListName = value;
                OnPropertyChanged("CustomCommandsListName");
            }
        }
         
        private Command selectionChangedCommand;
        public Command SelectionChangedCommand
         {
            get
            {

                return selectionChangedCommand;
            }
            set
            {
                selectionChangedCommand = value;
                OnPropertyChanged("SelectionChangedCommand");
            }
        }

        private Command startEditCustomCommands;
        public Command StartEditCustomCommands
        {
            get
            {

                return startEditCustomCommands;
            }
            set
            {
                startEditCustomCommands = value;
                OnPropertyChanged("StartEditCustomCommands");
            }
        }

        /// <summary>
        /// No tool model is set yet, so SetCommandsTitle gives the untitled title here.
        /// </summary>
        public SmartTerminalToolViewModel() 
        {
            SelectionChangedCommand = new Command(SelectionChanged);
            startEditCustomCommands = new Command(OnCallEditCustomCommands);
            SetCommandsTitle();
        }

        private void RegisterToToolModelEvents()
        {
            _toolModel.ActiveChanged += OnToolModelActivateChanged;
            _toolModel.VisibleChanged += OnToolModelVisibleChanged;
            TerminalToolSettingsModel ts = _toolModel.SettingsModel as TerminalToolSettingsModel;
            if (ts != null)
            {
                ts.CommandsSetChanged += toolSettingCommandsSetChanged;
                ts.HeaderChanged += toolSetting_HeaderChanged;
            }
        }

        /// <summary>
        /// A header change in settings becomes the command model's file name, keeping the two names
        /// the same.
        /// </summary>
        void toolSetting_HeaderChanged(object sender, EventArgs e)
        {
            TerminalToolSettingsModel ts = _toolModel.SettingsModel as TerminalToolSettingsModel;
            if (ts == null)
                return;

            _toolModel.CommandModel.FileName = ts.Header;
        }

        private void UnregisterToToolModelEvents()
        {
            _toolModel.ActiveChanged -= OnToolModelActivateChanged;
            _toolModel.VisibleChanged -= OnToolModelVisibleChanged;
            TerminalToolSettingsModel ts = _toolModel.SettingsModel as TerminalToolSettingsModel;
            if (ts != null)
            {
                ts.CommandsSetChanged -= toolSettingCommandsSetChanged;
                ts.HeaderChanged -= toolSetting_HeaderChanged;
            }
        }

        /// <summary>
        /// Runs when the tool becomes visible; the title is refreshed first so it matches the
        /// current file name.
        /// </summary>
        private void RegisterVisableToolModelEvents()
        { 
            SetCommandsTitle();
            _toolModel.CommandModel.FileNameChangedEvent += OnFileNameChangedEvent;
             _toolModel.EditCustomCommandsEvent += toolModel_EditCustomCommandsEvent;
        }

        private void UnregisterVisableToolModelEvents()
        {
            _toolModel.CommandModel.FileNameChangedEvent -= OnFileNameChangedEvent;
            _toolModel.EditCustomCommandsEvent -= toolModel_EditCustomCommandsEvent;
        }

        /// <summary>
        /// The selected item is expected to be a CustomCommand; its body goes into
        /// AddedTerminalText, and a null selection is ignored.
        /// </summary>
        private void SelectionChanged(object obj)
        {
            if (obj == null)
            {
                return;
            }
            CustomCommand selectedCommand = obj as CustomCommand;
            _toolModel.AddedTerminalText = selectedCommand.CommandBody;
        }

        /// <summary>
        /// Nothing happens on deactivation; on activation with terminal settings, the commands are
        /// reloaded and the file name is taken from the header.
        /// </summary>
        private void OnToolModelActivateChanged(object sender, EventArgs e)
        {
            TerminalToolSettingsModel ts = _toolModel.SettingsModel as TerminalToolSettingsModel;
            if ((ts != null) && _toolModel.Active)
            {
                LoadCommandsFromToolSettingsCommands();
                _toolModel.CommandModel.FileName = ts.Header;
            }
        }

        private void OnToolModelVisibleChanged(object sender, EventArgs e)
        {
            if (_toolModel.Visible)
            {
                RegisterVisableToolModelEvents();
            }
            else
            {
                UnregisterVisableToolModelEvents();   
            }
        }

       


        private void OnCallEditCustomCommands(object obj)
        {
            TerminalEditCustomCommandsCommand editCustomCommands = new TerminalEditCustomCommandsCommand();
            editCustomCommands.Execute(ToolModel);
        }

    
        /// <summary>
        /// Refreshes the title, then copies the new file name into the settings header, the reverse
        /// of toolSetting_HeaderChanged.
        /// </summary>
        private void OnFileNameChangedEvent()
        {
            SetCommandsTitle();
            TerminalToolSettingsModel ts = ToolModel.SettingsModel as TerminalToolSettingsModel;
            if (ts != null)
            {
                ts.Header = _toolModel.CommandModel.FileName;
            }
        }

        /// <summary>
        /// Example: FileName "ops" gives CommandsTitle + "- ops", while a null or empty name gives
        /// CommandsTitle + "- " + Untitled_Text. Any exception is logged and the previous title
        /// stays.
        /// </summary>
        private void SetCommandsTitle()
        {
            try
            {
                if ((_toolModel != null) && (_toolModel.CommandModel != null) && (_toolModel.CommandModel.FileName != null) && (_toolModel.CommandModel.FileName != ""))
                {
                    CustomCommandsListName = Resources.CommandsTitle + "- " + _toolModel.CommandModel.FileName;
                }
                else
                {
                    CustomCommandsListName = Resources.CommandsTitle + "- " + Resources.Untitled_Text;
                }
            }
            catch
            {
                log.Error("Exception while trying to set Command list title");
            }
        }

        /// <summary>
        /// Handles Apply from the script editor: file name and path are taken over and the command
        /// list is rebuilt from the edited rows.
        /// </summary>
        private void Instance_ApplyEditableCustomCommandsEvent(System.Collections.ObjectModel.ObservableCollection<CustomCommand> commands, string fileName, string filePath)
        {
            try
            {
                if ((_toolModel == null) || (_toolModel.CommandModel == null)) 
                {
                    log.Error("_toolModel or  _toolModel.CommandModel == null");
                    return;
                }
                _toolModel.CommandModel.FileName = fileName;
                _toolModel.CommandModel.ScriptFilePath = filePath;
                // Clearing first makes the result a replacement, not an append; an exception after
                // this point is only logged, so the list may be left partly filled.
                _toolModel.CommandModel.Commands.Clear();
                foreach (CustomCommand cmd in commands)
                {
                    // Rows with a null or empty body are dropped, e.g. ten editor rows with three
                    // filled give three commands; kept rows are deselected.
                    if (!String.IsNullOrEmpty(cmd.CommandBody))
                    {
                        cmd.IsSelected = false;
                        _toolModel.CommandModel.Commands.Add(cmd);
                    }
                }
                SaveCommandesToToolSettingsCommands();

                if (_toolModel.CommandModel.Commands.Count == 0)
                {
                    // The empty list is still saved to settings before the user is told.
                    MessageBox.Show("The commands are empty");
                }
            }
            catch
            {
                log.Error("Exception while Apply Custom Commands");
            }
        }

        private void SaveCommandesToToolSettingsCommands()
        {
            TerminalToolSettingsModel ts = _toolModel.SettingsModel as TerminalToolSettingsModel;
            if (ts == null)
                return;

            // The handler is detached around ReplaceCommandsSet so a CommandsSetChanged raised by
            // that call does not reload the list that was just saved.
            ts.CommandsSetChanged -= toolSettingCommandsSetChanged;
            ts.ReplaceCommandsSet(_toolModel.CommandModel.Commands);
            ts.CommandsSetChanged += toolSettingCommandsSetChanged;
        }

        /// <summary>
        /// Rebuilds the tool's command list from the settings set, with the same null-or-empty body
        /// filter as the apply path.
        /// </summary>
        private void LoadCommandsFromToolSettingsCommands()         
        {
            TerminalToolSettingsModel ts = _toolModel.SettingsModel as TerminalToolSettingsModel;
            if (ts == null)
                return;
            _toolModel.CommandModel.Commands.Clear();
            ObservableCollection<CustomCommand> loadedCmdSet = ts.GetCommandsSet();

            foreach (CustomCommand cmd in loadedCmdSet)
            {
                if (!String.IsNullOrEmpty(cmd.CommandBody))
                    _toolModel.CommandModel.Commands.Add(cmd);
            }
        }

        /// <summary>
        /// Reloads commands when the settings' command set changes from elsewhere.
        /// </summary>
        void toolSettingCommandsSetChanged(object sender, EventArgs e)
        {
            TerminalToolSettingsModel ts = _toolModel.SettingsModel as TerminalToolSettingsModel;
            if (ts == null)
                return;
            LoadCommandsFromToolSettingsCommands();
        }           

        /// <summary>
        /// Opens editing: the DriveCustomCmdToolModel from ToolModelFactory gets the terminal's
        /// file name, script path and commands, then a new editor view model is built over it.
        /// </summary>
        void toolModel_EditCustomCommandsEvent()
        {
            try
            {
                IToolModel model = ToolModelFactory.Instance.GetToolModel(typeof(DriveCustomCmdToolModel).Name);
                DriveCustomCmdToolModel dcm = model as DriveCustomCmdToolModel;
                SmartTerminalToolModel stm = ToolModel as SmartTerminalToolModel;
                dcm.CommandModel.FileName = stm.CommandModel.FileName;
                dcm.CommandModel.ScriptFilePath = stm.CommandModel.ScriptFilePath;
                ObservableCollection<CustomCommand> cloneCmdSet;

                // Each command becomes a new CustomCommand in a fresh collection, so the editor
                // works on separate instances until Apply writes them back.
                if (stm.CommandModel.Commands.Count > 0)
                {
                    cloneCmdSet = new ObservableCollection<CustomCommand>();
                    foreach (CustomCommand cmd in stm.CommandModel.Commands)
                    {
                        cloneCmdSet.Add(new CustomCommand(cmd));
                    }
                    dcm.CommandModel.Commands = cloneCmdSet;
                }
                else
                {                  
                    // With no commands, InitEmptyList(10) is called so the editor still has a list
                    // to work on.
                    dcm.CommandModel.InitEmptyList(10);
                }
                dcm.CommandModel.DeselectAll();

                // Going through the property hooks this editor's apply event before the dialog is
                // requested.
                ScriptEditorVM = new ScriptEditorViewModel(dcm); 
                ActiavteShowScriptEditorDialogEvent();
            }
            catch
            {
                log.Error("Exception while Edit Custom Commands");
            }
        }

        /// <summary>
        /// Raises PropertyChanged with the given property name so bindings refresh; with no
        /// subscribers nothing happens.
        /// </summary>
        public void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
