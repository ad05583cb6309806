namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Model.CustomCommands;
    using SyreLio.Tools.Model;
    #endregion

    /// <summary>
    /// Clears the selection in the custom command list.
    /// </summary>
    [ActionModel(typeof(DeselectAllCommandsActionModel))]
    public class DeselectAllCommandsAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the DeselectAllCommandsAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            // The model must be a DriveCustomCmdToolModel; the cast result is not checked.
            if (param != null)
            {
                (param as DriveCustomCmdToolModel).CommandModel.DeselectAll();
            }
        }
        #endregion
    }
}
