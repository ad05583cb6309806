namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Model;

    #endregion

    /// <summary>
    /// Starts a new trace by clearing the earlier trace commands and text, then turning tracing on.
    /// </summary>
    [ActionModel(typeof(StartTraceActionModel))]
    public class StartTraceAction : IActionBaseExt<IToolModel>
    {
        #region Public Methods

        /// <summary>
        /// Executes the start trace action.
        /// </summary>
        public void Execute(IToolModel param)
        {
            if (param != null)
            {
                (param as SmartTerminalToolModel).TraceCommands.Clear();
                (param as SmartTerminalToolModel).TerminalTraceText = "";
                (param as SmartTerminalToolModel).CommandModel.IsTraced = true;
            }
        }

        public void Execute()
        {

        }
        #endregion
    }
}
