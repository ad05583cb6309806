namespace SyreLio.GmasIEC61131Programming.Model
{
    #region using directives

    using System;
    using System.Globalization;
    using System.Windows.Data;

    #endregion

    /// <summary>
    /// Class intend to create tooltip for the variable combobox
    /// </summary>
    public class ProfileVariableToolTipConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        /// <summary>
        /// Convert values to object
        /// </summary>
        /// <param name="values">
        /// Profile variable values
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
        /// Profile variable values
        /// </returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null || values.Length == 0)
            {
                return string.Empty;
            }

            // converting value
            var variable = values[0] as VariableModel;

            if (variable == null)
            {
                return string.Empty;
            }

            // The result looks like "Speed [INT], Local, Must be embedded, desc". Each optional
            // part is added only when it is present.
            var toolTip = $"{variable.Name} [{variable.TypeName}]";

            if (!string.IsNullOrEmpty(variable.GroupName))
            {
                toolTip = toolTip + ", " + variable.GroupName;
            }

            if (variable.MustBeEmbedded)
            {
                toolTip += ", Must be embedded";
            }

            if (!string.IsNullOrEmpty(variable.Description))
            {
                toolTip = toolTip + ", " + variable.Description;
            }

            return toolTip;
        }

        /// <summary>
        /// ConvertBack is not supported; returns null.
        /// </summary>
        /// <param name="value">
        /// Profile variable value
        /// </param>
        /// <param name="targetTypes">
        /// Target types
        /// </param>
        /// <param name="parameter">
        /// Parameters
        /// </param>
        /// <param name="culture">
        /// Culture
        /// </param>
        /// <returns>
        /// Target types
        /// </returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Conversion runs one way only; bindings must not write back.
            return null;
        }

        #endregion
    }
}
