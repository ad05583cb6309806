/*
 * Turns a bit-flag control-function value into display text. The localized names of the set flags
 * (Position, Velocity, Commutation) are joined with " + ", and zero shows the "none" text.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SyreLio.Tuner.View.Properties;
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.Tuner.View.Converters.Feedback
{
   public class ControlFunctionsToStringConverter : IValueConverter
   {

      public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
      {
         string retVal = string.Empty;

         int values = 0;

         // Any other type, null included, leaves values at 0 and so shows the "none" text.
         if (value is int || value is ControlFunctionEnum)
            values = (int)value;

         if (values == 0)
         {
            retVal = Resources.NoneControlFunction;
         }
         else
         {

            if ((values & (int)ControlFunctionEnum.Position) != 0)
               retVal = Resources.PositionControlFunction + " + ";
            if ((values & (int)ControlFunctionEnum.Velocity) != 0)
               retVal += Resources.VelocityControlFunction + " + ";
            if ((values & (int)ControlFunctionEnum.Commutation) != 0)
               retVal += Resources.CommutationControlFunction;

            // This strips the trailing separator, for example Position|Velocity builds "P + V + "
            // and becomes "P + V". If only unlisted bits are set, the result is an empty string.
            retVal = retVal.TrimEnd(new char[] { ' ', '+' });
         }

         return retVal;

      }
      public object ConvertBack(object value, Type targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }

   }
}
