using System;
using System.Windows.Input;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Swaps the X and Y dimensions of the GMAS table of two or three dimensions edited in the
    /// error mapping tool passed as the parameter: the two dimension tables change places and
    /// each value moves from (x, y) to (y, x). Drive and one dimensional tables are left as they
    /// are.
    /// </summary>
    public class TableTransposeCommand : ICommand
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
            if (gmas == null || gmas.ErrorTableModel.Count < 2)
                return;

            Dimension3 old = gmas.Table3Dimension;
            gmas.ErrorTableModel.Move(1, 0);

            gmas.UnregisterTableValuesChanges();
            Dimension3 transposed = ErrorMappingUtility.CreateGmasTable(gmas, null);
            if (old != null && transposed != null)
            {
                for (int z = 0; z < transposed.Count && z < old.Count; z++)
                {
                    for (int y = 0; y < transposed[z].Count; y++)
                    {
                        for (int x = 0; x < transposed[z][y].Count; x++)
                        {
                            if (x < old[z].Count && y < old[z][x].Count)
                            {
                                transposed[z][y][x].Value = old[z][x][y].Value;
                            }
                        }
                    }
                }
            }
            gmas.Table3Dimension = transposed;
            gmas.RegisterTableValuesChanges();
            gmas.UpdateChangedParamsAndIsChanged(true, true);
        }
    }
}
