/*
 * Computes the left canvas position of a Nichols chart label. The chart coordinate in the Point
 * parameter is mapped through ExtensionNIGraph.GetPointNichols, and only the X of the result is
 * returned. The five values are read the same way as in TextBlockTopCanvasConverter.
 */
using SyreLio.Recorder.View.Chart;
using NationalInstruments.Controls;
using System;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    public class TextBlockLeftCanvasConverter : IMultiValueConverter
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

            // The first four values must be non-null, because ToString is called on them. A parse
            // failure, a missing chart or a parameter that is not a Point returns null.
            if (!double.TryParse(values[0].ToString(), out real) || !double.TryParse(values[1].ToString(), out image) || !Range<double>.TryParse(values[2].ToString(), out xRange) 
                || !Range<double>.TryParse(values[3].ToString(), out yRange) || chart == null || !(parameter is Point))
            {
                return null;
            }

            Point parameterTuple = (Point)parameter;

            // The parameter's X and Y are the label's chart coordinate. Only the mapped horizontal
            // position is used here.
            return ExtensionNIGraph.GetPointNichols(chart, real, image, xRange, yRange, parameterTuple.X, parameterTuple.Y).X;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
