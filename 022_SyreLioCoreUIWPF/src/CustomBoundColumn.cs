using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Interfaces;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Grid column whose cells show the row's Values entry for the column's Header: the cell
    /// content is that DoubleValue, drawn by CellTemplate (CellEditingTemplate while editing).
    /// Rows must implement IDynamicValues; a row without an entry gets one holding DefaultValue.
    /// </summary>
    public class CustomBoundColumn : DataGridTemplateColumn
    {
        public static readonly DependencyProperty DefaultValueProperty =
            DependencyProperty.Register("DefaultValue", typeof(double?), typeof(CustomBoundColumn), new PropertyMetadata(null));

        public double? DefaultValue
        {
            get { return (double?)GetValue(DefaultValueProperty); }
            set { SetValue(DefaultValueProperty, value); }
        }

        protected override FrameworkElement GenerateElement(DataGridCell cell, object dataItem)
        {
            return CreatePresenter(dataItem, CellTemplate);
        }

        protected override FrameworkElement GenerateEditingElement(DataGridCell cell, object dataItem)
        {
            return CreatePresenter(dataItem, CellEditingTemplate ?? CellTemplate);
        }

        private ContentPresenter CreatePresenter(object dataItem, DataTemplate template)
        {
            return new ContentPresenter { Content = GetCellValue(dataItem), ContentTemplate = template };
        }

        private DoubleValue GetCellValue(object dataItem)
        {
            var row = dataItem as IDynamicValues;
            if (row == null || row.Values == null || Header == null)
            {
                return null;
            }

            DoubleValue value;
            if (!row.Values.TryGetValue(Header, out value))
            {
                value = new DoubleValue(DefaultValue);
                row.Values[Header] = value;
            }

            return value;
        }
    }
}
