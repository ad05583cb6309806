using System.Linq;
using System.Windows.Controls;
using SyreLio.Core.Model;
using SyreLio.ECAMTableEditor.Model;
using SyreLio.ECAMTableEditor.Model.Data.DataModels;
using SyreLio.ECAMTableEditor.ViewModel;
using SyreLio.Tools.Model;
using SyreLio.View.Tools;

namespace SyreLio.ECAMTableEditor.View
{
    /// <summary>
    /// Interaction logic for ECAMTableEditorToolView.xaml: the cam table editor's tool view. The
    /// tool model is its own view model and the view's DataContext.
    /// </summary>
    public partial class ECAMTableEditorToolView : UserControl, IToolView, IHelpService
    {
        private ECAMTableEditorViewModel _toolModel;

        public ECAMTableEditorToolView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// A model of another type leaves the view with none.
        /// </summary>
        public IToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                _toolModel = value as ECAMTableEditorViewModel;
                DataContext = _toolModel;
            }
        }

        /// <summary>
        /// The sheet the user picks becomes the current one; a list emptied or refilled by the
        /// model changes nothing.
        /// </summary>
        private void SheetsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var sheet = sheetsList.SelectedItem as ECAMMultiTablesModel;
            if (_toolModel != null && sheet != null && sheet != _toolModel.Model.CurrentSheetModel)
            {
                _toolModel.Model.CurrentSheetModel = sheet;
            }
        }

        private void TablesList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var table = tablesList.SelectedItem as ECAMTableModel;
            var sheet = _toolModel != null ? _toolModel.Model.CurrentSheetModel : null;
            if (sheet != null && table != null && table != sheet.SelectedTable)
            {
                sheet.SelectedTable = table;
            }
        }

        /// <summary>
        /// The row commands (insert, delete, cut, copy) act on the table's selected rows: a drive
        /// table's raw rows in its raw view, which the raw grid shows.
        /// </summary>
        private void PointsGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            var grid = (DataGrid)sender;
            var sheet = _toolModel != null ? _toolModel.Model.CurrentSheetModel : null;
            if (e.OriginalSource != grid || sheet == null || sheet.SelectedTable == null)
            {
                return;
            }

            var driveTable = sheet.SelectedTable as DriveECAMTableModel;
            IECAMDataModel rows = grid == rawPointsGrid && driveTable != null ? driveTable.RawDataModel : sheet.SelectedTable.DataModel;
            rows.SelectedIndex = grid.SelectedIndex;
            rows.SelectedItems = grid.SelectedItems.Cast<object>().ToArray();
        }

        public string HelpKey
        {
            get { return ToolModel.HelpKey; }
        }
    }
}
