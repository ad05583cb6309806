namespace SyreLio.EtherCATDiagnostics.View
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Windows.Data;
    using DraleLix.GMAS.MMCLibDotNET;
    using SyreLio.Target.Model;

    /// <summary>
    /// The PhysicalInterface to Exponent Text Box Type Converter.
    /// </summary>
    /// <seealso cref="IValueConverter" />
    public class PITtoExponentTextBoxTypeConverter : IValueConverter
    {
        #region Public methods

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>A converted value. If the method returns null, the valid null value is used.</returns>
        [SuppressMessage("Microsoft.Blocker", "Rule: (Global) StyleCop - SA1642 - XML Used for...Conversion. Controlled development. Dependency Code Change Impact Analysis", Justification = "Y - 20152606 - XML Conversion. Controlled development. Dependency Code Change Impact Analysis")]
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Maps a process-data variable to a type name for display. Any other input, including
            // null, falls through to "double" at the end of the method.
            if (value is VariableGallerexPIEx)
            {
                var ioObject = value as VariableGallerexPIEx;
                int size;
                // The parse result is ignored. A missing or non-numeric BitSize leaves size at 0,
                // which the unsigned case below reads as "byte".
                int.TryParse(ioObject.BitSize, out size);
                // A variable either has a regular type or, when VarType is NONE, a 64-bit type in
                // LargeVarType, so only one of the two enums is consulted.
                if (ioObject.VarType != VAR_TYPE.EMC_VAR_TYPE_NONE)
                {
                    switch (ioObject.VarType)
                    {
                        case VAR_TYPE.EMC_VAR_TYPE_UNSIGNED:
                            // A single unsigned bit shows as bool. Widths from 0 to 8 show as
                            // byte, and wider unsigned values break out to the "double" default.
                            if (size == 1)
                            {
                                return "bool";
                            }

                            if (size <= 8)
                            {
                                return "byte";
                            }

                            break;
                        case VAR_TYPE.EMC_VAR_TYPE_INTEGER:
                            return "sbyte";

                        case VAR_TYPE.EMC_VAR_TYPE_INTEGER16:
                            return "int16";

                        case VAR_TYPE.EMC_VAR_TYPE_UNSIGNED16:
                            return "uint16";

                        case VAR_TYPE.EMC_VAR_TYPE_INTEGER32:
                            return "int";

                        case VAR_TYPE.EMC_VAR_TYPE_UNSIGNED32:
                            return "uint";

                        case VAR_TYPE.EMC_VAR_TYPE_REAL32:
                            return "float";
                    }
                }
                else
                {
                    // Any large type not listed here also ends at the "double" default.
                    switch (ioObject.LargeVarType)
                    {
                        case LARGE_VAR_TYPE.EMC_LVAR_TYPE_REAL64:
                            return "double";
                        case LARGE_VAR_TYPE.EMC_LVAR_TYPE_UNSIGNED64:
                            return "uint64";
                        case LARGE_VAR_TYPE.EMC_LVAR_TYPE_INTEGER64:
                            return "int64";
                    }
                }
            }

            // This is the common fallback for unknown types, wide unsigned values and non-variable
            // inputs.
            return "double";
        }

        /// <summary>
        /// The not implemented method.
        /// </summary>
        /// <param name="value">The value.</param>
        /// <param name="targetType">Type of the target.</param>
        /// <param name="parameter">The parameter.</param>
        /// <param name="culture">The culture.</param>
        /// <exception cref="NotImplementedException">
        /// </exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The type name is display-only, so a binding using this converter must be one-way.
            throw new NotImplementedException();
        }

        #endregion
    }
}
