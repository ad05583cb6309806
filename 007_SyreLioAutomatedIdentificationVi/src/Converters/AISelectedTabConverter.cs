using SyreLio.AutomatedIdentification.ViewModel;
using System;
using System.Globalization;
using System.Windows.Data;

namespace SyreLio.AutomatedIdentification.View.Converters
{
    /// <summary>
    /// Represents a converter, which converts the selected tab's index, into an appropriate AutomatedIdentification enum.
    /// </summary>
    public class AISelectedTabConverter : IValueConverter
    {
        #region IValueConverter Methods

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int tabIndex = 0;
            if (value is AITabEnum)
            {
                // The tab index is the enum's numeric value, so tab order must match AITabEnum
                // order. Any other input gives index 0.
                tabIndex = (int)value;
            }
            return tabIndex;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // A non-int value falls back to the first tab, as Convert does.
            AITabEnum tab = AITabEnum.ProcSettings;
            if (value is int)
            {
                int index = (int)value;
                tab = (AITabEnum)index;
            }
            return tab;
        }

        #endregion IValueConverter Methods
    }
}
