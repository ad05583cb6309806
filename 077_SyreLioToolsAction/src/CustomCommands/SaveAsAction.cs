namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Model;
    using SyreLio.Tools.Action.Properties;
    using SyreLio.Tools.Model;
    using SyreLio.Tools.Model.CustomCommands;
    using System;
    using System.IO;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Saves all commands to a new file and makes that file the current scripts file.
    /// </summary>
    [ActionModel(typeof(SaveAsActionModel))]
    public class SaveAsAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Fields

        private SaveFileDialog fileDialog = new SaveFileDialog();

        #endregion

        #region Public Methods

        /// <summary>
        /// Executes the SaveAsAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            if (param != null)
            {
                String startPosition = "";
                fileDialog.Filter = Resource.ScriptFilesFilter;
                // Only the custom command tool checks for an empty list; a terminal model is saved
                // as it is.
                if ((param is DriveCustomCmdToolModel) && (!(param as DriveCustomCmdToolModel).CommandModel.IsSerialize() ))
                {
                    MessageBox.Show(Resource.EmptyCommandsError1);
                    return;
                }
                // The terminal keeps its own folder, while other tools share LoadSavePath.
                if (param is SmartTerminalToolModel)
                {
                    startPosition = (param as SmartTerminalToolModel).CustomCommandsFolder;
                }
                else
                {
                    startPosition = param.SettingsModel.LoadSavePath;
                }
                fileDialog.InitialDirectory = startPosition;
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
                    // The chosen file becomes the target that Save All uses from now on.
                    EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.ScriptsFile = fileName;
                    // FileName holds only the part after the last backslash; for "C:\s\a.scr" it
                    // is "a.scr".
                    if (param is DriveCustomCmdToolModel)
                    {
                        (param as DriveCustomCmdToolModel).CommandModel.ScriptFilePath = fileName;
                    }
                    (param as CommandSendingToolModel).CommandModel.SerializeAll(fileName, false);
                    (param as CommandSendingToolModel).CommandModel.FileName = fileName.Substring(fileName.LastIndexOf('\\') + 1);
                }
            }
        }

        public void Execute()
        {

        }

        #endregion
    }
}
