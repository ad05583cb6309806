/*
 * Ends a loop-on-axes block. It restores the placeholder axis names in the loop body and checks
 * that its loop command comes before it and has already run. It then either returns to that loop
 * command for the next target or, after the last target, resets the loop and removes it from the
 * active axis loops.
 */
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tools.Model;
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    public class EndLoopOnAxesCommand : LabelCommand
    {
        public EndLoopOnAxesCommand()
            : base()
        { }

        public EndLoopOnAxesCommand(JunctionCommand relatedCommand) : base(relatedCommand)
        { }

        public override void Execute(GmasScriptRuntimeModel runtimeModel)
        {
            base.Execute(runtimeModel);
            var relatedCommand = RelatedCommand as LoopOnAxesCommand;
            relatedCommand.SetOldTargetsValues(runtimeModel.ScriptModel.CommandList);

            int beginIndex = runtimeModel.ScriptModel.CommandList.IndexOf(this);
            int endIndex = runtimeModel.ScriptModel.CommandList.IndexOf(RelatedCommand);

            if (endIndex > beginIndex)
                runtimeModel.ErrorMessage = Tools.Model.Properties.Resources.LoopOrder_ErrorMessage;

            // A negative count means the loop command has not run since its last reset, so this
            // label was reached without entering the loop.
            if (relatedCommand.CurrentIteration < 0)
                runtimeModel.ErrorMessage = Tools.Model.Properties.Resources.LoopExecuteOrder_ErrorMessage;

            if (!string.IsNullOrEmpty(runtimeModel.ErrorMessage))
            {
                runtimeModel.RunningState = GmasScriptRunningState.Error;
                return;
            }

            int numberOfIterations = (int)relatedCommand.PropertyList.FirstOrDefault(x => x.Name == "NumAxes").GetValue();
            var axisList = relatedCommand.PropertyList.FirstOrDefault(x => x.Name == "Node");
            List<ScriptTargetModel> TargetListModel = new List<ScriptTargetModel>();

            TargetListModel = relatedCommand.TargetListModel;
            numberOfIterations = TargetListModel.Count;

            // Example with two targets: after the first pass CurrentIteration is 1, so control
            // goes back to the loop command; after the second pass it is 2 and the loop ends.
            if (relatedCommand.CurrentIteration < numberOfIterations)
            {
                runtimeModel.GoToCommand(RelatedCommand);
            }
            else
            {
                // Sets CurrentIteration back to -1, so the next entry into the loop starts over.
                RelatedCommand.ResetProperties();

                if (runtimeModel.CurrentLoopsAxes.Contains(relatedCommand))
                {
                    runtimeModel.CurrentLoopsAxes.Remove(relatedCommand);
                    runtimeModel.UpdateInfoMessage();
                }
            }
        }
    }
}
