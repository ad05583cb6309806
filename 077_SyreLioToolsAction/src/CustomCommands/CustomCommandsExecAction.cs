namespace SyreLio.Tools.Action.CustomCommands
{
    #region Using directives

    using SyreLio.Controller.Action;
    using SyreLio.Core.Base.CustomCommands;
    using SyreLio.Core.Model;
    using SyreLio.ErrorProcessing;
    using SyreLio.Tools.Model;
    using System;

    #endregion

    /// <summary>
    /// Sends commands from the custom command tools by using the command-line interpreter.
    /// </summary>
    [ActionModel(typeof(CustomCommandsExecActionModel))]
    public class CustomCommandsExecAction : CommandLineExecAction
    {
        #region Action Implementation

        public override void Execute(IToolModel param)
        {
            CommandSendingToolModel toolModel = param as CommandSendingToolModel;
            if (toolModel != null)
            {
                // Any model that is not a CommandSendingToolModel is ignored.
                InterpretAndSendCommands(toolModel, true);
            }
        }
        #endregion
    }
}
