/*
 * Formats a Point3D or Vector3D as three comma-joined components with three decimals each for
 * display. Any other value passes through unchanged in both directions.
 */
namespace SyreLio.ErrorMapping.View.Converters.General
{
    using System;
    using System.Globalization;
    using System.Windows.Media.Media3D;
    using System.Windows.Data;

    /// <summary>
    ///     Class represent converting model to view
    /// </summary>
    public class PV3D_converter : IValueConverter
    {
        /// <summary>
        /// Method to convert coordinates 3d vector or 3d point
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="culture">The target culture</param>
        /// <returns>Converted 3d with string formatted to 3 digits after point F3 </returns> 
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A Point3D and a Vector3D are separate struct types, so each needs its own test and
            // unboxing cast, though both use the same format.
            if (value is Point3D)
            {
                Point3D P1 = (Point3D)value;
                // string.Format without a provider formats with the current thread culture and
                // ignores the culture argument. Example: Point3D(1, 2.5, -0.1234) gives
                // "1.000,2.500,-0.123" where the decimal separator is a point.
                string PV3Dstr = string.Format("{0:F3},{1:F3},{2:F3}", P1.X, P1.Y, P1.Z);
                return PV3Dstr;
            } 
            else if (value is Vector3D) 
            {
                Vector3D V1 = (Vector3D)value;
                string PV3Dstr = string.Format("{0:F3},{1:F3},{2:F3}", V1.X, V1.Y, V1.Z);
                return PV3Dstr;
            }
            else
                return value;
        }

        /// <summary>
        /// Converting from view to model
        /// </summary>
        /// <param name="value">The value</param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="culture">The target culture</param>
        /// <returns>The unchanged value</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The formatted string is handed back as it is. It is not parsed back into a point or
            // vector.
            return value;
        }
    }
}
