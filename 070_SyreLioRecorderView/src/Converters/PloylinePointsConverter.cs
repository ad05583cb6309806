/*
 * Builds the screen points of a Nichols grid polyline. values[0] and values[1] are two numbers,
 * values[2] and values[3] are the X and Y ranges, and values[4] is the chart. A Tuple<int, int>
 * parameter holds a start index and a count into GallerexChartUtils.NicholsGridData. Each pair of
 * entries there is a chart coordinate, which ExtensionNIGraph.GetPointNichols maps to a point.
 */
using SyreLio.Recorder.View.Chart;
using NationalInstruments.Controls;
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

namespace SyreLio.Recorder.View.Converters
{
    public class PloylinePointsConverter : IMultiValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            double real;
            double image;
            Range<double> xRange;
            Range<double> yRange;
            ExtensionNIGraph chart = (values[4] as ExtensionNIGraph);

            // All five values must be non-null, because ToString is called on them. A parse
            // failure, a missing chart or a wrong parameter type returns null.
            if (!double.TryParse(values[0].ToString(), out real) || !double.TryParse(values[1].ToString(), out image) || !Range<double>.TryParse(values[2].ToString(), out xRange)
                || !Range<double>.TryParse(values[3].ToString(), out yRange) || chart == null || !(parameter is Tuple<int, int>))
            {
                return null;
            }

            Tuple<int, int> parameterTuple = (Tuple<int, int>)parameter;
            PointCollection collection = new PointCollection();

            // The index steps by 2, and each step adds the segment from one coordinate pair to the
            // next. Example: (0, 4) adds (d0,d1)-(d2,d3) and then (d2,d3)-(d4,d5). Reading stops
            // at index Item1 + Item2 + 1, so the data must reach that far.
            for (int valueIndex = parameterTuple.Item1; valueIndex < parameterTuple.Item1 + parameterTuple.Item2; valueIndex += 2)
            {
                collection.Add(ExtensionNIGraph.GetPointNichols(chart, real, image, xRange, yRange, GallerexChartUtils.NicholsGridData[valueIndex], GallerexChartUtils.NicholsGridData[valueIndex + 1]));
                collection.Add(ExtensionNIGraph.GetPointNichols(chart, real, image, xRange, yRange, GallerexChartUtils.NicholsGridData[valueIndex + 2], GallerexChartUtils.NicholsGridData[valueIndex + 3]));
            }

            return collection;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
