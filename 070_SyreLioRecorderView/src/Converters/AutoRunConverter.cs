/*
 * Turns a boolean auto-run flag into one of three chart settings, picked by the converter
 * parameter: range adjuster, render mode or range divisions mode. Conversion only runs toward the
 * view, and ConvertBack throws.
 */
using NationalInstruments.Controls;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    class AutoRunConverter : IValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            bool check = false;
            // A null or non-bool value counts as false, so the chart gets the non-auto setting.
            if (value is bool)
            {
                check = (bool)value;
            }

            // The parameter must not be null, because ToString is called on it. A parameter name
            // not listed below returns null.
            switch (parameter.ToString())
            {
                case "RangeAdjuster":
                    return check ? RangeAdjuster.ContinuousChart : RangeAdjuster.None;
                case "RenderMode":
                    return check ? RenderMode.ZOrderedImageCaching : RenderMode.GdiPlus;
                case "RangeDivisionsMode":
                    // When true, the axis gets a fixed count of five divisions. When false, the
                    // library picks the divisions.
                    return check ? RangeDivisionsMode.CreateCountMode(5) : RangeDivisionsMode.Auto;
                default:
                    break;
            }

            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
