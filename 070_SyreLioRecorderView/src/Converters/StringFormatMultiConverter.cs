/*
 * Formats an axis value as text, with a number of decimals chosen from the width of the scale
 * range. With the parameter "X", four values are read, and a bool picks either the range from 0 to
 * a step value or the given range. Any other parameter reads a value and a range. Input that
 * cannot be read gives an empty string.
 */
using NationalInstruments.Controls;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    public class StringFormatMultiConverter : IMultiValueConverter
    {
        #region Constants
        /// <summary>
        /// Range-width limits: widths below 0.2, 1 and 10 get 3, 2 and 1 decimals, and wider ranges
        /// get none.
        /// </summary>
        private const double _INTERVAL_DIFF_1 = 0.2;
        private const double _INTERVAL_DIFF_2 = 1.0;
        private const double _INTERVAL_DIFF_3 = 10.0;
        private const int _PRECISION_0 = 0;
        private const int _PRECISION_1 = 1;
        private const int _PRECISION_2 = 2;
        private const int _PRECISION_3 = 3;
        #endregion

        #region Methods

        #region Public
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            string res = string.Empty;
            
            double val;
            Range <double> scaleRange;
            if (GetValues(values, parameter, out val, out scaleRange))
            {
                res = GetText(val, scaleRange);
            }     
            
            return res;
        }

        /// <summary>
        /// Returns false when the input shape does not match. The out values then stay at 0 and the
        /// range 0 to 0.
        /// </summary>
        private bool GetValues(object[] values, object parameter, out double val, out Range<double> scaleRange)
        {
            val = 0.0;
            scaleRange = new Range<double>(0, 0);
            // The parameter must not be null, because ToString is called on it.
            if (parameter.ToString() == "X")
            {
                double stepRange;
                if (values.Length >= 4 && values[0] != null && double.TryParse(values[0].ToString(), out val)
                    && values[1] is Range<double> && values[2] is bool && values[3]!= null
                    && double.TryParse(values[3].ToString(), out stepRange))
                {
                    // When the flag is true, the width is taken from the step value in values[3]
                    // instead of values[1].
                    if ((bool)values[2])
                    {
                        scaleRange = new Range<double>(0, stepRange);
                    }
                    else
                    {
                        scaleRange = (Range<double>)values[1];
                    }
                }
                else
                {
                    return false;
                }
            }
            else if (values.Length >= 2 && values[0] != null && double.TryParse(values[0].ToString(), out val) && values[1] is Range<double>)
            {
                scaleRange = (Range<double>)values[1];
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Wraps the chosen format as a composite format, for example "{0:F2}", and returns an
        /// empty string if formatting throws.
        /// </summary>
        private string GetText(double val, Range<double> scaleRange)
        {
            string res = string.Empty;
            string format = "{0:" + GetFormat(scaleRange.Minimum, scaleRange.Maximum, val) + "}";
            try
            {
                res = string.Format(format, val);
            }
            catch { res = string.Empty; }

            return res;
        }

        /// <summary>
        /// Picks a fixed-point precision from the range width. Example: range 0 to 0.5 with value
        /// 0.1234 gives width 0.5, so F2 and "0.12".
        /// </summary>
        private string GetFormat(double minVal, double maxVal, double val)
        {
            string ret;
            // Values whose magnitude reaches 999999 ignore the range and use G3. Example: 1234567
            // gives "1.23E+06".
            if (Math.Abs(val) < 999999)
            {
                double diffVal = Math.Abs(maxVal - minVal);
                if (diffVal < _INTERVAL_DIFF_1)
                {
                    ret = string.Format("F{0}", _PRECISION_3);
                }
                else if (diffVal < _INTERVAL_DIFF_2)
                {
                    ret = string.Format("F{0}", _PRECISION_2);
                }
                else if (diffVal < _INTERVAL_DIFF_3)
                {
                    ret = string.Format("F{0}", _PRECISION_1);
                }
                else
                {
                    ret = string.Format("F{0}", _PRECISION_0);
                }
            }
            else
            {
                ret = string.Format("G{0}", _PRECISION_3);
            }          

            return ret;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion

        #endregion
    }
}
