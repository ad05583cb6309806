/*
 * Writes the selected target's settings back to its current file path, with no dialog, no prompt
 * and no check for unsaved changes. It does nothing when there is no view model or no selected
 * target. The save result is ignored, and no exception is caught here.
 */
using System;
using System.Windows.Input;
using SyreLio.AutomatedIdentification.Model;

namespace SyreLio.AutomatedIdentification.ViewModel.Commands
{
    public class AutomatedIdentificationSaveOnExitCommand : ICommand
    {
        public bool CanExecute(object parameter)
        {
            return true;
        }

        public event EventHandler CanExecuteChanged;

        public void Execute(object parameter)
        {
            AutomatedIdentificationToolViewModel viewModel = parameter as AutomatedIdentificationToolViewModel;

            if (viewModel != null)
            {
                if (viewModel.SelectedTargetVM == null)
                {
                    return;
                }
                AutomatedIdentificationCommandUtils.SaveSettingsFile(viewModel, viewModel.SelectedTargetVM.SettingsFilePathModel.FullPath);
            }
        }
    }
}
