#region usings
using System;
using System.Windows;
using System.Windows.Data;
using SyreLio.View.Model.Properties;

#endregion

namespace SyreLio.View.Model
{
    /// <summary>
    /// Convert Boolean to visibility - visible/collapsed/hidden
    /// </summary>
    public class BoolToVisibilityConverter : IValueConverter
    {
        #region methods

        /// <summary>
        /// Method to convert boolean value to visibility 
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">language culture</param>
        /// <returns>object</returns>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            var val = (bool)value;

            // Only a Collapsed parameter inverts the result. Null, Visible and Hidden parameters
            // leave it unchanged.
            if (IsVisibilityInverted(parameter))
            {
                val = !val;
            }

            // The output is always Visible or Collapsed. A Hidden parameter never makes the
            // element Hidden.
            return val ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Method to convert visibility back to boolean value
        /// </summary>
        /// <param name="value">value to convert</param>
        /// <param name="targetType">target type</param>
        /// <param name="parameter">parameter</param>
        /// <param name="culture">language culture</param>
        /// <returns>boolean</returns>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Hidden and Collapsed both count as not visible before the inversion.
            bool visible = (Visibility)value == Visibility.Visible;

            if (IsVisibilityInverted(parameter))
            {
                visible = !visible;
            }

            return visible;
        }

        /// <summary>
        /// Method to return visibility type - visible/hidden/collapsed
        /// </summary>
        /// <param name="parameter">object - visibility parameters</param>
        /// <returns>visibility</returns>
        private static Visibility GetVisibilityMode(object parameter)
        {
            // With no parameter the mode stays Visible, so nothing is inverted.
            var visibilityMode = Visibility.Visible;

            if (parameter != null)
            {
                // A Visibility parameter is used directly. Any other type is parsed from its
                // ToString text, ignoring case.
                if (parameter is Visibility)
                {
                    visibilityMode = (Visibility)parameter;
                }
                else
                {
                    try
                    {
                        string parameterString = parameter.ToString();
                        // Enum.Parse also accepts names in any case and numeric text, e.g.
                        // "collapsed" or "2" both give Collapsed.
                        visibilityMode = (Visibility)Enum.Parse(typeof(Visibility), parameterString, true);
                    }
                    catch (FormatException ex)
                    {
                        // Keeps the parse error as the inner exception under the localized
                        // message.
                        throw new FormatException(Resources.BoolToVisibilityConverter_InvalidVisibility, ex);
                    }
                }
            }

            return visibilityMode;
        }

        /// <summary>
        /// Method to determine whether visibility is inverted
        /// </summary>
        /// <param name="parameter">object parameter</param>
        /// <returns>boolean</returns>
        static bool IsVisibilityInverted(object parameter)
        {
            return GetVisibilityMode(parameter) == Visibility.Collapsed;
        }
        #endregion
    }
}
