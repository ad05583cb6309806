using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;

namespace SyreLio.Tools.Command.ParameterExplorer
{
    /// <summary>
    /// Writes the rows selected in the parameter grid to their device or file.
    /// </summary>
    public class UpdateParameterCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            ParametersExplorerModel model = parameter as ParametersExplorerModel;
            if (model == null || model.SelectedModel == null)
            {
                return;
            }
            // The grid selects tree nodes; each node's Tag is its parameter row.
            List<IChildrenContainer> rows = new List<IChildrenContainer>();
            if (model.SelectedModel.SelectedItems != null)
            {
                foreach (TreeNode node in model.SelectedModel.SelectedItems)
                {
                    IChildrenContainer row = node.Tag as IChildrenContainer;
                    if (row != null)
                    {
                        rows.Add(row);
                    }
                }
            }
            ParamaterExplorer.CommonFunctions.UpdateParameters(model, rows);
        }
    }
}
