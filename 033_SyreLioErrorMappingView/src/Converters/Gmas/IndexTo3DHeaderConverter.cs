/*
 * Builds the header text for a 3D tab from its item's position in the tab control's source. The
 * first input is the TabControl, whose ItemsSource holds a Dimension3 collection. The second input
 * is the Dimension2 item of this tab. The item's index is used to pick the matching entry in
 * Headers, which is added after a fixed resource prefix. Null is returned whenever the control,
 * the item or its index cannot be found.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.View.Properties;

namespace SyreLio.ErrorMapping.View.Converters.Gmas
{
    /// <summary>
    ///  Class represent index to 3d header converter
    /// </summary>
    public class IndexTo3DHeaderConverter : IMultiValueConverter
    {
        /// <summary>
        /// Method to convert value 
        /// </summary>
        /// <param name="values">values [0] = tab control , [1] = Dimension2(Tab)</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="culture">The target culture</param>
        /// <returns>string of the header</returns> 
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] == DependencyProperty.UnsetValue)
            {
                return null;
            }

            // The as-cast also covers the case of a bound value that is not a TabControl, which
            // returns null rather than throwing.
            var tabControl = values[0] as TabControl;

            if (tabControl == null)
            {
                return null;
            }

            // IndexOf gives -1 when the second input is not a Dimension2, because the as-cast
            // yields null, and also when the item is not in the collection.
            var index = (tabControl.ItemsSource as Dimension3).IndexOf(values[1] as Dimension2);

            if (index == -1)
            {
                return null;
            }

            // Headers is read at the item's position, so it must have at least as many entries as
            // the collection has items. Example: an item at index 1 with Headers ["10", "20"]
            // gives the prefix, then " 20".
            return $"{Resources.Tab3D_Header} {(tabControl.ItemsSource as Dimension3).Headers[index].ToString()}";
        }

        /// <summary>
        /// Converting from view to model not implemented
        /// </summary>
        /// <param name="value">the value</param>
        /// <param name="targetTypes">the type</param>
        /// <param name="parameter">the parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>Not implemented exception</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
