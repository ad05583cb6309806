using System;
using System.Windows.Input;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Adds a point at the end of the columns (X positions) of the GMAS table of two or three
    /// dimensions edited in the error mapping tool passed as the parameter. The points are rebuilt
    /// from the new parameters and keep their values. Drive and one dimensional tables have no
    /// columns.
    /// </summary>
    public class TableAddColumnCommand : ICommand
    {
        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter)
        {
            return parameter is ErrorMapingToolViewModel;
        }

        public void Execute(object parameter)
        {
            var toolModel = parameter as ErrorMapingToolViewModel;
            if (toolModel == null || toolModel.Model == null)
                return;

            var gmas = toolModel.Model.EditingModelSelected as GMASErrorTableModel;
            if (gmas != null && gmas.ErrorTableModel.Count > 1)
            {
                gmas.ErrorTableModel[0].NumberOfPoint++;
            }
        }
    }
}
