namespace SyreLio.Tools.Action.CustomCommands
{
    #region Usings

    using SyreLio.Controller.Action;
    using SyreLio.Core.Base.CustomCommands;
    using SyreLio.Tools.Model;

    #endregion

    /// <summary>
    /// Runs the command line typed after the last prompt, records it in the history and sends it.
    /// </summary>
    [ActionModel(typeof(RunCustomCommandsActionModel))]
    public class RunCustomCommandsAction : IActionBaseExt<IToolModel>
    {
        #region Public Methods

        /// <summary>
        /// Interprets the and send the command valled from CommandLineToolModel
        /// </summary>
        public void Execute(IToolModel param)
        {
            (param as SmartTerminalToolModel).ResetHistory = true;

            // Only the last non-empty line of the terminal text is read as the command line.
            char[] seps = { '\n' };
            // Empty entries are dropped, so trailing newlines do not make the last line blank.
            string[] terminalTextArray = (param as SmartTerminalToolModel).TerminalText.Split(seps, System.StringSplitOptions.RemoveEmptyEntries);
            // For "X>a;b", NumOfCommands becomes 2 from the ";" split, and CurrentCommandLine
            // becomes "a;b", the text after the first ">".
            if (terminalTextArray.Length > 0)
            {
                (param as SmartTerminalToolModel).NumOfCommands = terminalTextArray[terminalTextArray.Length - 1].Split(";".ToCharArray(), System.StringSplitOptions.RemoveEmptyEntries).Length;
                (param as SmartTerminalToolModel).CurrentCommandLine = terminalTextArray[terminalTextArray.Length - 1].Substring(terminalTextArray[terminalTextArray.Length - 1].IndexOf(">") + 1);
                // An empty command, such as a bare prompt, is not sent; the last line is repeated
                // instead to show a new prompt.
                if (!string.IsNullOrEmpty((param as SmartTerminalToolModel).CurrentCommandLine))
                {
                    // The command takes the next number after the commands already in the model.
                    CustomCommand acc = new CustomCommand((param as CommandSendingToolModel).CommandModel.Commands.Count + 1);
                    acc.Set("command " + (param as SmartTerminalToolModel).CommandModel.GetCommandsCount(), (param as SmartTerminalToolModel).CurrentCommandLine);

                    //add the command to the TerminalCommands. 
                    if ((TerminalCommands.Instance.Commands.Count == 0) || (TerminalCommands.Instance.Commands.Count > 0 && TerminalCommands.Instance.Commands[TerminalCommands.Instance.Commands.Count - 1] != (param as SmartTerminalToolModel).CurrentCommandLine))
                    {
                        // A command equal to the most recent history entry is not added, so
                        // repeats are stored once.
                        TerminalCommands.Instance.AddCommand((param as SmartTerminalToolModel).CurrentCommandLine);
                    }

                    // Trace commands are collected only while trace mode is on.
                    if ((param as SmartTerminalToolModel).IsTraceModeActivated)
                    {
                        (param as SmartTerminalToolModel).TraceCommands.Add(acc);
                    }
                    (param as SmartTerminalToolModel).CommandCount = TerminalCommands.Instance.Commands.Count;
                    // The lock is lifted only while the command is sent, then put back to its
                    // earlier value.
                    bool islocked = (param as SmartTerminalToolModel).IsTargetLocked;
                    (param as SmartTerminalToolModel).IsTargetLocked = false;
                    IActionBaseExt<IToolModel> _interpretAndSendCommandAction = ((IActionBaseExt<IToolModel>)ActionsRepository.Instance.GetIAction(typeof(CustomCommandsExecAction)));
                    _interpretAndSendCommandAction.Execute(param);

                    (param as SmartTerminalToolModel).IsTargetLocked = islocked;
                    return;
                }
                else
                {
                    (param as SmartTerminalToolModel).TerminalText = (param as SmartTerminalToolModel).TerminalText + "\n" + terminalTextArray[terminalTextArray.Length - 1];
                }
            }

        }

        public void Execute()
        {

        }
        #endregion
    }
}
