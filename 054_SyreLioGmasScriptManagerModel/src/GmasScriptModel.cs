using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Undo;
using SyreLio.GmasScriptManager.Model.Commands;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// One controller script: its commands in running order and its variables (the two are what a
    /// script file holds), with the editing state around them: the current and selected commands,
    /// the undo history, the junction counters and the axis and parameter caches.
    /// </summary>
    public class GmasScriptModel : ObservableObject, ICloneable
    {
        #region Events

        /// <summary>
        /// Occurs when a command's property value changes (old value, property name, command).
        /// </summary>
        public event PropItemModelValueChanged PropItemModelValueChangededEvent;

        /// <summary>
        /// Occurs before a command's comment changes.
        /// </summary>
        public event CommentChange CommentChangeEvent;

        /// <summary>
        /// Occurs when the validity of the script may have changed.
        /// </summary>
        public event EventHandler ValidScriptFileChangedEvent;

        /// <summary>
        /// Occurs when the current command changes.
        /// </summary>
        public event EventHandler CurrentCommandChangedEvent;

        /// <summary>
        /// Occurs when commands are added, removed or moved, or the list is replaced.
        /// </summary>
        public event EventHandler CommandListCollectionChangedEvent;

        /// <summary>
        /// Occurs when the selected commands change.
        /// </summary>
        public event EventHandler SelectedCommandsChangedEvent;

        /// <summary>
        /// Occurs when undo or redo becomes possible or impossible.
        /// </summary>
        public event UpdateRibbon CanUndoRedoChangedEvent;

        #endregion

        #region Members

        private BetterObservableCollection<ScriptCommand> _commandList;
        private ObservableCollection<ScriptVariable> _scriptContext = new ObservableCollection<ScriptVariable>();
        private ScriptCommand _currentCommand;
        private IList _selectedCommands;
        private UndoModel _undoRedoManager;
        private Dictionary<Type, int> _commandCounters = new Dictionary<Type, int>();
        private AxesManager _axesManager = new AxesManager();
        private ScriptParametersManager _parametersManager = new ScriptParametersManager();
        private bool _isSelected;
        private bool _subscribeToEvents = true;

        #endregion

        public GmasScriptModel()
        {
            CommandList = new BetterObservableCollection<ScriptCommand>();
            UndoRedoManager = new UndoModel();
            UndoRedoManager.SetUndoZeroPosition();
        }

        #region Saved properties

        /// <summary>
        /// Gets or sets the script commands in running order.
        /// </summary>
        public BetterObservableCollection<ScriptCommand> CommandList
        {
            get { return _commandList; }
            set
            {
                if (_commandList != value)
                {
                    if (_commandList != null)
                    {
                        _commandList.CollectionChanged -= CommandList_CollectionChanged;
                        foreach (var command in _commandList)
                        {
                            UnsubscribeCommand(command);
                        }
                    }

                    _commandList = value;

                    if (_commandList != null)
                    {
                        _commandList.CollectionChanged += CommandList_CollectionChanged;
                        foreach (var command in _commandList)
                        {
                            SubscribeCommand(command);
                        }
                    }

                    RaisePropertyChanged("CommandList");
                    OnCommandListChanged();
                }
            }
        }

        /// <summary>
        /// Gets or sets the script variables.
        /// </summary>
        public ObservableCollection<ScriptVariable> ScriptContext
        {
            get { return _scriptContext; }
            set { _scriptContext = value; }
        }

        #endregion

        #region Editing state

        /// <summary>
        /// Gets or sets the command that is current (the one edited, or the one running).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ScriptCommand CurrentCommand
        {
            get { return _currentCommand; }
            set
            {
                if (_currentCommand != value)
                {
                    _currentCommand = value;
                    RaisePropertyChanged("CurrentCommand");
                    if (CurrentCommandChangedEvent != null)
                    {
                        CurrentCommandChangedEvent(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the selected commands (the editor's selection).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public IList SelectedCommands
        {
            get { return _selectedCommands; }
            set
            {
                _selectedCommands = value;
                if (SelectedCommandsChangedEvent != null)
                {
                    SelectedCommandsChangedEvent(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Gets or sets the row a dragged command was dropped on.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public int? DropRowIndex { get; set; }

        /// <summary>
        /// Gets or sets the highest number given to each kind of junction command (loop, jump,
        /// condition...).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<Type, int> CommandCounters
        {
            get { return _commandCounters; }
            set { _commandCounters = value; }
        }

        /// <summary>
        /// Gets or sets the undo history of the script.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UndoModel UndoRedoManager
        {
            get { return _undoRedoManager; }
            set
            {
                if (_undoRedoManager != null)
                {
                    _undoRedoManager.PropertyChanged -= UndoRedoManager_PropertyChanged;
                }

                _undoRedoManager = value;

                if (_undoRedoManager != null)
                {
                    _undoRedoManager.PropertyChanged += UndoRedoManager_PropertyChanged;
                }
                OnCanUndoRedoChanged();
            }
        }

        /// <summary>
        /// Gets whether the script changed since it was last saved or loaded.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsDirty
        {
            get { return _undoRedoManager != null && !_undoRedoManager.UndoZeroPosition; }
        }

        /// <summary>
        /// Gets whether every command that is not commented out is valid.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsValid
        {
            get { return _commandList == null || _commandList.All(x => x.IsCommented || x.IsValid); }
        }

        /// <summary>
        /// Gets or sets whether this script is the one shown among the open scripts.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Gets or sets whether the script is being loaded from a file.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsLoading { get; set; }

        /// <summary>
        /// Gets or sets whether the model listens to its commands (a script that is only filled and
        /// saved does not).
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool SubscribeToEvents
        {
            get { return _subscribeToEvents; }
            set
            {
                if (_subscribeToEvents != value)
                {
                    if (_commandList != null)
                    {
                        foreach (var command in _commandList)
                        {
                            UnsubscribeCommand(command);
                        }
                    }

                    _subscribeToEvents = value;

                    if (_commandList != null)
                    {
                        foreach (var command in _commandList)
                        {
                            SubscribeCommand(command);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the script targets (axes and groups) the commands name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public AxesManager AxesManager
        {
            get { return _axesManager; }
        }

        /// <summary>
        /// Gets or sets the script parameters the commands name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ScriptParametersManager ParametersManager
        {
            get { return _parametersManager; }
        }

        /// <summary>
        /// Gets or sets the controller parameters of the target's version, by name.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Dictionary<string, ParameterBase> ParametersDictionary { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the commands read from a file on the templates of the tool's command
        /// repositories: each command is found there by its ID, and the values the file holds are
        /// copied onto a fresh clone of the template. Labels are paired again with their junction
        /// commands, and the junction counters are taken from the file.
        /// </summary>
        public void RefreshCommandList(GmasScriptManagerToolModel toolModel)
        {
            var fileCommands = CommandList.ToList();
            var refreshed = new Dictionary<ScriptCommand, ScriptCommand>();

            foreach (var fileCommand in fileCommands)
            {
                if (fileCommand is LabelCommand && (fileCommand as LabelCommand).RelatedCommand != null)
                {
                    continue;
                }

                ScriptCommand repositoryCommand = FindRepositoryCommand(toolModel, fileCommand);
                refreshed[fileCommand] = repositoryCommand != null
                    ? ScriptCommandFactory.LoadScriptCommand(repositoryCommand, fileCommand, toolModel.SelectedGmasTarget)
                    : fileCommand;
            }

            var commands = new BetterObservableCollection<ScriptCommand>();
            foreach (var fileCommand in fileCommands)
            {
                ScriptCommand command;
                LabelCommand label = fileCommand as LabelCommand;
                if (label != null && label.RelatedCommand != null)
                {
                    JunctionCommand junction = refreshed.ContainsKey(label.RelatedCommand) ? refreshed[label.RelatedCommand] as JunctionCommand : null;
                    command = junction != null ? junction.LabelCommand : label;
                    command.Comment = label.Comment;
                    command.IsCommented = label.IsCommented;
                }
                else
                {
                    command = refreshed[fileCommand];
                }
                commands.Add(command);
            }

            CommandCounters = new Dictionary<Type, int>();
            foreach (JunctionCommand junction in commands.OfType<JunctionCommand>())
            {
                Type type = junction.GetType();
                if (!CommandCounters.ContainsKey(type) || CommandCounters[type] < junction.CommandCounter)
                {
                    CommandCounters[type] = junction.CommandCounter;
                }
            }

            CommandList = commands;
        }

        /// <summary>
        /// A copy that keeps the variables and the parameters, with its own counters and caches,
        /// no selection and no listeners.
        /// </summary>
        public object Clone()
        {
            GmasScriptModel clone = (GmasScriptModel)MemberwiseClone();
            clone.ClearEvents();
            clone._commandList = null;
            clone.CommandList = new BetterObservableCollection<ScriptCommand>(_commandList ?? Enumerable.Empty<ScriptCommand>());
            clone._undoRedoManager = null;
            clone.UndoRedoManager = new UndoModel();
            clone.UndoRedoManager.SetUndoZeroPosition();
            clone._scriptContext = new ObservableCollection<ScriptVariable>(_scriptContext);
            clone._commandCounters = new Dictionary<Type, int>(_commandCounters);
            clone._axesManager = new AxesManager();
            clone._parametersManager = new ScriptParametersManager();
            clone._selectedCommands = null;
            return clone;
        }

        #endregion

        #region Private Methods

        private static ScriptCommand FindRepositoryCommand(GmasScriptManagerToolModel toolModel, ScriptCommand fileCommand)
        {
            if (string.IsNullOrEmpty(fileCommand.ID))
            {
                return null;
            }

            IDependentCommand dependent = fileCommand as IDependentCommand;
            bool isGroup = dependent != null && dependent.AxisTarget != null && dependent.AxisTarget.IsGroup;

            var repositories = isGroup
                ? new[] { toolModel.GroupCommandRepository, toolModel.AxisCommandRepository, toolModel.IndependentCommandRepository, toolModel.IOCommandRepository }
                : new[] { toolModel.AxisCommandRepository, toolModel.GroupCommandRepository, toolModel.IndependentCommandRepository, toolModel.IOCommandRepository };

            foreach (var repository in repositories)
            {
                ScriptCommand command = repository != null ? repository.FindCommandByID(fileCommand.ID) : null;
                if (command != null && command.GetType() == fileCommand.GetType())
                {
                    return command;
                }
            }
            return null;
        }

        private void ClearEvents()
        {
            PropItemModelValueChangededEvent = null;
            CommentChangeEvent = null;
            ValidScriptFileChangedEvent = null;
            CurrentCommandChangedEvent = null;
            CommandListCollectionChangedEvent = null;
            SelectedCommandsChangedEvent = null;
            CanUndoRedoChangedEvent = null;
        }

        private void SubscribeCommand(ScriptCommand command)
        {
            if (command == null || !_subscribeToEvents)
            {
                return;
            }
            UnsubscribeCommand(command);
            command.PropItemModelValueChangededEvent += Command_PropItemModelValueChangededEvent;
            command.CommentChangeEvent += Command_CommentChangeEvent;
            command.ValidScriptCommandChangedEvent += Command_ValidChanged;
            command.IsCommentedChangedEvent += Command_ValidChanged;
        }

        private void UnsubscribeCommand(ScriptCommand command)
        {
            if (command == null)
            {
                return;
            }
            command.PropItemModelValueChangededEvent -= Command_PropItemModelValueChangededEvent;
            command.CommentChangeEvent -= Command_CommentChangeEvent;
            command.ValidScriptCommandChangedEvent -= Command_ValidChanged;
            command.IsCommentedChangedEvent -= Command_ValidChanged;
        }

        private void CommandList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.OldItems != null)
            {
                foreach (ScriptCommand command in e.OldItems)
                {
                    UnsubscribeCommand(command);
                }
            }
            if (e.NewItems != null)
            {
                foreach (ScriptCommand command in e.NewItems)
                {
                    SubscribeCommand(command);
                }
            }
            OnCommandListChanged();
        }

        private void OnCommandListChanged()
        {
            if (CommandListCollectionChangedEvent != null)
            {
                CommandListCollectionChangedEvent(this, EventArgs.Empty);
            }
            OnValidScriptFileChanged();
        }

        private void Command_PropItemModelValueChangededEvent(object value, string name, ScriptCommand command)
        {
            if (PropItemModelValueChangededEvent != null)
            {
                PropItemModelValueChangededEvent(value, name, command);
            }
        }

        private void Command_CommentChangeEvent(ScriptCommand command)
        {
            if (CommentChangeEvent != null)
            {
                CommentChangeEvent(command);
            }
        }

        private void Command_ValidChanged(object sender, EventArgs e)
        {
            OnValidScriptFileChanged();
        }

        private void OnValidScriptFileChanged()
        {
            if (ValidScriptFileChangedEvent != null)
            {
                ValidScriptFileChangedEvent(this, EventArgs.Empty);
            }
        }

        private void UndoRedoManager_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CanUndo" || e.PropertyName == "CanRedo")
            {
                OnCanUndoRedoChanged();
            }
            else if (e.PropertyName == "UndoZeroPosition")
            {
                RaisePropertyChanged("IsDirty");
            }
        }

        private void OnCanUndoRedoChanged()
        {
            if (CanUndoRedoChangedEvent != null)
            {
                CanUndoRedoChangedEvent();
            }
        }

        #endregion
    }
}
