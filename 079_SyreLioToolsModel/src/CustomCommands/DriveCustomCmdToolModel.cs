/*
 * Runs a custom-command tool. It keeps a CustomCommandsModel of command rows, edits it (add,
 * remove, move the selected rows up or down) and loads scripts from a file into it. Selection
 * lives in each row's IsSelected flag. The move methods first ask the model whether the selection
 * is a single row or a continuous block, then reorder Commands and call FireSelectionChanges.
 * ExtraInfo follows the current model's FileName through the before/after model-change handlers.
 * Tool settings are fetched lazily from the application settings store under this tool's ID, and
 * are created there the first time they are needed.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using SyreLio.Core.Base.CustomCommands;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.LoadScriptDialog;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Tools.Model.Properties;

namespace SyreLio.Tools.Model.CustomCommands
{
    //Object that holds all custom command info and a observable collection -- and that represents the logic stimulation of this tool
    public class DriveCustomCmdToolModel : CommandSendingToolModel
    {
        /// <summary>
        /// Cache for SettingsModel. It stays null until the getter first finds or creates an entry.
        /// </summary>
        private CustomCommandsToolSettingsModel _settingsModel;

        public DriveCustomCmdToolModel()
        {
            // Both handlers are attached before CommandModel is assigned below, so they are
            // already in place for that first assignment.
            BeforeCommandModelChangedEvent += DriveCustomCmdToolModel_BeforeCommandModelChangedEvent;
            AfterCommandModelChangedEvent += DriveCustomCmdToolModel_AfterCommandModelChangedEvent;
            CommandModel = new CustomCommandsModel(CustomCommandsModel.initialNumOfCommands);

            // A new model with at least one row starts with its first row selected. This gives the
            // insert and move methods a selection to work from.
            if (CommandModel != null && CommandModel.Commands != null && CommandModel.Commands.Count != 0)
            {
                CommandModel.Commands[0].IsSelected = true;
            }
            EchoCommand = true;
        }

        /// <summary>
        /// Subscribes to the current model's FileNameChangedEvent and copies its FileName into
        /// ExtraInfo. When the model is null, nothing is hooked up.
        /// </summary>
        void DriveCustomCmdToolModel_AfterCommandModelChangedEvent()
        {
            if (CommandModel == null)
            {
                return;
            }
            CommandModel.FileNameChangedEvent += CommandModel_FileNameChangedEvent;
            ExtraInfo = CommandModel.FileName;
        }

        /// <summary>
        /// Unsubscribes from the outgoing model, so a replaced CommandModel no longer writes into
        /// ExtraInfo.
        /// </summary>
        void DriveCustomCmdToolModel_BeforeCommandModelChangedEvent()
        {
            if (CommandModel != null)
            {
                CommandModel.FileNameChangedEvent -= CommandModel_FileNameChangedEvent;
            }
        }

        void CommandModel_FileNameChangedEvent()
        {
            ExtraInfo = CommandModel.FileName;
        }

        /// <summary>
        /// Only raises cleanEchoText, and only when it has subscribers. The command rows are left
        /// untouched.
        /// </summary>
        public void ClearCommands()
        {
            if(cleanEchoText != null)     
                cleanEchoText();
        }

        public CustomCommand Get(int indx)
        {
            return CommandModel.Get(indx);
        }

        public void SetCommand(int indx, string name, string body, string comment)
        {
            CommandModel.SetCommand(indx, name, body, comment);
        }

        public void AddCommand(string name, string body, string comment)
        {
            CommandModel.AddCommand(name, body, comment);
        }

        /// <summary>
        /// Inserts an empty row just below the first selected row. For example, with rows 0..4 and
        /// row 2 selected, indx is 3 and the new row lands at 3. With no rows it goes at 0. When
        /// the first selected index plus one is not positive, it goes at GetCommandsCount().
        /// </summary>
        public void AddCommand()
        {
            int indx;

            if (CommandModel.Commands.Count == 0)
                indx = 0;
            else
            {
                indx = CommandModel.GetFirstSelectedIndx() + 1;

                if (indx <= 0)
                    indx = CommandModel.GetCommandsCount();
            }

            CommandModel.DeselectAll();
            
            CommandModel.AddCommand(indx < 0 ? 0 : indx);

            // After the insert, the new row is selected and every other row is cleared again, so
            // exactly one row ends up selected.
            CommandModel.Commands[indx].IsSelected = true;

            for (int i = 0; i < CommandModel.Commands.Count; i++)
            {
                if (indx != i)
                {
                    CommandModel.Commands[i].IsSelected = false;
                }
            }
        }

        public void RemoveCommand(int indx)
        {
            CommandModel.RemoveCommand(int.Parse(indx.ToString()));
        }

        /// <summary>
        /// With everything selected, nothing moves. A single selected row is swapped with the next
        /// one unless it is already last, and its IsSelected flag moves down with it.
        /// </summary>
        public void MoveDownCommand()
        {
            CommandModel.CurrentCellEdit = 0;

            if (CommandModel.IsAllSelect)
                return;
            if (CommandModel.isSingleLine())
            {
                int indx = CommandModel.GetFirstSelectedIndx();

                if (indx == CommandModel.Commands.Count - 1)
                    return;

                CommandModel.SwapCommands(indx, indx + 1);

                CommandModel.Commands[indx + 1].IsSelected = true;
                CommandModel.Commands[indx].IsSelected = false;

                CommandModel.FireSelectionChanges();
            }
            else if (CommandModel.isContinious())
            {
                // A continuous block is cut out and reinserted one position lower. The loop always
                // removes at firstIndx while shrinking lastIndx, so it takes exactly lastIndx -
                // firstIndx + 1 rows. Example: six rows with 2..4 selected leave [0,1,5]; inserts
                // at 3, 4 and 5 fall at or past the end and are appended, giving [0,1,5,2,3,4].
                // The same row objects go back in, so they stay selected. A block already at the
                // bottom is appended back unchanged.
                List<CustomCommand> commands = new List<CustomCommand>();
                int j=0;
                int firstIndx = CommandModel.GetFirstSelectedIndx();
                int lastIndx = CommandModel.GetLastSelectedIndx();

                for (int i = lastIndx, k = firstIndx; k < lastIndx + 1; i--, lastIndx--)
                {
                    commands.Add(CommandModel.Commands[k]);
                    CommandModel.Commands.RemoveAt(k);
                }

                for (int i = 0; i < commands.Count; i++)
                {
                    if (firstIndx + 1+i >= CommandModel.Commands.Count)
                        CommandModel.Commands.Add(commands[j++]);
                    else
                        CommandModel.Commands.Insert(firstIndx + 1+i, commands[j++]);
                }
                CommandModel.FireSelectionChanges();
            }
        }

        /// <summary>
        /// Mirror of MoveDownCommand that moves the selection one row upward.
        /// </summary>
        public void MoveUpCommand()
        {
            CommandModel.CurrentCellEdit = 0;

            // Nothing moves when everything, or nothing, is selected, or when the block already
            // starts at the first row.
            if (CommandModel.IsAllSelect || CommandModel.SelectionSize() == 0 ||
                CommandModel.GetFirstSelectedIndx()==0)
                return;
            if (CommandModel.isSingleLine())
            {
                int indx = CommandModel.GetFirstSelectedIndx();

                if (indx == 0)
                    return;

                // The guard above ensures the row is not the first, so indx - 1 stays in range.
                CommandModel.SwapCommands(indx - 1, indx);

                CommandModel.Commands[indx - 1].IsSelected = true;
                CommandModel.Commands[indx].IsSelected = false;

                CommandModel.Commands[indx-1].IsSelected = true;

                CommandModel.FireSelectionChanges();
            }

            else if (CommandModel.isContinious())
            {
                // Same cut-and-reinsert as in MoveDownCommand, but inserts start at firstIndx - 1.
                // Example: six rows with 2..4 selected leave [0,1,5]; inserting at 1, 2 and 3
                // gives [0,2,3,4,1,5]. Because the guard above makes firstIndx at least 1, the
                // target index is never negative.
                List<CustomCommand> commands = new List<CustomCommand>();
                int j=0;
                int firstIndx = CommandModel.GetFirstSelectedIndx();
                int lastIndx = CommandModel.GetLastSelectedIndx();
                for (int i = lastIndx, k = firstIndx; k < lastIndx+1; i--,lastIndx-- )
                {
                    commands.Add(CommandModel.Commands[k]);
                    CommandModel.Commands.RemoveAt(k);
                }

                for (int i = 0; i < commands.Count; i++)
                {
                    // Past the end of the list the rows are appended.
                    if ((firstIndx-1+i >= CommandModel.Commands.Count) || (firstIndx-1+i < 0))
                        CommandModel.Commands.Add(commands[j++]);
                    else
                        CommandModel.Commands.Insert(firstIndx - 1 + i , commands[j++]);
                }
                CommandModel.FireSelectionChanges();
            }
        }

        public delegate void cleanEchoTextHandler();

        /// <summary>
        /// Raised only by ClearCommands within this class.
        /// </summary>
        public event cleanEchoTextHandler cleanEchoText;

        /// <summary>
        /// Loads a script file into the command list. If any non-empty command exists, the user
        /// picks an action through LoadScriptPanel; otherwise Rewrite is assumed. Cancel and
        /// Add1LineAndRenumber both return before the file dialog opens.
        /// </summary>
        public void LoadCommandsFromFile()
        {
            OpenFileDialog fileDialog = new OpenFileDialog
            {
                InitialDirectory = SettingsModel.LoadSavePath
            };
            LoadScriptDialogAction loadDialogResult = LoadScriptDialogAction.Rewrite;
            if (CommandModel.LastNonEmptyCommand() >= 0)
            {
                loadDialogResult = LoadScriptPanel.ShowDialog();
            }

            fileDialog.Filter = Resources.ScriptFilesFilter;

            if (loadDialogResult == LoadScriptDialogAction.Cancel || loadDialogResult == LoadScriptDialogAction.Add1LineAndRenumber)
            {
                return;
            }
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                string fileName = fileDialog.FileName;
                // The chosen path is written to the global settings and to CommandModel before
                // reading, so it remains there even when the load is rolled back.
                EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.ScriptsFile = fileName;
                CommandModel.ScriptFilePath = fileName;
                Path.GetDirectoryName(fileName);

                // Snapshot of the current row objects, used to restore the list if the load yields
                // nothing.
                var currentSavedCommands = new List<CustomCommand>();
                if (CommandModel.Commands != null)
                {
                    foreach (CustomCommand command in CommandModel.Commands)
                    {
                        currentSavedCommands.Add(command);
                    }
                }
                {
                    bool readResult = false;
                    // Rewrite replaces starting at index 0, and Add appends. Any other dialog
                    // result leaves readResult false.
                    if (loadDialogResult == LoadScriptDialogAction.Rewrite)
                    {
                        readResult = CommandModel.ReplaceFromFile(fileName, 0);
                    }
                    else
                    {
                        if (loadDialogResult == LoadScriptDialogAction.Add)
                            readResult = CommandModel.AppendFromFile(fileName);
                    }
                    // The load counts only when the read reported success and the list is
                    // non-empty. In that case the displayed file name and the remembered folder
                    // are updated.
                    if (readResult && CommandModel.Commands != null && CommandModel.Commands.Count > 0)
                    {
                        CommandModel.FileName = fileDialog.SafeFileName;
                        SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
                    }
                    else
                    {
                        // Otherwise the previous rows are put back in their earlier order.
                        if (CommandModel.Commands != null)
                        {
                            CommandModel.Commands.Clear();
                            foreach (var savedCommand in currentSavedCommands)
                            {
                                CommandModel.Commands.Add(savedCommand);
                            }
                        }
                        // The format error appears only when the read reported success but left no
                        // rows. A failed read shows no message here.
                        if (readResult)
                        {
                            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.MessageError, true,
                                                                          "IncorrectFileFormat", new string[] { fileName });
                        }
                    }
                }
            }
        }

        #region over-ridden properties

        /// <summary>
        /// An entry already stored under ID is reused. Otherwise a new
        /// CustomCommandsToolSettingsModel gets default folders from UserFilesSettings and is
        /// stored under ID, so later lookups find it. An entry of another type casts to null, and
        /// the lookup then repeats on the next get.
        /// </summary>
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                if (_settingsModel == null)
                {
                    var settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    if (settingsModel.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = settingsModel.ToolSettings[ID] as CustomCommandsToolSettingsModel;
                    }
                    else
                    {
                        _settingsModel = new CustomCommandsToolSettingsModel();
                        _settingsModel.ResetFolders(settingsModel.UserFilesSettings);
                        settingsModel.ToolSettings[ID] = _settingsModel;
                    }
                }
                return _settingsModel;
            }
            set
            {
                // A value that is not a CustomCommandsToolSettingsModel becomes null, which sends
                // the next get back to the settings store.
                _settingsModel = value as CustomCommandsToolSettingsModel;
            }
        }

        public bool RefreshCommandsIndex { get; set; }

        #endregion

        public override string HelpKey
        {
            get { return "DriveCustomCmdToolModel"; }
        }
    }
}
