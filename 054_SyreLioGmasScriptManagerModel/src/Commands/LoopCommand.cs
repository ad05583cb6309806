using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tools.Model;
using System;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// A Junction Command which represents entering a Loop structure with a limited amount of iterations.
    /// Loop structure is consisted of this LoopCommand, all the commands that are between this command and LabelCommand and the LabelCommand itself.
    /// Number of iterations is set by this command's IterationsNumber property.
    /// </summary>
    public class LoopCommand : JunctionCommand
    {
        /// <summary>
        /// A value of -1 marks a loop that has not been entered; ResetProperties sets it back to
        /// -1.
        /// </summary>
        private int _currentIteration = -1;
        /// <summary>
        /// Shows current 'LoopCommand' iteration number.
        /// </summary>
        public int CurrentIteration
        {
            get { return _currentIteration; }
            set { _currentIteration = value; }
        }

        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            base.Execute(runtimeModel);

            int indexOfBegin = runtimeModel.ScriptModel.CommandList.IndexOf(this); // The row number of this 'Loop command'
            int indexOfEnd = runtimeModel.ScriptModel.CommandList.IndexOf(LabelCommand); // The row number of the 'Label command' we are refering to 

            // The label must come after the loop command, or the loop body would be empty or
            // reversed.
            if (indexOfEnd < indexOfBegin)
            {
                runtimeModel.ErrorMessage = Tools.Model.Properties.Resources.LoopOrder_ErrorMessage;
                runtimeModel.RunningState = GmasScriptRunningState.Error;
                return;
            }

            // If currentIteration < 0, this is the first time we enter this Loop structure.
            if (CurrentIteration < 0)
            {
                CurrentIteration = 0;
                // Added only on first entry, so passing through the loop again does not add it to
                // the list twice.
                runtimeModel.CurrentLoops.Add(this); // Add this current Loop Command to all other Loops (in case we have a "depth" of Loops).
            }

            int numberOfIterations = (int)PropertyList.FirstOrDefault(x => x.Name == "IterationsNumber").GetValue();
            // With IterationsNumber 3, the body runs while CurrentIteration goes from 1 to 3; the
            // fourth visit jumps to the label. A value of zero or less skips the body entirely.
            if (numberOfIterations <= CurrentIteration)
            {
                // All iterations are over, Command index in ScriptModel is set to Label command of this Loop.
                runtimeModel.GoToCommand(LabelCommand);
            }
            else // More loop iterations are needed
            {
                //expand the loop by one iteration - Command index in ScriptModel is set to the command that follows this Loop command.
                CurrentIteration++;
                runtimeModel.UpdateInfoMessage();
            }
        }
        public override void ResetProperties()
        {
            base.ResetProperties();
            CurrentIteration = -1;
        }

        /// <summary>
        /// Builds a string that is used for messages like "Command 4: Iteration 1".
        /// </summary>
        /// <returns></returns>
        public string GetLoopIterationMessage()
        {
            // Before the first iteration, and after a reset, no message is produced.
            if (CurrentIteration > 0)
            {
                var property = PropertyList.FirstOrDefault(x => x.Name == "IterationsNumber");
                return string.Format(Tools.Model.Properties.Resources.LoopIteration_InfoMessage, CommandCounter, CurrentIteration, (int)property.GetValue());
            }
            return string.Empty;
        }
    }
}
