/*
 * Copies the values loaded from file into the current values of the tree rows selected in the
 * explorer model. It then runs the shared parameter update command with that same model.
 */
using SyreLio.Tools.Model.GmasParameterExplorer;
using System;
using System.Windows.Input;
using SyreLio.Core.UI.WPF.TreeGrid.Tree;
using SyreLio.Controller.Command;

namespace SyreLio.Tools.Command.ParameterExplorer
{
    public class CopyValueFromFileCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            ParametersExplorerModel model;
            model = parameter as ParametersExplorerModel;
            // Both the selected sub-model and its selection must exist; otherwise no row changes,
            // but the update below still runs.
            if (model.SelectedModel != null && model.SelectedModel.SelectedItems != null)
            {
                TargetRow row;
                foreach (TreeNode node in model.SelectedModel.SelectedItems)
                {
                    row = node.Tag as TargetRow;
                    // Read-only rows keep their value, and so do rows with no file value.
                    if (row != null && row.IsReadOnly == false)
                    {
                        if (row.ValueFromFile != null)
                        {
                            row.Value = row.ValueFromFile;
                        }
                    }
                }
            }
            // The update runs once, after all rows are copied, even when nothing was selected.
            UpdateParameterCommand command = CommandRepository.Instance.GetCommand(typeof(UpdateParameterCommand)) as UpdateParameterCommand;
            command.Execute(model);
        }
    }
}
