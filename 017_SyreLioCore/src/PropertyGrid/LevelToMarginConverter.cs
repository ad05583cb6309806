/*
 * Converts an int tree level into a left margin of (level − 1) × 10, so levels 0 and 1 both get no
 * indent.
 */
using System;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
	public class LevelToMarginConverter : IValueConverter
	{
		/// <summary>
		/// Const for indentation size
		/// </summary>
		private const double IndentSize = 10.0;

		#region IValueConverter Members

		public object Convert(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
		{
			double indent = 0;
			int value = (int)o;
			if (value > 1)
			{
				// Level 3 gives (3 − 1) × 10 = 20.
				indent = (value - 1) * IndentSize;
			}
			return new System.Windows.Thickness(indent, 0, 0, 0);
		}

		public object ConvertBack(object o, Type type, object parameter, System.Globalization.CultureInfo culture)
		{
			// This conversion only runs one way; converting back throws.
			throw new System.NotSupportedException();
		}

		#endregion
	}
}
