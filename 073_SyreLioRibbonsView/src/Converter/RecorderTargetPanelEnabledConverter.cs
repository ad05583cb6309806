/*
 * Multi-binding converter for the recorder target panel. Returns true when the first value is a
 * TargetModel and the second is a boolean false. Otherwise it returns true when the third value is
 * not an IRecorderBL or its IsActive is false. It returns false only when neither case holds. No
 * reverse conversion.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Recorder.Model;
using SyreLio.Target.Model;

namespace SyreLio.Ribbons.View.Converter
{
    internal class RecorderTargetPanelEnabledConverter : IMultiValueConverter
    {
#region Implementation of IMultiValueConverter

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values[0] is TargetModel && (values[1] as bool?) == false)
            {
                return true;
            }

            var recorderBL = values[2] as IRecorderBL;

            // A missing or wrongly typed third value counts as an inactive recorder and enables
            // the panel.
            if (recorderBL == null || recorderBL.IsActive == false)
            {
                return true;
            }

            return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

#endregion
    }
}
