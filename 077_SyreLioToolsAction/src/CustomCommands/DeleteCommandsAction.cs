namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Model.CustomCommands;
    using SyreLio.Tools.Model;
    #endregion

    /// <summary>
    /// Deletes the selected commands and then clears the selection.
    /// </summary>
    [ActionModel(typeof(DeleteCommandsActionModel))]
    public class DeleteCommandsAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Public methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the DeleteCommandsAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            // The model must be a DriveCustomCmdToolModel; the cast result is not checked.
            if (param != null)
            {
                (param as DriveCustomCmdToolModel).CommandModel.DeleteSelection();
                (param as DriveCustomCmdToolModel).CommandModel.DeselectAll();
            }
        }
        #endregion
    }
}
