namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Model.CustomCommands;
    using SyreLio.Tools.Model;
    #endregion

    /// <summary>
    /// Cuts the selected commands: clears the clipboard, then moves the selection into it.
    /// </summary>
    [ActionModel(typeof(CutCommandsActionModel))]
    public class CutCommandsAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the CutCommandsAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            // The model must be a DriveCustomCmdToolModel; the cast result is not checked.
            if (param != null)
            {
                (param as DriveCustomCmdToolModel).CommandModel.clearClipboard();
                (param as DriveCustomCmdToolModel).CommandModel.moveToClipboard();
            }
        }
        #endregion
    }
}
