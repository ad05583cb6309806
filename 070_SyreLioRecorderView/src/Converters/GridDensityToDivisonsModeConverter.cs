/*
 * Picks the Y-axis division mode for a chart. The inputs are values[0] grid density, values[1]
 * scale type, values[2] height and values[3] Y range. A log scale always gets the library's
 * automatic mode. Otherwise the density sets a maximum division count and a spacing margin in the
 * height's units. When height and range can be read, the margin grows for narrow ranges or long
 * numbers, and the count is capped so that divisions stay at least one margin apart.
 */
using SyreLio.Recorder.Model;
using SyreLio.Recorder.View.Chart;
using DraleLix.Common.EASComponents.Recording;
using NationalInstruments.Controls;
using System;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    public class GridDensityToDivisonsModeConverter : IMultiValueConverter
    {
        #region Constants
        /// <summary>
        /// Used to cut the integer part out of a number's text, so its digits (and any minus sign)
        /// can be counted.
        /// </summary>
        private const char _CHAR_SPLITTER_FOR_DIGITS = '.';
        #endregion

        #region Methods

        #region Public
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            GridDensityEnum gridDensity;
            ScaleTypeGallerex scaleType = ScaleTypeGallerex.Linear;
            RangeDivisionsMode ret = RangeDivisionsMode.Auto;
            double height = 0.0;
            // The scale type check comes first, so a log scale ignores the density completely.
            if (values.Count() > 1 && values[1] != null && Enum.TryParse(values[1].ToString(), out scaleType) && scaleType == ScaleTypeGallerex.Log)
            {
                ret = RangeDivisionsMode.Auto;
            }
            else if (values[0] != null && Enum.TryParse(values[0].ToString(), out gridDensity))
            {
                Range<double> yRange;
                int defDiv = 0;
                int margin = 0;
                switch (gridDensity)
                {
                    // Denser grids have fewer divisions but wider spacing. An unlisted density
                    // leaves both the count and the margin at 0.
                    case GridDensityEnum.Regular:
                        defDiv = 11;
                        margin = 30;
                        break;
                    case GridDensityEnum.Dense:
                        defDiv = 7;
                        margin = 40;
                        break;
                    case GridDensityEnum.VeryDense:
                        defDiv = 5;
                        margin = 50;
                        break;
                    default:
                        break;
                }

                // The fitted mode needs at least four values, with both height and range
                // parseable. Otherwise the plain count below is used.
                if (values.Length >= 4 && values[2] != null && double.TryParse(values[2].ToString(), out height) && values[3] != null && Range<double>.TryParse(values[3].ToString(), out yRange))
                {
                    double diffY = Math.Abs(yRange.Maximum - yRange.Minimum);
                    // Narrow ranges need more room per label, so they get extra margin: +20 below
                    // 0.2, +10 below 1, +5 below 10.
                    if (diffY < 0.2)
                    {
                        margin += 20;
                    }
                    else if (diffY < 1.0)
                    {
                        margin += 10;
                    }
                    else if (diffY < 10.0)
                    {
                        margin += 5;
                    }
                    else
                    {
                        // Example: a range from -1500 to 250 gives integer parts "-1500" (5
                        // characters) and "250" (3), so the margin grows by 25.
                        int measurePlaces = Math.Max(yRange.Minimum.ToString().Split(_CHAR_SPLITTER_FOR_DIGITS)[0].Length, yRange.Maximum.ToString().Split(_CHAR_SPLITTER_FOR_DIGITS)[0].Length);
                        margin += measurePlaces * 5;
                    }

                    // Example: Regular density, height 300, range 0 to 100. The widest integer
                    // part is "100", so the margin is 30 + 15 = 45. Then 300 / 45 rounds up to 7,
                    // and min(11, 7) gives 7 divisions.
                    defDiv = Math.Min(defDiv, (int)Math.Ceiling(height / margin));
                    // A count of zero or less, for example from height 0, falls back to 11.
                    defDiv = defDiv > 0 ? defDiv : 11;
                    ret = new CustomCountDivisionsMode(defDiv);
                }
                else
                {
                    ret = RangeDivisionsMode.CreateCountMode(defDiv);
                }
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
