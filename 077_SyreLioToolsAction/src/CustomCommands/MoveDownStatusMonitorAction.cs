namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Tools.Model;

    #endregion

    /// <summary>
    /// Moves the selected status-monitor rows down one place.
    /// </summary>
    [ActionModel(typeof(MoveDownStatusMonitorActionModel))]
    public class MoveDownStatusMonitorAction : IActionBaseExt<IToolModel>
    {
        #region Public Methods

        /// <summary>
        /// Executes the move down status monitor action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            // The model must be a StatusMonitorToolModel; the cast result is not checked.
            if (param != null)
            {
                (param as StatusMonitorToolModel).MoveRowsDown();
            }
        }

        public void Execute()
        {

        }
        #endregion
    }
}
