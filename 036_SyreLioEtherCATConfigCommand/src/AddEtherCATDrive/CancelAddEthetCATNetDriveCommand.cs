/*
 * Implements ICommand with a CanExecute that returns true for any parameter and an Execute that
 * only casts the parameter to AddEthetCATNetDriveModel, changing no state.
 */
namespace SyreLio.EtherCATConfig.Command.AddEtherCATDrive
{
    using System;
    using System.Windows.Input;
    using SyreLio.EtherCATConfig.Model;

    public class CancelAddEthetCATNetDriveCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            AddEthetCATNetDriveModel viewModel = parameter as AddEthetCATNetDriveModel;
        }
    }
}
