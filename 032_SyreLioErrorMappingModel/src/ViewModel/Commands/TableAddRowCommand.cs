using System;
using System.Windows.Input;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Adds a point at the end of the rows of the table edited in the error mapping tool passed
    /// as the parameter: a drive's table, or a one dimensional GMAS table, gets one more point;
    /// a GMAS table of two or three dimensions one more Y position. The points are rebuilt from
    /// the new parameters and keep their values.
    /// </summary>
    public class TableAddRowCommand : ICommand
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

            var drive = toolModel.Model.EditingModelSelected as DriveErrorMappingEditingModel;
            var gmas = toolModel.Model.EditingModelSelected as GMASErrorTableModel;
            if (drive != null)
            {
                drive.ErrorTableModel.NumberOfPoint++;
            }
            else if (gmas != null && gmas.ErrorTableModel.Count > 0)
            {
                int rows = gmas.ErrorTableModel.Count > 1 ? 1 : 0;
                gmas.ErrorTableModel[rows].NumberOfPoint++;
            }
        }
    }
}
