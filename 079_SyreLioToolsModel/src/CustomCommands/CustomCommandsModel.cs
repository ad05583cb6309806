using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Common.Logging;
using SyreLio.Core.Base.CustomCommands;

namespace SyreLio.Tools.Model.CustomCommands
{
    /// <summary>
    /// The table of custom commands behind the terminal and the command macros tool: the rows, their
    /// selection, a clipboard for cut/copy/paste of rows, and reading and writing script files.
    /// Rows are numbered from 1 (CustomCommand.Index) in table order.
    /// A script file is XML: &lt;CustomCommands&gt;&lt;Command Name="" Body="" Comment=""/&gt;...
    /// </summary>
    public class CustomCommandsModel
    {
        #region Fields

        private static readonly ILog log = LogManager.GetLogger(typeof(CustomCommandsModel));

        /// <summary>
        /// Rows a new macros table starts with.
        /// </summary>
        public const int initialNumOfCommands = 10;

        private const string RootElement = "CustomCommands";
        private const string CommandElement = "Command";
        private const string NameAttribute = "Name";
        private const string BodyAttribute = "Body";
        private const string CommentAttribute = "Comment";

        // Shared by all tables, so rows copied in one can be pasted in another.
        private static readonly List<CustomCommand> _clipboard = new List<CustomCommand>();

        private ObservableCollection<CustomCommand> _commands = new ObservableCollection<CustomCommand>();
        private string _fileName;

        #endregion

        #region Constructors

        public CustomCommandsModel()
        {
        }

        /// <summary>
        /// Starts with numOfCommands empty rows.
        /// </summary>
        public CustomCommandsModel(int numOfCommands)
        {
            InitEmptyList(numOfCommands);
        }

        #endregion

        #region Events

        /// <summary>
        /// Raised when the selected rows change.
        /// </summary>
        public event SelectionChange SelectionChangeEvent;

        public event FileNameChangedHandler FileNameChangedEvent;

        /// <summary>
        /// Raised when a field of a row, or a whole row (replace true), is set.
        /// </summary>
        public event CommandChangedEventHandler CommandChangedEvent;

        #endregion

        #region Properties

        /// <summary>
        /// Setting null gives an empty table.
        /// </summary>
        public ObservableCollection<CustomCommand> Commands
        {
            get { return _commands; }
            set { _commands = value ?? new ObservableCollection<CustomCommand>(); }
        }

        /// <summary>
        /// The rows worth showing or saving: those with a command body.
        /// </summary>
        public IEnumerable<CustomCommand> DisplayCommands
        {
            get { return _commands.Where(command => !string.IsNullOrEmpty(command.CommandBody)); }
        }

        /// <summary>
        /// The name shown for the table (the file name without its folder).
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
            set
            {
                if (_fileName != value)
                {
                    _fileName = value;
                    if (FileNameChangedEvent != null)
                    {
                        FileNameChangedEvent();
                    }
                }
            }
        }

        /// <summary>
        /// The full path of the script file the table was read from or saved to.
        /// </summary>
        public string ScriptFilePath { get; set; }

        /// <summary>
        /// The row whose cell is being edited.
        /// </summary>
        public int CurrentCellEdit { get; set; }

        /// <summary>
        /// Set by SelectAll and cleared by DeselectAll (or by the view when it changes the selection).
        /// </summary>
        public bool IsAllSelect { get; set; }

        /// <summary>
        /// True while the terminal traces the commands it sends into this table.
        /// </summary>
        public bool IsTraced { get; set; }

        #endregion

        #region Rows

        public CustomCommand Get(int indx)
        {
            return _commands[indx];
        }

        public int GetCommandsCount()
        {
            return _commands.Count;
        }

        /// <summary>
        /// The number of rows that have a command body.
        /// </summary>
        public int FilteredCommandsCount()
        {
            return DisplayCommands.Count();
        }

        /// <summary>
        /// The index of the last row with a command body, or -1 when there is none.
        /// </summary>
        public int LastNonEmptyCommand()
        {
            for (int i = _commands.Count - 1; i >= 0; i--)
            {
                if (!string.IsNullOrEmpty(_commands[i].CommandBody))
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// Replaces the rows with numOfCommands empty ones.
        /// </summary>
        public void InitEmptyList(int numOfCommands)
        {
            var commands = new ObservableCollection<CustomCommand>();
            for (int i = 0; i < numOfCommands; i++)
            {
                commands.Add(new CustomCommand(i + 1));
            }
            Commands = commands;
        }

        public void SetCommand(int indx, string name, string body, string comment)
        {
            _commands[indx].Set(name, body, comment);
            OnCommandChanged(indx, CommandField.Undefined, true);
        }

        /// <summary>
        /// Sets one field of the row at commandIndx to the given text.
        /// </summary>
        public void UpdateCommandFileld(string field, int commandIndx, CommandField commandField)
        {
            CustomCommand command = _commands[commandIndx];
            switch (commandField)
            {
                case CommandField.Name:
                    command.CommandName = field;
                    break;
                case CommandField.Body:
                    command.CommandBody = field;
                    break;
                case CommandField.Comment:
                    command.CommandComment = field;
                    break;
                default:
                    return;
            }
            OnCommandChanged(commandIndx, commandField, false);
        }

        /// <summary>
        /// Adds a row at the end.
        /// </summary>
        public void AddCommand(string name, string body, string comment)
        {
            var command = new CustomCommand(_commands.Count + 1);
            command.Set(name, body, comment);
            _commands.Add(command);
        }

        /// <summary>
        /// Inserts an empty row at indx (at the end when indx is past it).
        /// </summary>
        public void AddCommand(int indx)
        {
            if (indx < 0 || indx > _commands.Count)
            {
                indx = _commands.Count;
            }
            _commands.Insert(indx, new CustomCommand(indx + 1));
            Renumber();
        }

        public void RemoveCommand(int indx)
        {
            _commands.RemoveAt(indx);
            Renumber();
        }

        public void SwapCommands(int first, int second)
        {
            CustomCommand command = _commands[first];
            _commands[first] = _commands[second];
            _commands[second] = command;
            Renumber();
        }

        /// <summary>
        /// Removes the selected rows.
        /// </summary>
        public void DeleteSelection()
        {
            for (int i = _commands.Count - 1; i >= 0; i--)
            {
                if (_commands[i].IsSelected)
                {
                    _commands.RemoveAt(i);
                }
            }
            Renumber();
            FireSelectionChanges();
        }

        /// <summary>
        /// From now on a change of a row's selection raises SelectionChangeEvent.
        /// </summary>
        public void AttachCommandsToPropertyChangedEvent()
        {
            foreach (CustomCommand command in _commands)
            {
                command.PropertyChanged -= Command_PropertyChanged;
                command.PropertyChanged += Command_PropertyChanged;
            }
        }

        #endregion

        #region Selection

        public int SelectionSize()
        {
            return _commands.Count(command => command.IsSelected);
        }

        public bool NoSelectedRow()
        {
            return SelectionSize() == 0;
        }

        /// <summary>
        /// The index of the first selected row, or -1.
        /// </summary>
        public int GetFirstSelectedIndx()
        {
            for (int i = 0; i < _commands.Count; i++)
            {
                if (_commands[i].IsSelected)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// The index of the last selected row, or -1.
        /// </summary>
        public int GetLastSelectedIndx()
        {
            for (int i = _commands.Count - 1; i >= 0; i--)
            {
                if (_commands[i].IsSelected)
                {
                    return i;
                }
            }
            return -1;
        }

        /// <summary>
        /// True when exactly one row is selected.
        /// </summary>
        public bool isSingleLine()
        {
            return SelectionSize() == 1;
        }

        /// <summary>
        /// True when the selected rows form one unbroken block.
        /// </summary>
        public bool isContinious()
        {
            int first = GetFirstSelectedIndx();
            if (first < 0)
            {
                return false;
            }
            return GetLastSelectedIndx() - first + 1 == SelectionSize();
        }

        public void SelectAll()
        {
            foreach (CustomCommand command in _commands)
            {
                command.IsSelected = true;
            }
            IsAllSelect = true;
            FireSelectionChanges();
        }

        public void DeselectAll()
        {
            foreach (CustomCommand command in _commands)
            {
                command.IsSelected = false;
            }
            IsAllSelect = false;
            FireSelectionChanges();
        }

        public void FireSelectionChanges()
        {
            if (SelectionChangeEvent != null)
            {
                SelectionChangeEvent();
            }
        }

        #endregion

        #region Clipboard

        public bool IsClipboardEmpty()
        {
            return _clipboard.Count == 0;
        }

        public void clearClipboard()
        {
            _clipboard.Clear();
        }

        /// <summary>
        /// Copies the selected rows, when they form one block, to the clipboard.
        /// </summary>
        public void copyContiniousToClipboard()
        {
            if (!isContinious())
            {
                return;
            }
            foreach (CustomCommand command in _commands.Where(command => command.IsSelected))
            {
                var copy = new CustomCommand(command);
                copy.IsSelected = false;
                _clipboard.Add(copy);
            }
        }

        /// <summary>
        /// Cut: copies the selected block to the clipboard and removes it from the table.
        /// </summary>
        public void moveToClipboard()
        {
            if (!isContinious())
            {
                return;
            }
            copyContiniousToClipboard();
            DeleteSelection();
        }

        /// <summary>
        /// Inserts copies of the clipboard rows before the first selected row (at the end when no
        /// row is selected); the inserted rows become the selection.
        /// </summary>
        public void insertFromClipboard()
        {
            if (IsClipboardEmpty())
            {
                return;
            }
            int indx = GetFirstSelectedIndx();
            if (indx < 0)
            {
                indx = _commands.Count;
            }
            foreach (CustomCommand command in _commands)
            {
                command.IsSelected = false;
            }
            foreach (CustomCommand command in _clipboard)
            {
                var copy = new CustomCommand(command);
                copy.IsSelected = true;
                _commands.Insert(indx++, copy);
            }
            IsAllSelect = false;
            Renumber();
            FireSelectionChanges();
        }

        #endregion

        #region Files

        /// <summary>
        /// Whether there is anything to save: a row with a body among all rows (all true) or among
        /// the selected ones.
        /// </summary>
        public bool IsSerialize(bool all = true)
        {
            return _commands.Any(command => (all || command.IsSelected) && !string.IsNullOrEmpty(command.CommandBody));
        }

        /// <summary>
        /// Writes all rows to fileName; rows without a body are left out unless withEmptyCommands.
        /// Errors are logged, and thrown on when rethrowErrors.
        /// </summary>
        public void SerializeAll(string fileName, bool withEmptyCommands = true, bool rethrowErrors = true)
        {
            Serialize(fileName, _commands.Where(command => withEmptyCommands || !string.IsNullOrEmpty(command.CommandBody)), rethrowErrors);
        }

        /// <summary>
        /// Writes the selected rows that have a body to fileName.
        /// </summary>
        public void SerializeSelection(string fileName)
        {
            Serialize(fileName, _commands.Where(command => command.IsSelected && !string.IsNullOrEmpty(command.CommandBody)), true);
        }

        /// <summary>
        /// Reads fileName and puts its rows in place of the rows from startIndex on. Returns false,
        /// leaving the table as it was, when the file can't be read.
        /// </summary>
        public bool ReplaceFromFile(string fileName, int startIndex)
        {
            List<CustomCommand> read = Deserialize(fileName);
            if (read == null)
            {
                return false;
            }
            return ReplaceRowsFrom(Math.Max(startIndex, 0), read);
        }

        /// <summary>
        /// Reads fileName and adds its rows after the last row that has a body. Returns false,
        /// leaving the table as it was, when the file can't be read.
        /// </summary>
        public bool AppendFromFile(string fileName)
        {
            List<CustomCommand> read = Deserialize(fileName);
            if (read == null)
            {
                return false;
            }
            return ReplaceRowsFrom(LastNonEmptyCommand() + 1, read);
        }

        private bool ReplaceRowsFrom(int startIndex, List<CustomCommand> read)
        {
            while (_commands.Count > startIndex)
            {
                _commands.RemoveAt(_commands.Count - 1);
            }
            foreach (CustomCommand command in read)
            {
                _commands.Add(command);
            }
            Renumber();
            return true;
        }

        private void Serialize(string fileName, IEnumerable<CustomCommand> commands, bool throwOnError)
        {
            try
            {
                var root = new XElement(RootElement,
                    commands.Select(command => new XElement(CommandElement,
                        new XAttribute(NameAttribute, command.CommandName ?? string.Empty),
                        new XAttribute(BodyAttribute, command.CommandBody ?? string.Empty),
                        new XAttribute(CommentAttribute, command.CommandComment ?? string.Empty))));
                string folder = Path.GetDirectoryName(fileName);
                if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }
                new XDocument(root).Save(fileName);
            }
            catch (Exception exception)
            {
                log.Error(string.Format("Could not write the commands to {0}", fileName), exception);
                if (throwOnError)
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// The rows of a script file, or null when it is missing or not a script file.
        /// </summary>
        private static List<CustomCommand> Deserialize(string fileName)
        {
            if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
            {
                return null;
            }
            try
            {
                XElement root = XDocument.Load(fileName).Root;
                if (root == null || root.Name.LocalName != RootElement)
                {
                    return null;
                }
                var commands = new List<CustomCommand>();
                foreach (XElement element in root.Elements(CommandElement))
                {
                    var command = new CustomCommand(commands.Count + 1);
                    command.Set((string)element.Attribute(NameAttribute) ?? string.Empty,
                                (string)element.Attribute(BodyAttribute) ?? string.Empty,
                                (string)element.Attribute(CommentAttribute) ?? string.Empty);
                    commands.Add(command);
                }
                return commands;
            }
            catch (XmlException exception)
            {
                log.Error(string.Format("{0} is not a script file", fileName), exception);
                return null;
            }
            catch (IOException exception)
            {
                log.Error(string.Format("Could not read {0}", fileName), exception);
                return null;
            }
        }

        #endregion

        #region Private

        private void Renumber()
        {
            for (int i = 0; i < _commands.Count; i++)
            {
                _commands[i].Index = i + 1;
            }
        }

        private void OnCommandChanged(int indx, CommandField field, bool replace)
        {
            if (CommandChangedEvent != null)
            {
                CommandChangedEvent(indx, field, replace);
            }
        }

        private void Command_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "IsSelected")
            {
                FireSelectionChanges();
            }
        }

        #endregion
    }
}
