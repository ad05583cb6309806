using System;
using Microsoft.Win32;
using System.Windows.Input;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Asks for a file and saves there the points of the last verification in the error mapping
    /// tool passed as the parameter and the error left at each.
    /// </summary>
    public class VerificationSaveTablePointsCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null || toolModel.Model.VerificationEditingModel == null)
                return;

            var dialog = new SaveFileDialog();
            dialog.Filter = "*.txt|*.txt";
            dialog.DefaultExt = ".txt";
            dialog.InitialDirectory = FileMappingSaveAsCommand.GetMappingFolder();
            if (dialog.ShowDialog() == true)
            {
                toolModel.SaveVerificationPoints(dialog.FileName);
            }
        }
    }
}
