namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Tools.Model.CustomCommands;
    using SyreLio.Tools.Model;
    #endregion

    /// <summary>
    /// Loads commands from a file into either the terminal or the custom command tool.
    /// </summary>
    [ActionModel(typeof(LoadCommandsFromFileActionModel))]
    public class LoadCommandsFromFileAction : IActionBaseExt<SyreLio.Tools.Model.IToolModel>
    {
        #region Public Methods

        public void Execute()
        {

        }

        /// <summary>
        /// Executes the LoadCommandsFromFileAction.
        /// </summary>
        public void Execute(SyreLio.Tools.Model.IToolModel param)
        {
            // A model of any other type is ignored without a message.
            if (param != null)
            {
                // SmartTerminalToolModel is tested first, so it wins if a model is both types.
                if (param is SmartTerminalToolModel)
                {
                    (param as SmartTerminalToolModel).LoadCommandsFromFile();
                }
                else if (param is DriveCustomCmdToolModel)
                {
                    (param as DriveCustomCmdToolModel).LoadCommandsFromFile();
                }
            }
        }
        #endregion
    }
}
