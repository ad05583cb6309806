namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Model;
    using SyreLio.Tools.Action.Properties;
    using SyreLio.Tools.Model.CustomCommands;
    using SyreLio.Tools.Model;
    using System;
    using System.IO;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Saves only the selected commands to a file the user picks.
    /// </summary>
    [ActionModel(typeof(SaveCommandsToFileActionModel))]
    public class SaveCommandsToFileAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Fields

        /// <summary>
        /// Holds the file dialog
        /// </summary>
        private SaveFileDialog fileDialog = new SaveFileDialog();

        #endregion

        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the SaveCommandsToFileAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            if (param != null)
            {
                // IsSerialize(false) checks the selection, so an empty selection stops the save.
                if ((param is DriveCustomCmdToolModel) && (!(param as DriveCustomCmdToolModel).CommandModel.IsSerialize(false)))
                {
                    MessageBox.Show(Resource.EmptySelectedCommands);
                    return;
                }
                if (param is SmartTerminalToolModel)
                {
                    fileDialog.InitialDirectory = (param as SmartTerminalToolModel).CustomCommandsFolder;
                }
                else
                {
                    fileDialog.InitialDirectory = param.SettingsModel.LoadSavePath;
                }
                
                fileDialog.AddExtension = true;
                fileDialog.Filter = Resource.ScriptFilesFilter;
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    if (param is SmartTerminalToolModel)
                    {
                        (param as SmartTerminalToolModel).CustomCommandsFolder = Path.GetDirectoryName(fileDialog.FileName);
                    }
                    else
                    {
                        param.SettingsModel.LoadSavePath = Path.GetDirectoryName(fileDialog.FileName);
                    }
                    string fileName = fileDialog.FileName;
                    // ScriptsFile is pointed at this partial file; Save All writes to the tool's
                    // own ScriptFilePath.
                    EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.ScriptsFile = fileName;
                    (param as CommandSendingToolModel).CommandModel.SerializeSelection(fileName);
                }
            }
        }
        #endregion
    }
}
