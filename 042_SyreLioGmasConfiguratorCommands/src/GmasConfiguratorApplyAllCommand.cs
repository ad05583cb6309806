/*
 * Applies all pending parameter changes through the tool model that is passed as the command
 * parameter.
 */
using SyreLio.GmasConfigurator.ViewModel;
using System;
using System.Windows.Input;

namespace SyreLio.GmasConfigurator.Commands
{
    public class GmasConfiguratorApplyAllCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            GmasConfiguratorToolModel _toolModel = parameter as GmasConfiguratorToolModel;
            // The command is enabled only for a GmasConfiguratorToolModel whose ParamsModel
            // reports CanApply. Any other argument disables it and makes Execute do nothing.
            return (_toolModel != null && _toolModel.ParamsModel.CanApply);
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
			GmasConfiguratorToolModel _toolModel = parameter as GmasConfiguratorToolModel;

		    if (_toolModel != null)
            {
                _toolModel.ApplyAll();
            }
        }
    }
}
