using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Undo;
using SyreLio.Core.UI.Tree;
using SyreLio.ExperimentBaseTool.Model;
using SyreLio.Workspace.Model.WorkspaceTree;

namespace SyreLio.ExperimentBaseTool.ViewModel.UndoableActions
{
    /*
     * Check node in experiment
     * Undo: 1.Change to be the opposite from the isChecked when the action was made (i.e if now checked -uncheck and vice versa)
     *       2.Restore saved row values.
     * Redo: Basically same behavior as Undo() (because Checkbox is a toggle button)
    */
    public class CheckNodesUndoableCommand : IUndoableAction
    {
        /// <summary>
        /// Maps each toggled node to its saved values, one per experiment step in step order.
        /// </summary>
        private readonly Dictionary<TreeNodeModel, List<double?>> _changedNodes;
        private readonly IList<ExpStepModel> _experimentSteps;

        public CheckNodesUndoableCommand(
            Dictionary<TreeNodeModel, List<double?>> changedNodes, 
            IList<ExpStepModel> experimentSteps)
        {
            _changedNodes = changedNodes;
            _experimentSteps = experimentSteps;
        }

        public void Undo(object parameter)
        {
            //Workaround bug in checkbox action, there is an undo extra undo with no action
            var workaroundNodes=new List<WorkspaceTreeNodeModel>();
            // Keys are cast to WorkspaceTreeNodeModel, so any other TreeNodeModel key throws
            // InvalidCastException.
            foreach (WorkspaceTreeNodeModel node in _changedNodes.Keys)
            {
                // Checked nodes are only unchecked. Only nodes found unchecked are re-checked
                // below and get their values restored.
                if (node.IsChecked==true)
                {
                    node.IsChecked = false;
                    continue;
                }
                workaroundNodes.Add(node);
            }

            //Previous undo did not change IsChecked value (due to workaround above):
            foreach (var node in workaroundNodes)
            {
                node.IsChecked = true;
                // Read back after setting; values are restored only if the node actually ended up
                // checked.
                if (node.IsChecked == true)
                {
                    List<double?> nodeValue = _changedNodes[node];
                    if (nodeValue != null && _experimentSteps.Any())
                    {
                        // The target key is found in the first step only and is then used for
                        // every step.
                        var bt = _experimentSteps[0].Values.Keys.OfType<ExperimentBaseTarget>().FirstOrDefault(x => x.Target.Equals(node.Target));
                        if (bt != null)
                        {
                            // Restores as many values as both lists allow. For example, 3 saved
                            // values and 5 steps update steps 0 to 2.
                            for (int i = 0; i < nodeValue.Count && i < _experimentSteps.Count; i++)
                            {
                                DoubleValue e = null;
                                e = _experimentSteps[i].Values[bt];
                                if(e == null)
                                    _experimentSteps[i].Values[bt] = new DoubleValue(nodeValue[i]);
                                else
                                    e.Value = nodeValue[i];
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same as Undo, because each call toggles every node's check state again.
        /// </summary>
        public void Redo(object parameter)
        {
            Undo(parameter);
        }
    }
}
