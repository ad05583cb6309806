/*
 * Checks whether a cell's text can be parsed as the type held by a TypeParameter, for use as a WPF
 * binding validation rule. Validate reads the IsHex flag first. When it is set, a leading "0x" is
 * stripped and only Int32 and UInt32 are parsed as hexadecimal. Otherwise the text is parsed as
 * one of several numeric types, with a sign, decimal point and exponent allowed. Object accepts
 * anything, and any type not listed fails.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.View.Tools.ParameterExplorer.ValidationRules
{
    /// <summary>
    /// Validate reads ParameterType and its properties without a null check, so it must be assigned
    /// before validation runs.
    /// </summary>
    public class TypeValidationRules : ValidationRule
    {
        /// <summary>
        /// Gets and sets the parameter that hold the unit types
        /// </summary>
        public TypeParameter ParameterType { get; set; }

        #region Public Methods
        /// <summary>
        /// Validates cell value according to cell's unit type
        /// </summary>
        /// <param name="value"> value of related cell</param>
        /// <param name="cultureInfo">local user dependent culture</param>
        /// <returns>true if value belongs to type, otherwise false</returns>
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            // Stays false for any PropertyType not matched below, and for a null value in hex
            // mode.
            bool result = false;

            // Check whether the value is given in hex format
            if (ParameterType.IsHex)
            {
                // if type is hex then compare value with hex type
                if (value != null)
                {
                    // Case-insensitive, so "0x1F" and "0X1F" both reduce to "1F".
                    // AllowHexSpecifier accepts bare hex digits only, not the prefix.
                    if (value.ToString().StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                    {
                        value = value.ToString().Substring(2);
                    }

                    // Hex digits map to the raw bit pattern, so "FFFFFFFF" passes as Int32 (-1),
                    // while "100000000" overflows and fails. Any other type in hex mode stays
                    // invalid.
                    if (ParameterType.PropertyType == typeof(Int32))
                    {
                        int valueInt;
                        result = Int32.TryParse(value.ToString(),
                            System.Globalization.NumberStyles.AllowHexSpecifier, CultureInfo.CurrentCulture, out valueInt);
                    }
                    else if(ParameterType.PropertyType == typeof(UInt32))
                    {
                        UInt32 valueUInt;
                        result = UInt32.TryParse(value.ToString(),
                            System.Globalization.NumberStyles.AllowHexSpecifier, CultureInfo.CurrentCulture, out valueUInt);
                    }
                }
            }
            else if(ParameterType.PropertyType == typeof(Int32))
            {
                int valueInt;
                // A null value throws here, since only the hex branch checks for null. For integer
                // types, a decimal point passes only with zero fractional digits and an exponent
                // only when the result is whole, so "12.0" and "1e3" pass but "12.5" fails.
                result = Int32.TryParse(value.ToString(),
                    System.Globalization.NumberStyles.AllowLeadingSign
                  | System.Globalization.NumberStyles.AllowDecimalPoint
                  | System.Globalization.NumberStyles.AllowExponent
                    , CultureInfo.CurrentCulture, out valueInt);
            }
            else if(ParameterType.PropertyType == typeof(double))
            {
                double valueDouble;
                // Separators come from CultureInfo.CurrentCulture, not the cultureInfo argument.
                // Under a culture with comma decimals, "1,5" passes and "1.5" fails. Thousands
                // separators are never allowed.
                result = double.TryParse(value.ToString(),
                    System.Globalization.NumberStyles.AllowLeadingSign
                  | System.Globalization.NumberStyles.AllowDecimalPoint
                  | System.Globalization.NumberStyles.AllowExponent
                    , CultureInfo.CurrentCulture, out valueDouble);
            }
            else if(ParameterType.PropertyType == typeof(UInt32))
            {
                UInt32 valueUInt;
                // AllowLeadingSign lets "-0" pass, but any negative value is outside the unsigned
                // range and fails.
                result = UInt32.TryParse(value.ToString(),
                    System.Globalization.NumberStyles.AllowLeadingSign
                  | System.Globalization.NumberStyles.AllowDecimalPoint
                  | System.Globalization.NumberStyles.AllowExponent
                    , CultureInfo.CurrentCulture, out valueUInt);
            }
            else if (ParameterType.PropertyType == typeof(Int16))
            {
                Int16 valueInt;
                // Fails outside -32768 to 32767, for example "40000".
                result = Int16.TryParse(value.ToString(),
                    System.Globalization.NumberStyles.AllowLeadingSign
                  | System.Globalization.NumberStyles.AllowDecimalPoint
                  | System.Globalization.NumberStyles.AllowExponent
                    , CultureInfo.CurrentCulture, out valueInt);
            }
            else if (ParameterType.PropertyType == typeof(UInt16))
            {
                UInt16 valueInt;
                result = UInt16.TryParse(value.ToString(),
                    System.Globalization.NumberStyles.AllowLeadingSign
                  | System.Globalization.NumberStyles.AllowDecimalPoint
                  | System.Globalization.NumberStyles.AllowExponent
                    , CultureInfo.CurrentCulture, out valueInt);
            }
            else if (ParameterType.PropertyType == typeof(float))
            {
                float valueFloat;
                result = float.TryParse(value.ToString(),
                    System.Globalization.NumberStyles.AllowLeadingSign
                  | System.Globalization.NumberStyles.AllowDecimalPoint
                  | System.Globalization.NumberStyles.AllowExponent
                    , CultureInfo.CurrentCulture, out valueFloat);
            }
            else if (ParameterType.PropertyType == typeof(Int64))
            {
                Int64 valueInt64;
                result = Int64.TryParse(value.ToString(),
                    System.Globalization.NumberStyles.AllowLeadingSign
                  | System.Globalization.NumberStyles.AllowDecimalPoint
                  | System.Globalization.NumberStyles.AllowExponent
                    , CultureInfo.CurrentCulture, out valueInt64);
            }
            else if(ParameterType.PropertyType == typeof(Object))
            {
                // Outside hex mode, Object-typed properties accept any value, null included,
                // without parsing.
                result = true;
            }
            // The message is supplied even when result is true; a binding shows it only for an
            // invalid result.
            return new ValidationResult(result, Properties.Resources.PrameterExplorerInvalidFormat);
        }
        #endregion
    }
}
