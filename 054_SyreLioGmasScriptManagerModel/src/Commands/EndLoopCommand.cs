/*
 * Closes a loop: after the order checks, it jumps back to the related LoopCommand until that
 * command's CurrentIteration reaches IterationsNumber, then resets the loop's properties and drops
 * it from the runtime's active loops.
 */
using System.Linq;
using SyreLio.Tools.Model.Properties;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class EndLoopCommand : LabelCommand
    {
        #region constructors

        public EndLoopCommand()
            : base()
        {
        }

        public EndLoopCommand(JunctionCommand relatedCommand)
            : base(relatedCommand)
        {
        }

        #endregion constructors

        #region methods

        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            base.Execute(runtimeModel);
            var loopCommand = RelatedCommand as LoopCommand;

            // Assert that directive command is executed before this command. 
            var currentIndex = runtimeModel.ScriptModel.CommandList.IndexOf(this);
            var loopIndex = runtimeModel.ScriptModel.CommandList.IndexOf(RelatedCommand);
            if (loopIndex > currentIndex)
            {
                runtimeModel.ErrorMessage = Resources.LoopOrder_ErrorMessage;
            }

            // A negative CurrentIteration is reported as an execution-order error.
            if (loopCommand.CurrentIteration < 0)
            {
                runtimeModel.ErrorMessage = Resources.LoopExecuteOrder_ErrorMessage;
            }

            // Both checks write the same ErrorMessage, so this single test puts either failure
            // into the Error state.
            if (!string.IsNullOrEmpty(runtimeModel.ErrorMessage))
            {
                runtimeModel.RunningState = GmasScriptRunningState.Error;
                return;
            }

            var endLoopIteration = (int) loopCommand.PropertyList.FirstOrDefault(x => x.Name == "IterationsNumber").GetValue();

            // With IterationsNumber 3, a CurrentIteration of 2 jumps back to the loop command,
            // while 3 ends the loop and execution continues after this label.
            if (loopCommand.CurrentIteration < endLoopIteration)
            {
                runtimeModel.GoToCommand(RelatedCommand);
            }
            else
            {
                RelatedCommand.ResetProperties();
                if (runtimeModel.CurrentLoops.Contains(loopCommand))
                {
                    runtimeModel.CurrentLoops.Remove(loopCommand);
                    // The info message is refreshed only when the loop was listed as running.
                    runtimeModel.UpdateInfoMessage();
                }
            }
        }

        #endregion methods
    }
}
