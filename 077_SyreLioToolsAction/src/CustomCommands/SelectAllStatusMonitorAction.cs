namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Base.Strings;
    using SyreLio.Tools.Model;

    #endregion

    /// <summary>
    /// Selects every row in the status-monitor grid.
    /// </summary>
    [ActionModel(typeof(SelectAllStatusMonitorActionModel))]
    public class SelectAllStatusMonitorAction : IActionBaseExt<IToolModel>
    {
        #region Public Methods

        /// <summary>
        /// Executes the select all status monitor action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            // The model must be a StatusMonitorToolModel; the cast result is not checked.
            if (param != null)
            {
                (param as StatusMonitorToolModel).SelectAllRows();
            }
        }

        public void Execute()
        {

        }
        #endregion
    }
}
