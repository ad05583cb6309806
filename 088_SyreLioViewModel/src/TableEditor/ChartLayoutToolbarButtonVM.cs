/*
 * Keeps a chart-layout toolbar button's icon in step with the recorder model's column count. When
 * a ChangeChartViewCommand is assigned, the button subscribes to that command's ToolModelChanged
 * event. On each such event it detaches from the previous recorder model, picks up the new
 * TableEditorToolViewModel, sets the icon once, and then listens for ColumnsCount changes.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using SyreLio.View.Model.Toolbar;
using SyreLio.Tools.Model;

namespace SyreLio.View.Model.TableEditor
{
    /// <summary>
    /// Guides the changing of the Chart Icon based on the ColumnCount property of the Chart 
    /// </summary>
    public class ChartLayoutToolbarButtonVM : ToolbarButtonVM
    {
        private TableEditorToolViewModel _toolModel;
        
        protected override void OnCommandChanged()
        {
            base.OnCommandChanged();

            var chartCommand = Command as ChangeChartViewCommand;

            if (chartCommand != null)
            {
                // Only the Command setter calls this hook, and by then Command already returns the
                // new command.
                chartCommand.ToolModelChanged += Command_ToolModelChanged;
            }
        }

        private void Command_ToolModelChanged(object sender, System.EventArgs e)
        {
            if (_toolModel != null && _toolModel.RecorderModel != null)
            {
                // Unsubscribing first stops a replaced recorder model from still changing this
                // button's icon.
                _toolModel.RecorderModel.PropertyChanged -= RecorderModel_PropertyChanged;
            }

            var chartCommand = Command as ChangeChartViewCommand;
            _toolModel = chartCommand.ToolModel as TableEditorToolViewModel;
            if (_toolModel != null)
            {
                SetChartLayoutIcon();
                _toolModel.RecorderModel.PropertyChanged += RecorderModel_PropertyChanged;
            }
        }

        private void RecorderModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            switch (e.PropertyName)
            {
                case "ColumnsCount":
                    SetChartLayoutIcon();
                    break;
            }
        }

        private void SetChartLayoutIcon()
        {
            // A count of exactly 1 selects one icon, and every other count, including 0, selects
            // the other.
            if (_toolModel.RecorderModel.ColumnsCount == 1)
            {
                IconPath = "Resources\\double_screen2.png";
            }
            else
            {
                IconPath = "Resources\\double_screen1.png";
            }
        }
    }
}
