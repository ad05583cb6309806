/*
 * Converts an AnalysisType into a WPF GridLength for a grid row, and a GridLength back into an
 * AnalysisType. For Statistic and Pivot the row gets Auto height and sizes to its content. Every
 * other type gets a zero-height row.
 */
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.View.Properties;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;


namespace SyreLio.Recorder.View
{
    public class AnalysisStatisticTypeToRowHeightConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The casts assume the bound value is an AnalysisType; any other value makes them
            // throw. Auto with value 1 is the same length that writing Auto in XAML produces.
            return (AnalysisType)value == AnalysisType.Statistic || (AnalysisType)value == AnalysisType.Pivot
                ? new GridLength(1, GridUnitType.Auto)
                : new GridLength(0);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only an Auto length of value 1 maps back to Statistic, which is the length Convert
            // returns for both Statistic and Pivot. A zero height or any other length gives
            // RestoreDefaultAllInputPanel.
            return ((GridLength)value).Value == 1 && ((GridLength)value).IsAuto
                ? AnalysisType.Statistic
                : AnalysisType.RestoreDefaultAllInputPanel;
        }

        private static GridLength GetGridLength(object parameter)
        {
            var gridLength = new GridLength(1, GridUnitType.Star);

            if (parameter != null)
            {
                if (parameter is GridLength)
                {
                    gridLength = (GridLength)parameter;
                }
                else
                {
                    try
                    {
                        var gridLengthConverter = new GridLengthConverter();
                        gridLength = (GridLength)gridLengthConverter.ConvertFrom(parameter);
                    }
                    catch (FormatException ex)
                    {
                        throw new FormatException(Resources.InvalidHeightError, ex);
                    }
                }
            }

            return gridLength;
        }

        private static bool IsVisibilityInverted(object parameter)
        {
            return GetGridLength(parameter).Value == 0;
        }
    }
}
