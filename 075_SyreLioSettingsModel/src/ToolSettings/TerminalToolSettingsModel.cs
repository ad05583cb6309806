/*
 * Holds the terminal tool's settings: a folder path for custom commands, an observable set of
 * custom commands, and a header. ResetFolders takes the load/save and command folders from a
 * UserFilesModel. ReplaceCommandsSet refills the existing command collection, keeps only commands
 * with a body, then raises CommandsSetChanged. Header raises HeaderChanged only when its value
 * actually differs.
 */
namespace SyreLio.Settings.Model.ToolSettings
{
    using SyreLio.Core.Base.CustomCommands;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
  
    using System.Xml.Serialization;

    [Serializable]
    public class TerminalToolSettingsModel : ToolSettingsModel
    {
        private string _customCommandsPath;

        /// <summary>
        /// ReplaceCommandsSet clears and refills this same instance instead of assigning a new one,
        /// so anything bound to the collection sees the new contents.
        /// </summary>
        private ObservableCollection<CustomCommand> _commandsSet = new ObservableCollection<CustomCommand>();

        [XmlElement]
        public string CustomCommandsPath
        {
            get
            {
                return _customCommandsPath;
            }
            set
            {
                _customCommandsPath = value;
            }
        }

        public override void ResetFolders(UserFilesModel userFilesModel)
        {
            this.LoadSavePath = userFilesModel.TerminalFolder;
            this.CustomCommandsPath = userFilesModel.DriveCommandMacrosFolder;
        }

        public  ObservableCollection<CustomCommand> CommandsSet
        {
            get { return _commandsSet; }
            set {
                    _commandsSet  = value;
                }
        }

        public ObservableCollection<CustomCommand> GetCommandsSet()
        {
            return _commandsSet;
        }

        public void ReplaceCommandsSet(ObservableCollection<CustomCommand> commands)
        {
            // When the caller passes this same collection (for example from GetCommandsSet), it is
            // copied first; otherwise the Clear below would empty it, and three commands passed in
            // would come back as zero.
            IEnumerable<CustomCommand> source = ReferenceEquals(commands, _commandsSet)
                ? new List<CustomCommand>(commands)
                : commands;

            _commandsSet.Clear(); 

            foreach (CustomCommand item in source)
            {
                // Commands whose CommandBody is null or empty are dropped.
                if (!string.IsNullOrEmpty(item.CommandBody))
                    _commandsSet.Add(item);
            }

            OnCommandsSetChanged();
        }

        public event EventHandler CommandsSetChanged;

        public event EventHandler HeaderChanged;

        public void OnCommandsSetChanged()
        {
            if (this.CommandsSetChanged != null)
            {
                this.CommandsSetChanged(this, new System.EventArgs());
            }
        }

        private string _header;
        public string Header
        {
            get { return _header; }
            set {
                    string lastValue = _header;
                    _header = value;
                    // Assigning the current value again raises no event.
                    if (lastValue != _header)
                        OnHeaderChanged();
                }
        }

        public void OnHeaderChanged()
        {
            if (this.HeaderChanged != null)
            {
                this.HeaderChanged(this, EventArgs.Empty);
            }
        }
    }
}
