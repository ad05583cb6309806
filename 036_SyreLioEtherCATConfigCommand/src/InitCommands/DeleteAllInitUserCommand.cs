/*
 * Removes every user init command of the selected slave, then notifies through the tool model;
 * with no model or no selected slave nothing changes.
 */
using System;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class DeleteAllInitUserCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;
        public void Execute(object parameter)
        {
            var toolModel = parameter as EtherCATConfigToolModel;

            if (toolModel != null && toolModel.SelectedSlaveConfig != null)
            {
                // The list is cleared before the event is raised, so handlers already see it
                // empty.
                toolModel.SelectedSlaveConfig.SlaveMailbox.InitCmdsListUser.Clear();
                toolModel.InvokeDeleteAllInitUserCommandEvent();
            }
        }
    }
}
