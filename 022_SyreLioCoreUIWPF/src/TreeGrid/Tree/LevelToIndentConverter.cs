using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Core.UI.WPF.TreeGrid.Tree
{
    /// <summary>
    /// Turns a node's Level into the left margin that indents its expander: Level times Indent
    /// (16 by default).
    /// </summary>
    public class LevelToIndentConverter : IValueConverter
    {
        public LevelToIndentConverter()
        {
            Indent = 16;
        }

        public double Indent { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int level = value is int ? (int)value : 0;
            return new Thickness(Math.Max(0, level) * Indent, 0, 0, 0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
