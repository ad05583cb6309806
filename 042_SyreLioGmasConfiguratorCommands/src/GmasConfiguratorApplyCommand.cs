/*
 * Exposes the tool model's Apply as a WPF command. It is enabled only when the parameter is a
 * GmasConfiguratorToolModel whose ParamsModel reports CanApply. For any other parameter, Execute
 * does nothing.
 */
using System;
using System.Windows.Input;
using SyreLio.GmasConfigurator.ViewModel;

namespace SyreLio.GmasConfigurator.Commands
{
    public class GmasConfiguratorApplyCommand : ICommand
    {
        #region ICommand Members

        public bool CanExecute(object parameter)
        {
            GmasConfiguratorToolModel toolModel = parameter as GmasConfiguratorToolModel;
            return toolModel != null && toolModel.ParamsModel.CanApply;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            GmasConfiguratorToolModel toolModel = parameter as GmasConfiguratorToolModel;
            if (toolModel != null)
            {
                toolModel.Apply();
            }
        }

        #endregion
    }
}
