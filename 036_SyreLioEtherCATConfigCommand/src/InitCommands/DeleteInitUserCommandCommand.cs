/*
 * When the parameter is an EtherCATConfigToolModel with a selected slave configuration, asks it to
 * raise its delete-init-user-command event; the command itself removes nothing from any list.
 */
using System;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class DeleteInitUserCommandCommand : ICommand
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
                toolModel.InvokeDeleteInitUserCommandEvent();
            }
        }
    }
}
