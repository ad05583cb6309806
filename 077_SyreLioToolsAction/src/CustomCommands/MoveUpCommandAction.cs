namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Model.CustomCommands;
    using SyreLio.Tools.Model;
    #endregion

    /// <summary>
    /// Moves the selected custom command up one place.
    /// </summary>
    [ActionModel(typeof(MoveUpCommandActionModel))]
    public class MoveUpCommandAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the MoveUpCommandAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            // The model must be a DriveCustomCmdToolModel; the cast result is not checked.
            if (param != null)
            {
                (param as DriveCustomCmdToolModel).MoveUpCommand();
            }
        }
        #endregion
    }
}
