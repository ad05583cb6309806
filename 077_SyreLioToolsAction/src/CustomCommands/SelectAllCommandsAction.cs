namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Model.CustomCommands;
    using SyreLio.Tools.Model;
    #endregion

    /// <summary>
    /// Selects every command in the custom command list.
    /// </summary>
    [ActionModel(typeof(SelectAllCommandsActionModel))]
    public class SelectAllCommandsAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the SelectAllCommandsAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            // The model must be a DriveCustomCmdToolModel; the cast result is not checked.
            if (param != null)
            {
                (param as DriveCustomCmdToolModel).CommandModel.SelectAll();
            }
        }
        #endregion
    }
}
