/*
 * Refills a bound collection of ComboBoxItem entries with the gain scheduling indices allowed for
 * the current design scheduling mode, then makes the model select the first entry. It expects
 * three bound values in order: the scheduling mode, the collection to fill and the
 * VelocityPositionBaseModel. If any of them is unset or null, it returns null.
 */
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.Model.Velocity_Position;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Tuner.View.Converters
{
  public class SchedulingItemsConverter : IMultiValueConverter
  {
    public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      ObservableCollection<ComboBoxItem> returnValue = null;

      if (values[0] != DependencyProperty.UnsetValue && values[0] != null && values[1] != DependencyProperty.UnsetValue && values[1] != null && values[2] != DependencyProperty.UnsetValue && values[2] != null)
      {
        VelocityDesignScheduling? designScheduling = values[0] as VelocityDesignScheduling?;
        returnValue = values[1] as ObservableCollection<ComboBoxItem>;
        VelocityPositionBaseModel model = values[2] as VelocityPositionBaseModel;

        if (designScheduling != null && returnValue != null)
        {
          // The bound collection is cleared and refilled in place, so every control bound to it
          // sees the new items, and the returned object is that same collection.
          returnValue.Clear();

          switch (designScheduling.GetValueOrDefault())
          {
            case VelocityDesignScheduling.Off:
              returnValue.Add(new ComboBoxItem() { Key = "GS Index 0", DisplayName = "GS Index 0", Index = 0 });
              break;

            case VelocityDesignScheduling.BySpeed:
            case VelocityDesignScheduling.ByPosition:
            case VelocityDesignScheduling.PosCommand:
            case VelocityDesignScheduling.PositionDual:
            // Off, BestSettling and Manual have their own cases, and every other mode falls here:
            // Auto Fill at index 0, then GS Index 1 to 63, 64 items in all.
            default:
              returnValue.Add(new ComboBoxItem() { Key = "Auto Fill", DisplayName = "Auto Fill", Index = 0 });

              for (int i = 1; i <= 63; i++)
              {
                returnValue.Add(new ComboBoxItem() { Key = "GS Index " + i, DisplayName = "GS Index " + i, Index = i });
              }

              break;

            case VelocityDesignScheduling.BestSettling:
              returnValue.Add(new ComboBoxItem() { Key = "Auto Fill", DisplayName = "Auto Fill", Index = 0 });
              // BestSettling offers only Auto Fill and the fixed indices 61, 62 and 63.
              returnValue.Add(new ComboBoxItem() { Key = "Stand Still – 61", DisplayName = "Stand Still – 61", Index = 61 });
              returnValue.Add(new ComboBoxItem() { Key = "Settling – 62", DisplayName = "Settling – 62", Index = 62 });
              returnValue.Add(new ComboBoxItem() { Key = "In Motion – 63", DisplayName = "In Motion – 63", Index = 63 });
              break;

            case VelocityDesignScheduling.Manual:
              // Manual has no Auto Fill entry, so its first item is GS Index 1.
              for (int i = 1; i <= 63; i++)
              {
                returnValue.Add(new ComboBoxItem() { Key = "GS Index " + i, DisplayName = "GS Index " + i, Index = i });
              }

              break;
          }

          // Each rebuild resets the model's selection to the first item, for example GS Index 0
          // when the mode is Off.
          model.SelectedScheduling2 = returnValue[0];
        }
      }

      return returnValue;
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
    {
      throw new NotSupportedException();
    }
  }
}
