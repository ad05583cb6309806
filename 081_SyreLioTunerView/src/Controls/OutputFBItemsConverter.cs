/*
 * Filters which output functional behaviors may be offered, based on encoder resolution and
 * firmware version. values[0] is the current dictionary, values[1] the full candidate dictionary,
 * values[2] the resolution and values[3] an optional Version. Each candidate is checked against
 * its rule and then added to values[0] when it is valid and absent, or removed when it is invalid
 * and present. Entries are matched by enum value. The values[0] dictionary is changed in place and
 * returned; when values[1] is not a dictionary, the input array comes back as it is.
 */
using SyreLio.Core.Base.Utils;
using SyreLio.Tuner.Model;
using SyreLio.Core.Base.Strings;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;

namespace SyreLio.Tuner.View.Controls
{
   public class OutputFBItemsConverter : IMultiValueConverter
   {
      public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
      {
         Dictionary<ComboObject, string> fbInputDictionary = values[0] as Dictionary<ComboObject, string>;
         Dictionary<ComboObject, string> fbOutputDictionary = values[1] as Dictionary<ComboObject, string>;
         if (fbOutputDictionary != null)
         {
            int resolution = -1;
            // The resolution only counts when values[2] exists and its text parses as an int, for
            // example "17" gives 17; null or non-numeric text leaves resAsNumber false.
            bool resAsNumber = (values.Length > 2 && int.TryParse(values[2]?.ToString(), out resolution));
            Version firmwareVersion = null;
            if (values.Length > 3)
            {
               firmwareVersion = values[3] as Version;
            }
            // A missing current dictionary is replaced by an empty one, so every valid candidate
            // gets added to it.
            if (fbInputDictionary == null)
            {
               fbInputDictionary = new Dictionary<ComboObject, string>();
            }

            foreach (var item in fbOutputDictionary)
            {
               bool valid = true;

               // Behaviors not named in this switch stay valid with no conditions.
               switch ((OutputFunctionalBehavior)item.Key.EnumValue)
               {
                  case OutputFunctionalBehavior.EntDAT2MultiTurn:
                  case OutputFunctionalBehavior.NikonABSMultiTurn:
                     if (!resAsNumber)
                     {
                        valid = false;
                     }
                     break;
                  case OutputFunctionalBehavior.TamagawaABSExtended:
                  case OutputFunctionalBehavior.TamagawaABSReceived:
                  case OutputFunctionalBehavior.TamagawaABSStatus:
                  case OutputFunctionalBehavior.TamagawaABSTurnCounter:
                     // These need a numeric resolution of at least 14, so 12 makes them invalid
                     // and 14 keeps them.
                     if ((!resAsNumber) || (resolution < 14))
                        valid = false;
                     break;
                  case OutputFunctionalBehavior.TamagawaABSEncoderStatus:
                     // An absent firmware version skips the version check, so only the resolution
                     // rule applies.
                     if ((!resAsNumber) || (resolution < 14) || ((firmwareVersion != null) && (firmwareVersion < NotationConventions.SerialEntDat2FirmwareVersion)))
                        valid = false;
                     break;
                  case OutputFunctionalBehavior.ErrorBitMask:
                     if ((!resAsNumber) || (resolution < 14) || ((firmwareVersion != null) && (firmwareVersion < NotationConventions.ErrorBitMaskFirmwareVersion)))
                        valid = false;
                     break;
               }

               // Lookup is by enum value, not by key reference, so a different ComboObject
               // instance carrying the same behavior still counts as present.
               var fbInputDictionaryKey = fbInputDictionary.Keys.FirstOrDefault(x => (OutputFunctionalBehavior)x.EnumValue == (OutputFunctionalBehavior)item.Key.EnumValue);

               if (valid)
               {
                  // The add only happens when the behavior is absent, which avoids duplicate
                  // entries.
                  if (fbInputDictionaryKey == null)
                  {
                     fbInputDictionary.Add(item.Key, item.Value);
                  }
               }
               else
               {
                  if (fbInputDictionaryKey != null)
                  {
                     fbInputDictionary.Remove(fbInputDictionaryKey);
                  }
               }

            }
            return fbInputDictionary;
         }
         // When no candidate dictionary is available, the whole values array is returned instead
         // of a dictionary.
         return values;
      }

      public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
      {
         throw new NotImplementedException();
      }
   }
}
