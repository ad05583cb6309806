/*
 * Shows or hides a control for a signal setup depending on the trigger kind passed as the
 * parameter. The control is visible when "the parameter is one of the trigger-data kinds" and "the
 * signal's PI data has DataType "0"" are both true or both false. Missing inputs keep it visible.
 */
using SyreLio.Recorder.Model.Setup;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Recorder.View.Converters
{
    public class PIDataToVisibilityConverter : IValueConverter
    {
        #region Methods

        #region Public
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A null value, or a parameter that is not a TriggerSlopeGmas, leaves the control
            // visible.
            if (value == null || parameter == null || !(parameter is TriggerSlopeGmas))
            {
                return Visibility.Visible;
            }

            // These four members count as trigger data. Every other member counts as not trigger
            // data.
            bool isGmasTriggerData = (TriggerSlopeGmas)parameter == TriggerSlopeGmas.TriggerData ||
                                     (TriggerSlopeGmas)parameter == TriggerSlopeGmas.TriggerThreshold ||
                                     (TriggerSlopeGmas)parameter == TriggerSlopeGmas.TriggerTime ||
                                     (TriggerSlopeGmas)parameter == TriggerSlopeGmas.TriggerTimeAfterEvent;

            // Throws if PIData is not a VariableGallerexPI.
            bool isEriesTriggerData = value is SignalSetup && (value as SignalSetup).PIData != null && ((value as SignalSetup).PIData as VariableGallerexPI).DataType == "0";
            // Example: the parameter TriggerTime with a DataType "0" signal is visible. The same
            // parameter with any other DataType collapses. A value that is not a SignalSetup
            // counts as false.
            if (isGmasTriggerData == isEriesTriggerData)
            {
                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
        #endregion
        #endregion
    }
}
