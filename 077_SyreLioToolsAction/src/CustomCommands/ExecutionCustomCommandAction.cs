/*
 * Starts a new thread for each Execute call with a CommandSendingToolModel and runs
 * InterpretAndSendCommands there with FromTerminal false. Every command is then echoed, and a
 * missing connection stops the batch; other parameter types do nothing.
 */
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Target.Model;
using System;
using System.Threading;

namespace SyreLio.Tools.Action.CustomCommands
{
    /// <summary>
    /// Sends the command line of a CommandSendingToolModel on a worker thread
    /// </summary>
    public class ExecutionCustomCommandAction : CommandLineExecAction
    {
        /// <summary>
        /// Set by Execute and read by the worker thread when it starts sending.
        /// </summary>
        private CommandSendingToolModel toolModel;
        public override void Execute(IToolModel param)
        {
            toolModel = param as CommandSendingToolModel;
            if (toolModel != null)
            {
                Thread worker = new Thread(SendCommands);
                worker.Start();
            }
        }

        private void SendCommands()
        {
            InterpretAndSendCommands(toolModel, false);
        }
    }
}
