namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Model;
    using SyreLio.Tools.Action.Properties;
    using SyreLio.Tools.Model.CustomCommands;
    using System.Windows.Forms;

    #endregion

    /// <summary>
    /// Saves all commands to the tool's script file, or asks for a file through Save As when none
    /// is set.
    /// </summary>
    [ActionModel(typeof(SaveAllCommandsToFileActionModel))]
    public class SaveAllCommandsToFileAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the SaveAllCommandsToFileAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            DriveCustomCmdToolModel customCommandstoolModel = param as DriveCustomCmdToolModel;
            if (customCommandstoolModel != null)
            {
                // Both the settings script file and the model's ScriptFilePath must be set;
                // otherwise the user is asked for a file.
                if (!string.IsNullOrEmpty(EASApplicationContext.Instance.CurrentSettingsModel.FileLocationsSettings.ScriptsFile) && customCommandstoolModel.CommandModel.ScriptFilePath !=null)
                {
                    // If there is nothing to serialize, an error is shown and nothing is written.
                    if (!customCommandstoolModel.CommandModel.IsSerialize())
                    {
                        MessageBox.Show(Resource.EmptyCommandsError);
                        return;
                    }
                    customCommandstoolModel.CommandModel.SerializeAll(customCommandstoolModel.CommandModel.ScriptFilePath);
                }
                else
                {
                    IActionBaseExt<SyreLio.Tools.Model.IToolModel> saveAsAction = ActionsRepository.Instance.GetIAction(typeof(SyreLio.Tools.Action.CustomCommands.SaveAsAction)) as IActionBaseExt<SyreLio.Tools.Model.IToolModel>;
                    saveAsAction.Execute(param);
                }
            }
        }
        #endregion
    }
}
