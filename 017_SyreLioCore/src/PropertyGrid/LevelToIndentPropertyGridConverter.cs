/*
 * Turns values[0] (an int level) and values[1] (a bool) into a left margin of level × 10 when the
 * bool is true, and no margin otherwise.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
	public class LevelToIndentPropertyGridConverter : IMultiValueConverter
	{
		#region Constants

		private const double IndentSize = 10.0;

		#endregion

		#region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
            if((bool)values[1])
            {
                // Level 3 with the flag true gives Thickness(30, 0, 0, 0). A value of the wrong
                // type throws on the cast.
                return new Thickness(((int)values[0]) * IndentSize, 0, 0, 0);
            }
            else
            {
                return new Thickness(0, 0, 0, 0);
            }
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
