/*
 * Wraps another remove command behind a yes/no confirmation. Availability is delegated entirely to
 * the wrapped removeDeviceCommand, which must be assigned to the public field beforehand, or the
 * command stays disabled.
 */
using System;
using System.Windows.Input;
using SyreLio.Workspace.Command;

using SyreLio.Core.UI.DynamicDialog;
using SyreLio.Workspace.Command.Properties;
using SyreLio.Workspace.Model.WorkspaceTree;



namespace SyreLio.Workspace.Command
{    
    public class RemoveDeviceWithConfirmationCommand : ICommand
    {
        public static string RemoveWithConfirmationId = "RemoveDeviceWithConfirmationCommand";
        public ICommand removeDeviceCommand = null;

        #region ICommand Members
        public bool CanExecute(object parameter)
        {
            if (removeDeviceCommand == null)
            {
                return false;
            }
            return removeDeviceCommand.CanExecute(parameter);

        }
        #endregion

        #region ICommand Members

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            WorkspaceTreeNodeModel wtn = parameter as WorkspaceTreeNodeModel;

            if (wtn == null)
            {
                return;
            }

            if (wtn.Target == null)
            {
                return;
            }

            // Rechecked because Execute can be called without a prior CanExecute. Only then is the
            // question shown, with the node's Text placed into the prompt, and only a Yes answer
            // forwards the same parameter to the wrapped command.
            if (CanExecute(parameter)==false)
                return;

            
            if (MessagePanel.ShowQuestionMessagePanel(Properties.Resource.Delete, string.Format(Properties.Resource.AreYouSureYouWantToDeleteTheDevice, wtn.Text), System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
            {
                if(removeDeviceCommand!=null)
                    removeDeviceCommand.Execute(parameter);
            }

        }
        #endregion
    } 
}
