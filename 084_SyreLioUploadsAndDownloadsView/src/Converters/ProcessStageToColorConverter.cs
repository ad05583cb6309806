/*
 * Maps a process stage to a brush for WPF bindings: red for Failed, khaki for Failed_Warning, and
 * blue for every other stage. Null and non-stage values also get blue. Each call creates a new
 * SolidColorBrush.
 */
using GalaSoft.MvvmLight.Ioc;
using System;
using System.Windows.Data;
using SyreLio.UploadsAndDownloads.Model;
using SyreLio.Core.Controls;
using System.Windows.Media;
using System.Globalization;

namespace SyreLio.UploadsAndDownloads.View.Converters
{
    public class ProcessStageToColorConverter : IValueConverter
    {
        #region Members
        /// <summary>
        /// These hex strings are parsed once for each converter instance, when it is constructed.
        /// </summary>
        Color idleColor = (Color) ColorConverter.ConvertFromString("#3196ee");
        Color errorColor = (Color) ColorConverter.ConvertFromString("#d81515");
        Color warningColor = Colors.Khaki;
        #endregion Members

        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The "as" cast gives null both for a null value and for any value that is not a
            // ProcessStage, so both fall back to the idle colour.
            ProcessStage? processStage = (value as ProcessStage?);
            if(processStage == null)
                return new SolidColorBrush(idleColor);

            switch (processStage)
            {
                case ProcessStage.Failed:
                    return new SolidColorBrush(errorColor);
                case ProcessStage.Failed_Warning:
                    return new SolidColorBrush(warningColor);
                case ProcessStage.Idle:
                case ProcessStage.Running:
                    return new SolidColorBrush(idleColor);
                // Stages not listed above also show the idle colour.
                default:
                    return new SolidColorBrush(idleColor);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
