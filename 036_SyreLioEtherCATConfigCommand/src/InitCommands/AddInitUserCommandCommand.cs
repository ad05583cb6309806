/*
 * When executed with an EtherCATConfigToolModel that has a selected slave configuration, asks the
 * model to raise its add-init-user-command event; otherwise nothing happens, and no list is
 * changed here.
 */
using System;
using System.Windows.Input;
using SyreLio.EtherCATConfig.Model;

namespace SyreLio.EtherCATConfig.Command.InitCommands
{
    public class AddInitUserCommandCommand : ICommand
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
                toolModel.InvokeAddInitUserCommandEvent();
            }
        }
    }
}
