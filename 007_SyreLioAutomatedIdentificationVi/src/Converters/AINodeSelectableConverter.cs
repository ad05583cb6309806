/*
 * Returns true only when the validity flag in values[0] and the connection flag in values[1] are
 * both true and the target in values[2] matches the GMAS flag in values[3]. A
 * SingleAxisTargetModel matches when the flag is false, and a GMASChildTargetModel matches when it
 * is true. Every other combination gives false.
 */
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.AutomatedIdentification.View.Converters
{
    public class AINodeSelectableConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Methods

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // If any of the three flags is not a bool, the result is false and no cast is
            // attempted.
            if (values[0] is bool && values[1] is bool && values[3] is bool)
            {
                var isValid = (bool)values[0];
                var isConnected = (bool)values[1];
                var target = values[2];
                var isGmas = (bool)values[3];

                //if is a valid node converter and is connected
                if (isValid && isConnected)
                {
                    //Only single-axis-target or GMAS-child-target
                    if (target is SingleAxisTargetModel && !isGmas ||
                        target is GMASChildTargetModel && isGmas)
                    {
                        return true;
                    }
                }
            }

            //Valid = false
            return false;
        }

        /// <summary>
        /// The converter works in one direction only.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion IMultiValueConverter Methods
    }
}
