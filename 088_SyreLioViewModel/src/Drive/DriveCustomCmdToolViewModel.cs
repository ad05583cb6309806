/*
 * Connects a custom-command tool model to a data-bound view. Assigning CustomCmdToolModel moves
 * the event subscriptions from the old model to the new one. The model's echo events then append
 * to or clear EchoText, and its activation event reloads or saves the command list. That list is
 * kept in an XML file under local application data. Command properties route grid selection,
 * cell-edit and run-button actions from the view to handlers that update the model's CommandModel.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Tools.Model.CustomCommands;
using SyreLio.Tools.Command.Drive;
using System.ComponentModel;
using Common.Logging;
using System.IO;
using SyreLio.Communication.Base;
using System.Xml.Serialization;
using SyreLio.Workspace.Model;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Model;
using SyreLio.Target.Model;
using SyreLio.Core.Base.CustomCommands;


namespace SyreLio.View.Model.Drive
{
    public class DriveCustomCmdToolViewModel : INotifyPropertyChanged
    {
        String _echoText;
        bool _canRun = false;
        bool isEcoTextVisable;

        /// <summary>
        /// This initial model gets no event subscriptions, because handlers are attached only when
        /// a value is assigned through the CustomCmdToolModel setter.
        /// </summary>
        DriveCustomCmdToolModel _customCmdToolModel = new DriveCustomCmdToolModel();
        private static readonly ILog log = LogManager.GetLogger(typeof(DriveCustomCmdToolViewModel));

        public DriveCustomCmdToolViewModel(bool canRun)
        {
            // Each command wraps a handler method of this class, so the view's bindings reach
            // those handlers through the command properties.
            ExecCmd = new ExecutionCommand();
            ChangeSelectionCmd = new Command(SelectionChanged);
            colBeginEdit = new Command(CoulmnBeginEdit);
            colEndEdit = new Command(CoulmnEndEdit);
            btnClick = new Command(RunBtnClick);
            CanRun = canRun;
        }
        public DriveCustomCmdToolModel CustomCmdToolModel
        {
            get
            {
                return _customCmdToolModel;
            }
            set
            {
                // The old model is unsubscribed before the field is replaced, because
                // UnRegisterToToolModelEvents reads CustomCmdToolModel, which still returns the
                // old instance at this point. A replaced model then no longer calls into this view
                // model.
                if (_customCmdToolModel != null)
                {
                    UnRegisterToToolModelEvents();
                }

                _customCmdToolModel = value;

                if (_customCmdToolModel != null)
                {
                    RegisterToToolModelEvents();   
                }

                NotifyPropertyChanged("CustomCmdToolModel");
            }
        }

        #region CustomCmdToolModel events
        private void RegisterToToolModelEvents()
        {
            CustomCmdToolModel.EchoBufferChanged += CustomCmdToolModel_EchoBufferChanged;
            CustomCmdToolModel.cleanEchoText += CustomCmdToolModel_cleanEchoText;
            CustomCmdToolModel.ActiveChanged += OnToolModelActivateChanged;

        }

        private void UnRegisterToToolModelEvents()
        {
            CustomCmdToolModel.EchoBufferChanged -= CustomCmdToolModel_EchoBufferChanged;
            CustomCmdToolModel.cleanEchoText -= CustomCmdToolModel_cleanEchoText;
            CustomCmdToolModel.ActiveChanged -= OnToolModelActivateChanged;
        }

        public String EchoText
        {
            get{return _echoText;}
            set
            {
                _echoText = value;
                NotifyPropertyChanged("EchoText");
            }
        }

        
        public bool CanRun
        {
            get
            {
                return _canRun;
            }
            set
            {
                _canRun = value;
                NotifyPropertyChanged("CanRun");
            }
        }

        public bool IsEcoTextVisable
        {
            get { return isEcoTextVisable; }
            set
            {
                isEcoTextVisable = value; 
                NotifyPropertyChanged("IsEcoTextVisable");
            }
        }
        #endregion

        #region NotifyPropertyChanged

        private void NotifyPropertyChanged(String propertyName)
        {
            // With no subscribers the event is null and nothing is raised.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #region Commands

        Command changeSelectionCmd;
        public Command ChangeSelectionCmd
        {
            get
            {
                return changeSelectionCmd;
            }
            set
            {
                changeSelectionCmd = value;
                NotifyPropertyChanged("ChangeSelectionCmd");               
            }
        }


        Command colBeginEdit;
        public Command ColBeginEdit
        {
            get
            {
                return colBeginEdit;
            }
            set
            {
                colBeginEdit = value;
                NotifyPropertyChanged("ColBeginEdit");
            }
        }

        Command colEndEdit;
        public Command ColEndEdit
        {
            get
            {
                return colEndEdit;
            }
            set
            {
                colEndEdit = value;
                NotifyPropertyChanged("ColEndEdit");
            }
        }

        Command btnClick;
        public Command BtnClick
        {
            get
            {
                return btnClick;
            }
            set
            {
                btnClick = value;
                NotifyPropertyChanged("BtnClick");
            }
        }

        ExecutionCommand execCmd;
        public ExecutionCommand ExecCmd
        {
            get
            {
                return execCmd;
            }
            set
            {
                execCmd = value;
                NotifyPropertyChanged("ExecCmd");
            }
        }

        public void CoulmnBeginEdit(object obj)
        {
            int row;
            // The argument's string form is parsed as a row number, and only rows above 1 are
            // recorded. For example, "3" sets CurrentCellEdit to 3, while "1" or "abc" leaves it
            // unchanged.
            if (Int32.TryParse(obj.ToString(), out row) && row > 1)
            {
                CustomCmdToolModel.CommandModel.CurrentCellEdit = row;
            }
        }
        public void CoulmnEndEdit(object obj)
        {
            // Ending an edit resets CurrentCellEdit to 0 and then asks the model to refresh its
            // ribbon buttons.
            CustomCmdToolModel.CommandModel.CurrentCellEdit = 0;
            CustomCmdToolModel?.RefreshRibbonButtons();
        }

        public void RunBtnClick(object obj)
        {
            // Any argument that is not a CustomCommand is ignored. Otherwise the command's body
            // becomes the model's current command line.
            CustomCommand cmd = obj as CustomCommand;
            if (cmd == null)
                return;

            CustomCmdToolModel.CurrentCommandLine = cmd.CommandBody;
        }

        public void SelectionChanged(object obj)
        {
            // The argument is cast to IList, and each item is looked up by its position in
            // CommandModel.Commands.
            IList cells = (IList)obj;

            // A selection of fewer than two cells clears IsAllSelect.
            if (cells.Count < 2)
                CustomCmdToolModel.CommandModel.IsAllSelect = false;

            int lastCell = -1, maxCell = -1, minCell = -1, currentCell;

            for (int i = 0; i < cells.Count; i++)
            {
                currentCell = CustomCmdToolModel.CommandModel.Commands.IndexOf(cells[i] as CustomCommand);

                if (currentCell == CustomCmdToolModel.CommandModel.Commands.Count && cells.Count > 1)
                    currentCell = CustomCmdToolModel.CommandModel.Commands.Count - 1;

                // A run grows upward while each index is one more than the last one seen, moving
                // maxCell along with it.
                if (lastCell == -1 || lastCell + 1 == currentCell)
                {
                    if (minCell == -1)
                        minCell = currentCell;
                    maxCell = currentCell;
                    lastCell = currentCell;
                    
                }
                else if (lastCell == -1 || lastCell - 1 == currentCell)
                {
                    if (maxCell == -1)
                        maxCell = currentCell;
                    minCell = currentCell;
                    lastCell = currentCell;
                }
                else
                {
                    // Any break in the sequence resets the run, and i-- re-examines the same cell
                    // as the start of a new run. For example, indices 2, 3, 5 give min 2 and max
                    // 3. Then 5 resets the run and is read again, leaving min and max at 5.
                    lastCell = -1; maxCell = -1; minCell = -1;
                    i--;
                }
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Saves the Macro Commands to the designated commands file.
        /// </summary>
        private void SaveTargetCommands()
        {
            try
            {
                log.Debug(string.Format("Save Customm Commands to disk "));
                string fileName = GetCommandMacrosFilePath();

                // The whole command list is written to the macros file. Any exception is caught
                // and logged without its details, so a deactivation continues even if the save
                // fails.
                CustomCmdToolModel.CommandModel.SerializeAll(fileName, true, false);
            }
            catch
            {
                log.Error("Exception while trying to save  commands");
            }
        }

        /// <summary>
        /// Loads the Macro Commands from the designated commands file.
        /// </summary>
        private void LoadTargetCommands()
        {
            try
            {
                log.Debug(string.Format("Load Customm Commands from disk "));
                string fileName = GetCommandMacrosFilePath();

                // The list is replaced with the file's contents. If nothing was loaded, it is
                // filled with 10 empty entries so the grid has rows to edit.
                CustomCmdToolModel.CommandModel.ReplaceFromFile(fileName, 0);
                if (CustomCmdToolModel.CommandModel.Commands.Count == 0)
                    CustomCmdToolModel.CommandModel.InitEmptyList(10);
            }
            catch
            {
                // Load failures are logged without exception details, and the current list stays
                // as it was left by the failed load.
                log.Error("Exception while trying to load commands");
            }
        }

        /// <summary>
        /// Returns macro commands file path
        /// </summary>
        private static string GetCommandMacrosFilePath()
        {
            // The folder is LocalApplicationData\SyreLio\Application Studio\CommandMacros. It is
            // created if missing, so both saving and loading have a directory to use.
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", "CommandMacros");
            if (!Directory.Exists(dir))
                Directory.CreateDirectory(dir);
            // The same fixed file name is used for every load and save.
            string fileName = Path.Combine(dir, "CommandMacrosCommandsSetup.xml");
            return fileName;
        }


        #endregion

        private void CustomCmdToolModel_EchoBufferChanged()
        {
            // Only non-null, non-empty buffers are appended, each followed by a newline. For
            // example, EchoText "a\n" plus buffer "b" gives "a\nb\n". Each append raises
            // PropertyChanged through the EchoText setter.
            if(CustomCmdToolModel.EchoBuffer != null && CustomCmdToolModel.EchoBuffer != "")
                EchoText += CustomCmdToolModel.EchoBuffer + "\n";
        }

        private void CustomCmdToolModel_cleanEchoText()
        {
            // Assigning through the property, not the field, lets the view see the cleared text.
            EchoText = "";
        }

        private void OnToolModelActivateChanged(object sender, EventArgs e)
        {
            // Activation reloads the commands from disk, and any other state saves them. Edits
            // made while the tool is active are therefore written out when it deactivates.
            if (CustomCmdToolModel.Active == true)
            {
                LoadTargetCommands();
            }
            else
            {
                SaveTargetCommands();  
            }
        }

    }
}
