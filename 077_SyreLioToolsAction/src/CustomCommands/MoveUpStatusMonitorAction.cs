namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Tools.Model;

    #endregion

    /// <summary>
    /// Moves the selected status-monitor rows up one place.
    /// </summary>
    [ActionModel(typeof(MoveUpStatusMonitorActionModel))]
    public class MoveUpStatusMonitorAction : IActionBaseExt<IToolModel>
    {
        #region Public Methods

        /// <summary>
        /// Executes the move up status monitor action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            // The model must be a StatusMonitorToolModel; the cast result is not checked.
            if (param != null)
            {
                (param as StatusMonitorToolModel).MoveRowsUp();
            }
        }

        public void Execute()
        {

        }
        #endregion
    }
}
