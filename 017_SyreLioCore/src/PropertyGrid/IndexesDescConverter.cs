using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
    /// <summary>
    /// Values are the element index, a flag to show descriptions, and the index-to-text map. It
    /// gives "[2]" by default, or "[2] - text" when the flag is set and the map has an entry for
    /// the index.
    /// </summary>
    public class IndexesDescConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            int index = (int)values[0];

            string retVal = string.Format("[{0}]", index);

            // Falls back to the plain index when either binding has not resolved yet.
            if (values[1] == DependencyProperty.UnsetValue || values[2] == DependencyProperty.UnsetValue)
            {
                return retVal;
            }

            bool showIndexDescription = (bool)values[1];
            Dictionary<int, string> indexDescriptions = values[2] as Dictionary<int, string>;

            string description;
            if (showIndexDescription && indexDescriptions != null && indexDescriptions.Count > 0 && indexDescriptions.TryGetValue(index, out description))
            {
                // An index with no entry in the map keeps the plain form.
                retVal = string.Format("[{0}] - {1}", index, description);
            }

            return retVal;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
