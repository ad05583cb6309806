/*
 * Returns the element of the list in values[0] at the index given by values[1]. If either input is
 * null, or the index is outside the list, the result is null.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    class IndexToItemInListConverter : IMultiValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // A null in any input, including extra values, gives null.
            if (values.Any(v => v == null))
            {
                return null;
            }

            IList listItems = (values[0]) as IList;
            int index = 0;
            // An index that cannot be parsed is set to 0, so it selects the first item instead of
            // returning null.
            int.TryParse(values[1].ToString(), out index);
            // Negative indexes and indexes at or past Count return null rather than throwing.
            if (listItems != null && index >= 0 && listItems.Count > index)
            {
                return listItems[index];
            }

            return null;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
