/*
 * An inverted boolean-to-visibility converter: true gives Collapsed, while false, null and any
 * non-bool value give Visible.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.View.Tools.Drive.Converters {

  public class BooleanToVisibilityConverter : IValueConverter {
	
	public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
	  if (value == null)
		return Visibility.Visible;

	  if (value is bool) {
		var val = Boolean.Parse(value.ToString());
		if (val)
		  return Visibility.Collapsed;
		else
		  return Visibility.Visible;
	  }

	  return Visibility.Visible;
	}

	public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
	  // Throws, so it works only with one-way bindings.
	  throw new NotImplementedException();
	}
  }
}
