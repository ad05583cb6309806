/*
 * Raises the tool model's edit-init-user event, but only when the parameter is an
 * EtherCATConfigToolModel that has a selected slave. Otherwise the command returns without effect.
 */
using SyreLio.EtherCATConfig.Model;
using System;
using System.Windows.Input;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class EditInitUserCommand : ICommand
    {

        public bool CanExecute(object parameter)
        {
            return true;
        }
        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            EtherCATConfigToolModel etherCATToolModel = parameter as EtherCATConfigToolModel;

            if (etherCATToolModel == null || etherCATToolModel.SelectedSlaveConfig == null)
                return;

            etherCATToolModel.InvokeEditInitUserCommandEvent();
        }
    }
}
