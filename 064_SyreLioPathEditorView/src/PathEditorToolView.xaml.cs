using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.TableEditor;
using SyreLio.Core.Model;
using SyreLio.PathEditor.Model;
using SyreLio.PathEditor.ViewModel;
using SyreLio.Tools.Model;
using SyreLio.View.Tools;

namespace SyreLio.PathEditor.View
{
    /// <summary>
    /// Interaction logic for PathEditorToolView.xaml: the path editor's tool view. The tool model
    /// is its own view model and the view's DataContext.
    /// </summary>
    public partial class PathEditorToolView : UserControl, IToolView, IHelpService
    {
        private PathEditorToolViewModel _toolModel;

        public PathEditorToolView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A model of another type leaves the view with none. The simulation's run and stop
        /// commands are shared, so they are given the tool this view shows.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                _toolModel = value as PathEditorToolViewModel;
                DataContext = _toolModel;

                if (_toolModel != null && _toolModel.PathSimulationViewModel != null)
                {
                    var run = _toolModel.PathSimulationViewModel.SimulationRunCommand as ICommandWithToolModel;
                    if (run != null)
                    {
                        run.ToolModel = _toolModel;
                    }
                    var stop = _toolModel.PathSimulationViewModel.SimulationStopCommand as ICommandWithToolModel;
                    if (stop != null)
                    {
                        stop.ToolModel = _toolModel;
                    }
                }
            }
        }

        /// <summary>
        /// The sheet the user picks is shown; a list emptied or refilled by the model changes
        /// nothing.
        /// </summary>
        private void SheetsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sheet = sheetsList.SelectedItem as TableEditingBaseModel;
            if (_toolModel != null && _toolModel.Model != null && sheet != null && sheet != _toolModel.Model.SelectedTable)
            {
                _toolModel.Model.SelectedTable = sheet;
            }
        }

        /// <summary>
        /// The selected sheet closes once the tool has offered to save it (its closing command may
        /// cancel); the first sheet left is then shown.
        /// </summary>
        private void CloseSheetButton_Click(object sender, RoutedEventArgs e)
        {
            var sheet = sheetsList.SelectedItem as TableEditingBaseModel;
            if (_toolModel == null || sheet == null)
            {
                return;
            }

            var closing = new ClosingSheetsEventArgs(new[] { sheet });
            _toolModel.OnClosingTablesCommand.Execute(closing);
            if (!closing.Cancel)
            {
                _toolModel.Model.TablesList.Remove(sheet);
                _toolModel.Model.SelectedTable = _toolModel.Model.TablesList.FirstOrDefault();
            }
        }

        /// <summary>
        /// The row commands (insert, delete, cut, copy) act on the tool's selected rows, which
        /// follow the rows selected in the sheet.
        /// </summary>
        private void RowsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = (DataGrid)sender;
            if (_toolModel == null || e.OriginalSource != grid)
            {
                return;
            }

            _toolModel.SelectedRows.Clear();
            foreach (TableRowModel row in grid.SelectedItems)
            {
                _toolModel.SelectedRows.Add(row);
            }
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }
}
