/*
 * Converts between a list of FrequencyItems plus a selected item and that item's Index as text.
 * Convert stores the list and the item in instance fields, which ConvertBack then uses to turn an
 * edited index back into an item. ConvertBack therefore relies on a prior Convert on the same
 * instance, and one instance shared by several bindings shares those fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Data;
using SyreLio.Tuner.Model.Velocity_Position;

namespace SyreLio.Tuner.View.Converters
{
    public class FrequencyItemToIndexConverter : IMultiValueConverter
    {
        private List<FrequencyItem> itemsSource;
        private FrequencyItem originalItem;
        public object Convert(object[] values, Type targetType, object parameter,
                                                System.Globalization.CultureInfo culture)
        {
            // If either input is missing, the int -1 is returned instead of index text.
            if (values[0] == null || values[1] == null)
                return -1;
            itemsSource = values[0] as List<FrequencyItem>;
            originalItem = values[1] as FrequencyItem;
            // The index is returned as a string, matching the text that ConvertBack parses.
            return originalItem.Index.ToString();

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            FrequencyItem item = originalItem;
            int index;

            if (Int32.TryParse(value.ToString(), out index))
            {
                // An index that matches no item keeps the previously selected one, for example
                // typing 7 when no Index is 7 leaves the selection as it was.
                item = itemsSource.Where(x => x.Index == index).DefaultIfEmpty(originalItem).FirstOrDefault();
                originalItem = item;
            }



            // The stored list is passed back unchanged with the chosen item, in the same order as
            // the binding's two sources.
            object[] retVal = {
                  itemsSource,
                  item
               };
            return retVal;
        }
    }
}
