/*
 * Holds the state of a terminal tool: the text it shows, a trace copy of that text, a list of
 * target names, counters, and the tool's settings, which are fetched lazily from the application's
 * global settings. LoadAndPlayTerminalFile reads a file and joins its non-empty lines into one
 * semicolon-terminated command. It replaces the whole command list with that single command and
 * then raises LoadAndPlayEvent. Assigning TerminalText copies the text into TerminalTraceText
 * while trace mode is on, and SetTerminalText can bypass that path. LoadCommandsFromFile shows a
 * file dialog and, only on success, records the chosen file and its folder in the command model
 * and settings.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Collections.Generic;
using SyreLio.Core.Model;
using SyreLio.Core.Base.CustomCommands;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.Target.Model;
using System.Collections.ObjectModel;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;

namespace SyreLio.Tools.Model
{
    public class SmartTerminalToolModel : CommandSendingToolModel
    {
        #region Fields

        private string _currentCommandAxis;
        private bool _isTraceModeActivated;
        private bool _visibleExtended;

        private int _numOfCommandsCounter;
        private int _numOfCommands;
        private string _terminalText = "";
        private string _terminalTextFilePath;
        private string _terminalTraceText;
        private IList<CustomCommand> _traceCommands = new List<CustomCommand>();
        private ObservableCollection<string> _targetsNames = new ObservableCollection<string>();

        private TerminalToolSettingsModel _settingsModel;
        private string shownHelpCommand;
        private string _addedTerminalText;

        #endregion Fields

        #region Ctors

        /// <summary>
        /// Starts with an empty CustomCommandsModel, with EchoCommand and ResetHistory both set to
        /// true.
        /// </summary>
        public SmartTerminalToolModel()
        {
            CommandModel = new CustomCommandsModel();
            EchoCommand = true;
            ResetHistory = true;
        }

        #endregion Ctors

        #region Properties

        public bool ResetHistory
        {
            get;
            set;
        }

        public bool VisibleExtended
        {
            get
            {
                return _visibleExtended;
            }
            set
            {
                // Notifies only on a real change, so assigning the same value twice raises no
                // second PropertyChanged.
                if (_visibleExtended != value)
                {
                    _visibleExtended = value;
                    NotifyPropertyChanged("VisibleExtended");
                }
            }
        }

        public int NumOfCommandsCounter
        {
            get
            {
                return _numOfCommandsCounter;
            }
            set
            {
                _numOfCommandsCounter = value;
            }
        }

        public IList<CustomCommand> TraceCommands
        {
            get
            {
                return _traceCommands;
            }
            set
            {
                _traceCommands = value;
            }
        }
        public int NumOfCommands
        {
            get
            {
                return _numOfCommands;
            }
            set
            {
                _numOfCommands = value;
            }
        }


        public string TerminalTextFilePath
        {
            get
            {
                return _terminalTextFilePath;
            }
            set
            {
                _terminalTextFilePath = value;
            }
        }

        public string TerminalText
        {
            get
            {
                return _terminalText;
            }
            set
            {
                // Every assignment, even of the same text, goes through
                // OnTerminalTextChangedEvent; no PropertyChanged is raised for this property.
                _terminalText = value;

                OnTerminalTextChangedEvent();
            }
        }

        public string TerminalTraceText
        {
            get
            {
                return _terminalTraceText;
            }
            set
            {
                _terminalTraceText = value;
            }
        }

        public bool IsTraceModeActivated
        {
            get
            {
                return _isTraceModeActivated;
            }
            set
            {
                // Turning trace off leaves TerminalTraceText at its last copied value, and turning
                // it on copies nothing until TerminalText is next assigned.
                _isTraceModeActivated = value;
            }
        }

        /// <summary>
        /// Return all the targets names
        /// </summary>
        public ObservableCollection<string> TargetsNames
        {
            get
            {
                return _targetsNames;
            }
            set
            {
                // The comparison is by reference, so a different collection with the same names
                // still replaces the old one and notifies.
                if (_targetsNames != value)
                {
                    _targetsNames = value;
                    NotifyPropertyChanged("TargetsNames");
                }
            }
        }

        public string CurrentCommandAxis
        {
            get
            {
                return _currentCommandAxis;
            }
            set
            {
                _currentCommandAxis = value;
            }
        }

        public override ToolSettingsModel SettingsModel
        {
            get
            {
                // The lookup runs once and is then cached in _settingsModel; if the stored entry
                // is not a TerminalToolSettingsModel, the as cast gives null and the lookup
                // repeats on the next get.
                if (_settingsModel == null)
                {
                    SettingsModel globalSettingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (globalSettingsModel.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = globalSettingsModel.ToolSettings[ID] as TerminalToolSettingsModel;
                    }
                    else
                    {
                        // With no entry for this ID, a new model gets its folders reset from the
                        // user file settings and is stored under the ID, so later lookups with
                        // that ID find this same object.
                        _settingsModel = new TerminalToolSettingsModel();
                        _settingsModel.ResetFolders(globalSettingsModel.UserFilesSettings);

                        // Add the model to the global model a new entry with this tool ID
                        globalSettingsModel.ToolSettings[ID] = _settingsModel;
                    }
                }

                return _settingsModel;
            }
            set
            {
                // A value that is not a TerminalToolSettingsModel becomes null here, which makes
                // the next get look the settings up again.
                _settingsModel = value as TerminalToolSettingsModel;
            }
        }

        public string CustomCommandsFolder
        {
            get
            {
                // Reads and writes CustomCommandsPath on the settings object held in the global
                // tool settings, not a copy kept by this class.
                return (SettingsModel as TerminalToolSettingsModel).CustomCommandsPath;
            }
            set
            {
                (SettingsModel as TerminalToolSettingsModel).CustomCommandsPath = value;
            }
        }

        /// <summary>
        /// Text picked from the command list, to be put in the terminal's input line.
        /// </summary>
        public string AddedTerminalText
        {
            // Unlike VisibleExtended, every assignment notifies, even when the text is unchanged.
            get { return _addedTerminalText; }
            set
            {
                _addedTerminalText = value;
                NotifyPropertyChanged("AddedTerminalText");
            }
        }

        /// <summary>
        /// How many commands the terminal has sent.
        /// </summary>
        public int CommandCount { get; set; }

        /// <summary>
        /// Which targets the terminal's target list shows.
        /// </summary>
        public TargetsFilterEnum CurrentFilter { get; set; }

        public string ShownHelpCommand
        {
            get { return shownHelpCommand; }
            set
            {
                shownHelpCommand = value;
            }
        }

        #endregion

        #region Private methods

        private void OnLoadAndPlay()
        {
            // Raised only when something has subscribed; otherwise nothing happens.
            if (LoadAndPlayEvent != null)
            {
                LoadAndPlayEvent();
            }
        }

        /// <summary>
        /// While the trace is on, the trace text follows what the terminal shows.
        /// </summary>
        private void OnTerminalTextChangedEvent()
        {
            if (IsTraceModeActivated)
            {
                TerminalTraceText = TerminalText;
            }
        }
        #endregion

        #region Events

        /// <summary>
        /// Asks the view to open the command list in the script editor.
        /// </summary>
        public event ModelEventHandler EditCustomCommandsEvent;

        /// <summary>
        /// Asks the view to send the command that LoadAndPlayTerminalFile put in the command list.
        /// </summary>
        public event ModelEventHandler LoadAndPlayEvent;

        public event EventHandler ClearRichTextBoxEvent;
        public void OnClearRichTextBox_Changed()
        {
            // Sends this model as sender with empty EventArgs; it does nothing when no handler is
            // attached.
            if (ClearRichTextBoxEvent != null)
            {
                ClearRichTextBoxEvent(this, new EventArgs());
            }
        }
        #endregion

        #region Public methods

        /// <summary>read terminalFile and return string</summary>
        /// <param name="filePath">path to read the file from</param>
        /// <returns>string of the terminal file</returns>
        public static string ReadTerminalFile(string filePath)
        {
            // Reads the whole file as one string; any exception from opening or reading the file
            // reaches the caller.
            TextReader textReader = new StreamReader(filePath);
            string terminalRead = textReader.ReadToEnd();
            textReader.Close();
            return terminalRead;
        }

        public void LoadAndPlayTerminalFile(string filePath)
        {
            string terminalRead = "";
            // The list is cleared before the file is read, so after a successful call it holds
            // exactly one command, and a failing read leaves it empty.
            CommandModel.Commands.Clear();

            string terminalCommands = ReadTerminalFile(filePath);
            string fileExtension = Path.GetExtension(filePath);
            string[] lines;
            switch (fileExtension)
            {
                case ".gprm":
                case ".sprm":
                    // The header of these files ends at the last '%', and only text from the first
                    // newline after it is kept; e.g. "%H%\nA\nB" gives LastIndexOf 2, IndexOf 3,
                    // and lines "A" and "B". A file with no '%', or no newline after it, makes
                    // IndexOf or Substring throw.
                    terminalCommands = terminalCommands.Substring(terminalCommands.IndexOf("\n", terminalCommands.LastIndexOf('%')));
                    lines = terminalCommands.Split(new string[] { "\n" }, StringSplitOptions.RemoveEmptyEntries);
                    break;
                default:
                    // Other files are split on "\r\n" only, with empty entries dropped.
                    lines = terminalCommands.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);
                    break;
            }

            foreach (string line in lines)
            {
                if (!String.IsNullOrEmpty(line))
                {
                    // Lines are joined with no separator, each ending in exactly one added ';'
                    // unless it already has one: "A" and "B;" become "A;B;".
                    terminalRead +=  (line.EndsWith(";") ? line : line + ";");
                }
            }

            // Because the list was just cleared, Count+1 here is 1.
            CustomCommand customCommand = new CustomCommand(CommandModel.Commands.Count+1);
            customCommand.Set("command " + CommandModel.GetCommandsCount(), terminalRead, "");
            CommandModel.Commands.Add(customCommand);

            // Raised only after the command has been added, so a handler finds it in the list.
            OnLoadAndPlay();
        }

        #endregion Public methods

        public void InvokeEditCustomCommandsEvent()
        {
            // Nothing happens when no view has subscribed.
            if (EditCustomCommandsEvent != null)
            {
                EditCustomCommandsEvent();
            }
        }

        /// <summary>
        /// Lets the user pick a script file (in CustomCommandsFolder) and puts its commands in place
        /// of the command list; the list stays as it was when the file can't be read.
        /// </summary>
        public void LoadCommandsFromFile()
        {
            var fileDialog = new OpenFileDialog
            {
                InitialDirectory = CustomCommandsFolder,
                Filter = Properties.Resources.ScriptFilesFilter
            };
            // Cancelling the dialog leaves the command list, file path and folder untouched.
            if (fileDialog.ShowDialog() != DialogResult.OK)
            {
                return;
            }
            // The file path, the file name and the folder are recorded only when ReplaceFromFile
            // reports success. Writing the folder goes into the settings, so the next dialog opens
            // there.
            if (CommandModel.ReplaceFromFile(fileDialog.FileName, 0))
            {
                CommandModel.ScriptFilePath = fileDialog.FileName;
                CommandModel.FileName = fileDialog.SafeFileName;
                CustomCommandsFolder = Path.GetDirectoryName(fileDialog.FileName);
            }
        }

        public void AddTargetName(TargetModel targetName)
        {
            // Only the target's DictionaryName is stored, and adding it to the
            // ObservableCollection notifies any listeners of the collection.
            _targetsNames.Add(targetName.DictionaryName);
        }

        /// <summary>
        /// gets string to set _terminalText to and a bool that if true raises the event and if false simply sets it.
        /// we need this option because of the load method that will operate on a different thread and in this case the terminaltext needs to be set first and only then raise the event
        /// </summary>
        /// <param name="terminalText"></param>
        /// <param name="raisEvent"></param>
        public void SetTerminalText(string terminalText,bool raisEvent)
        {
            // The true branch goes through the TerminalText setter, so the trace text also follows
            // while trace mode is on. The false branch writes the field directly and leaves
            // TerminalTraceText unchanged.
            if (raisEvent)
            {
                TerminalText = terminalText;
            }
            else
            {
                _terminalText = terminalText;
            }
        }
    }
}
