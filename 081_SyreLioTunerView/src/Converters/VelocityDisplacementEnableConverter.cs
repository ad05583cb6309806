namespace SyreLio.Tuner.View.Converters
{
  using SyreLio.Tuner.Model.Velocity_Position;
  using System;
  using System.Linq;
  using System.Windows.Data;

  /// <summary>
  /// The velocity displacement enable converter class.
  /// </summary>
  public class VelocityDisplacementEnableConverter : IValueConverter
  {
    /// <summary>
    /// Converts a value when passing from source to target.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">The type to convert to.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>
    /// A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      // False also when the value is not a ControllerMode or the parameter is null.
      bool returnValue = false;

      if (value != null && value is ControllerMode && parameter != null)
      {
        // The parameter is a semicolon-separated list, so "Position;Velocity" enables the control
        // in both modes. Matching is exact and case-sensitive, and spaces are kept, so "Position;
        // Velocity" matches only Position.
        string[] parameters = parameter.ToString().Split(';');

        // Any controller mode other than these two motion-control modes gives false.
        switch ((ControllerMode)value)
        {
          case ControllerMode.PositionCloseLoopController:
            if (parameters.Contains("Position"))
            {
              returnValue = true;
            }

            break;
          case ControllerMode.VelocityCloseLoopController:
            if (parameters.Contains("Velocity"))
            {
              returnValue = true;
            }

            break;
        }
      }

      return returnValue;
    }

    /// <summary>
    /// Converts a value when passing back to the source, this method should not be used in this case.
    /// </summary>
    /// <param name="value">The value to convert.</param>
    /// <param name="targetType">The type of the target value.</param>
    /// <param name="parameter">The converter parameter to use.</param>
    /// <param name="culture">The culture to use in the converter.</param>
    /// <returns>
    /// A converted value. If the method returns null, the valid null value is used.
    /// </returns>
    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
