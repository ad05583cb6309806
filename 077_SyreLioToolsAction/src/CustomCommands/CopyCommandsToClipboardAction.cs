namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Model.CustomCommands;
    using SyreLio.Tools.Model;
    #endregion

    /// <summary>
    /// Copies the selected commands to the command clipboard.
    /// </summary>
    [ActionModel(typeof(CopyCommandsToClipboardActionModel))]
    public class CopyCommandsToClipboardAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the CopyCommandsToClipboardAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            // The clipboard is cleared first, so the copy replaces its contents and does not add
            // to them.
            if (param != null)
            {
                (param as DriveCustomCmdToolModel).CommandModel.clearClipboard();
                (param as DriveCustomCmdToolModel).CommandModel.copyContiniousToClipboard();
            }
        }
        #endregion
    }
}
