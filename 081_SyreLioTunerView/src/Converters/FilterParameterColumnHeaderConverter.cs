namespace SyreLio.Tuner.View.Converters
{
  using SyreLio.Tuner.A.AB;
  using System;
  using System.Windows;
  using System.Windows.Data;

  /// <summary>
  /// Filter parameter column header converter.
  /// </summary>
  public class FilterParameterColumnHeaderConverter : IValueConverter
  {
    /// <summary>
    /// Converts a value. 
    /// </summary>
    /// <param name="value">The type of value.</param>
    /// <param name="targetType">The target type.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // Empty string is the header for anything unmatched: a null or unset value, a value that is
      // not a FilterType, a missing parameter, or FilterType.None.
      string returnValue = string.Empty;
      FilterType filterType = FilterType.None;
      char parameterChar = ' ';

      if (value != DependencyProperty.UnsetValue && value != null && parameter != null && value is FilterType)
      {
        filterType = (FilterType)value;
        // Only the first character of the parameter picks the column, so "1" and "12" give the
        // same header.
        parameterChar = parameter.ToString()[0];

        // The headers per type must stay in step with IsFilterParameterColumnVisibleConverter,
        // which shows columns '1' to '2', '1' to '3' or '1' to '4' depending on the type.
        switch (filterType)
        {
          // Notch and Lead share two headers, and every parameter other than '1' gives the second
          // one.
          case FilterType.Notch:
          case FilterType.Lead:
            if (parameterChar == '1')
            {
              returnValue = Properties.Resources.CenterFrequency;
            }
            else
            {
              returnValue = Properties.Resources.AdditionalPhase;
            }

            break;

          // Only '1' and '2' are matched here; any other character, not just '3', gives the third
          // header.
          case FilterType.DualPole:
          case FilterType.Resonance:
            if (parameterChar == '1')
            {
              returnValue = Properties.Resources.CenterFrequency;
            }
            else if (parameterChar == '2')
            {
              returnValue = Properties.Resources.QualityFactor;
            }
            else
            {
              returnValue = Properties.Resources.MaximalAttenuation;
            }

            break;

          case FilterType.LowPass:
            if (parameterChar == '1')
            {
              returnValue = Properties.Resources.NaturalFrequency;
            }
            else
            {
              returnValue = Properties.Resources.DampingFactor;
            }
            break;

          // Four headers, and any character other than '1' to '3' gives the denominator damping
          // factor header.
          case FilterType.NotchBandstop:
            if (parameterChar == '1')
            {
              returnValue = Properties.Resources.NumeratorFrequency;
            }
            else if (parameterChar == '2')
            {
              returnValue = Properties.Resources.NumeratorDampingFactor;
            }
            else if (parameterChar == '3')
            {
              returnValue = Properties.Resources.DenominatorFrequency;
            }
            else
            {
              returnValue = Properties.Resources.DenominatorDampingFactor;
            }

            break;
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Converts a value. 
    /// </summary>
    /// <param name="value">The type of value.</param>
    /// <param name="targetType">The target type.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
    /// <exception cref="System.NotSupportedException">Always thrown.</exception>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
