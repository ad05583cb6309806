/*
 * Shared helpers for the script commands: switching the runtime to another GMAS target, starting
 * or resuming execution, and registering a newly inserted command. ChangeRuntimeTarget asks the
 * user before stopping a running or paused script and passes the runtime the current command's
 * index. HandleNewCommand replays property change handlers in load mode, keeps loop-on-axes names
 * in the property lists in step, and pushes an add undo action.
 */
using SyreLio.Communication.GMAS;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.DynamicDialog;
using SyreLio.GmasScriptManager.Model;
using SyreLio.GmasScriptManager.Model.Commands;
using System;
using System.Linq;
using Common.Logging;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Model;
using System.Windows.Forms;
using System.Threading;
using SyreLio.GmasScriptManager.Command.Properties;

namespace SyreLio.GmasScriptManager.Command
{
    public static class CommonFunctions
    {
        /// <summary>
        /// Returns false only when the user declines to stop an active script. Otherwise the target
        /// is changed and true is returned.
        /// </summary>
        public static bool ChangeRuntimeTarget(GmasScriptRuntimeModel runtimeModel, GmasScriptManagerToolModel toolModel)
        {
            if (GmasScriptRuntimeModel.IsRunningState(runtimeModel.RunningState) || runtimeModel.RunningState == GmasScriptRunningState.Pause)
            {
                // need to stop the script runtime before changing the target
                var oldTarget = toolModel.GetScirptNameByGmasName(runtimeModel.SelectedGmasTarget);
                var scriptState = runtimeModel.RunningState;
                var oldTargetName = runtimeModel.SelectedGmasTarget.Name;
                var newTarget = toolModel.SelectedGmasTarget.Name;
                // The message is formatted with the old script name, its running state, the old
                // target name and the new target name, in that order.
                if (MessagePanel.ShowQuestionMessagePanel(Properties.Resources.StopRuntimeScriptMessageTitle, string.Format(Properties.Resources.StopRuntimeScriptMessage, oldTarget, scriptState, oldTargetName, newTarget), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                {
                    runtimeModel.RunningState = GmasScriptRunningState.Stop;
                    Thread.Sleep(100);
                }
                else
                {
                    return false;
                }
            }

            // IndexOf yields -1 when the current command is not found in the list.
            var currentIndex = toolModel.ScriptModel.CommandList.IndexOf(toolModel.ScriptModel.CurrentCommand);
            runtimeModel.ChangeTarget(toolModel.SelectedTarget.Communication as IGMASCommunication, toolModel.ScriptModel, toolModel.SelectedGmasTarget, currentIndex);

            return true;
        }

        /// <summary>
        /// Does nothing without a communication object or with an empty command list. It also does
        /// nothing while the runtime is not in a stopped state, so a running script is not
        /// restarted.
        /// </summary>
        public static void RunScript(GmasScriptRuntimeModel runtimeModel)
        {
            bool isValidTarget = runtimeModel.GMASCommunication != null;
            bool isStopped = GmasScriptRuntimeModel.IsStoppedState(runtimeModel.RunningState);
            int commandsCount = runtimeModel.ScriptModel.CommandList.Count;

            if (isValidTarget && commandsCount > 0)
            {
                if (isStopped)
                {
                    // A full stop or no current command starts over from the first command. Any
                    // other stopped state (pause, error) resumes at the current command.
                    if (runtimeModel.RunningState == GmasScriptRunningState.Stop ||
                        runtimeModel.ScriptModel.CurrentCommand == null)
                    {
                        runtimeModel.CurrentCommandIndex = 0;
                        runtimeModel.ScriptModel.CurrentCommand = runtimeModel.GetCurrentCommand();
                    }
                    runtimeModel.RunningState = GmasScriptRunningState.Run;
                }
            }
        }

        /// <summary>
        /// index is the position the command was inserted at, and it is stored in the undo action.
        /// </summary>
        public static void HandleNewCommand(GmasScriptManagerToolModel toolModel, ScriptCommand command, int index)
        {
            if (command == null)
            {
                return;
            }
            // Handlers are copied into a list first, so handlers that change the property list do
            // not disturb this enumeration.
            var propItemsWithChangeHandler = command.PropertyList.Where(x => x.PropItemChangedHandler != null).ToList();

            var isChanged = true;
            // OnLoad is true only while the handlers are replayed, and it is reset right after.
            command.OnLoad = true;
            foreach (var prop in propItemsWithChangeHandler)
            {
                prop.PropItemChangedHandler.Execute(prop, command.PropertyList, out isChanged);
            }

            command.OnLoad = false;

            // Adding a loop-on-axes command gives every other command in the script the
            // loop-on-axes name entry in its property list.
            if (command is Model.Commands.LoopOnAxesCommand)
            {
                foreach (var cmnd in toolModel.ScriptModel.CommandList)
                {
                    if (!(cmnd is Model.Commands.LoopOnAxesCommand))
                    {
                        ScriptCommandFactory.AddLoopOnAxesName(cmnd.PropertyList);
                    }
                }
            }
            // The new command gets the entry whenever the script holds a loop-on-axes command.
            // This includes the new command itself when it is one and has already been added to
            // the list.
            if (ScriptCommandFactory.HaveLoopOnAxesCommand(toolModel.ScriptModel.CommandList))
            {
                ScriptCommandFactory.AddLoopOnAxesName(command.PropertyList);
            }

            var undoAction = new Model.UndoCommands.AddCommandUndoAction() { Index = index };
            undoAction.AddCommandToList(command, toolModel);
            toolModel.ScriptModel.UndoRedoManager.AddUndoCommand(undoAction);
            // The junction's label is recorded in the same undo action as the junction.
            if (command is Model.Commands.JunctionCommand)
            {
                undoAction.AddCommandToList((command as Model.Commands.JunctionCommand).LabelCommand, toolModel);
            }
        }
    }
}
