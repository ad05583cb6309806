namespace SyreLio.GmasIEC61131Programming.Model
{
    #region using directives

    using System;
    using System.Globalization;
    using System.Linq;
    using System.Windows.Data;

    #endregion

    /// <summary>
    /// this class intend to create tooltip for the profile combobox
    /// </summary>
    public class ProfileToolTipConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Convert values to object
        /// </summary>
        /// <param name="values">
        /// Profile values
        /// </param>
        /// <param name="targetType">
        /// Target type
        /// </param>
        /// <param name="parameter">
        /// Parameters
        /// </param>
        /// <param name="culture">
        /// Culture
        /// </param>
        /// <returns>
        /// Profile values
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

            // converting value
            var profile = values[0] as Profile;

            if (profile == null)
            {
                return string.Empty;
            }

            // With no fields, the tooltip is just the name followed by "Fields:".
            var toolTip = $"{profile.Name}, Fields:";

            if (profile.Fields == null)
            {
                return toolTip;
            }

            // Each field adds " Name - firstDescription; ", with an empty description when
            // FieldDescription has no element.
            return profile.Fields.Aggregate(
                toolTip,
                (current, @field) => current + " " + @field.Value.Name + " - " + @field.Value.FieldDescription.FirstOrDefault() + "; ");

        }

        /// <summary>
        /// ConvertBack function
        /// </summary>
        /// <param name="value">
        /// Value
        /// </param>
        /// <param name="targetTypes">
        /// Target types
        /// </param>
        /// <param name="parameter">
        /// Parameter
        /// </param>
        /// <param name="culture">
        /// Culture
        /// </param>
        /// <returns>
        /// Values
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion runs one way only; bindings must not write back.
            return null;
        }

        #endregion
    }
}
