/*
 * Picks whether a text box or a combo box is shown for a signal. The parameter names the control:
 * "TEXTBOX" or "COMBO". A false in values[1] hides both controls. A missing signal shows only the
 * text box. A signal whose PI data has DataType "0" shows only the combo box, and any other signal
 * shows only the text box.
 */
using SyreLio.Recorder.Model.Setup;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    public class PIDataToVisibilityUnconditionalConverter : IMultiValueConverter
    {
        #region Methods

        #region Public

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            SignalSetup signal = values[0] as SignalSetup;
            // At least two values are required. If values[1] is not a bool, such as UnsetValue,
            // the result is null and nothing is collapsed here.
            bool? signalContains = values[1] as bool?;
            if (signalContains.HasValue && !signalContains.Value)
            {
                return Visibility.Collapsed;
            }

            if (signal is null)
            {
                // The parameter must be a string, or the cast fails.
                return (string)parameter == "TEXTBOX" ? Visibility.Visible : Visibility.Collapsed;
            }

            // DataType "0" selects the combo box. Throws if PIData is not a VariableGallerexPI.
            if (signal.PIData != null && (signal.PIData as VariableGallerexPI).DataType == "0")
            {
                return (string)parameter == "COMBO" ? Visibility.Visible : Visibility.Collapsed;
            }

            // Any parameter other than "COMBO" is visible here, so an unknown parameter behaves
            // like "TEXTBOX".
            return (string)parameter == "COMBO" ? Visibility.Collapsed : Visibility.Visible;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
