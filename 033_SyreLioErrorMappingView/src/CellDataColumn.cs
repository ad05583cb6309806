using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreLio.ErrorMapping.View
{
    /// <summary>
    /// Grid column for one point of each row of a two dimensional table: DataContextBinding picks
    /// the row's CellData (for example "[2]"), which becomes the DataContext of the cell's
    /// element. Without a cell template the cell shows the point's Value, and edits it in a text
    /// box.
    /// </summary>
    public class CellDataColumn : DataGridTemplateColumn
    {
        /// <summary>
        /// Binding from the row to the point the column shows; null until set.
        /// </summary>
        public Binding DataContextBinding { get; set; }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement element = CellTemplate != null
                ? base.GenerateElement(cell, dataItem)
                : CreateValueElement(new TextBlock(), TextBlock.TextProperty);
            return BindDataContext(element);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            FrameworkElement element = CellEditingTemplate != null || CellTemplate != null
                ? base.GenerateEditingElement(cell, dataItem)
                : CreateValueElement(new TextBox(), TextBox.TextProperty);
            return BindDataContext(element);
        }

        private static FrameworkElement CreateValueElement(FrameworkElement element, DependencyProperty valueProperty)
        {
            element.SetBinding(valueProperty, new Binding("Value") { UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
            return element;
        }

        private FrameworkElement BindDataContext(FrameworkElement element)
        {
            if (element != null && DataContextBinding != null)
            {
                element.SetBinding(FrameworkElement.DataContextProperty, DataContextBinding);
            }
            return element;
        }
    }
}
