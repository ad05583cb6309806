/*
 * Computes the height of one of three grid rows (settings, table or charts), chosen by the
 * converter parameter. It works from the editor-tab flag, the table flag, four chart flags and two
 * current sizes. A hidden row gets zero pixels. A visible row with an unusable size falls back to
 * a size remembered from an earlier call, or derives one from the other row's size. The remembered
 * sizes are kept per converter instance, so the results depend on the order of earlier calls made
 * on that instance.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Core.UI.WPF.TableEditor.Converters
{
    public class GridRowHeightConverter : IMultiValueConverter
    {
        /// <summary>
        /// Remembered sizes, one per row. Once set, each one replaces any later zero (or unset)
        /// size that reaches its row.
        /// </summary>
        GridLength? lastSettingsSize = null;
        GridLength? lastTablesSize = null;
        GridLength? lastChartsSize = null;

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Expected value order: editor tab, table, charts 1 to 4, the settings or charts size
            // at index 6, and the tables size at index 7. A value of the wrong type throws
            // InvalidCastException.
            bool isEditorTab, showTable, showCharts1, showCharts2, showCharts3, showCharts4;

            isEditorTab = (bool)values[0];
            showTable = (bool)values[1];
            showCharts1 = (bool)values[2];
            showCharts2 = (bool)values[3];
            showCharts3 = (bool)values[4];
            showCharts4 = (bool)values[5];

            bool showCharts = showCharts1 || showCharts2 || showCharts3 || showCharts4;

            string rowDisplaySelector = parameter as string;

            // && binds tighter than ||, so each selector is paired with its own visibility flag.
            // An unknown selector is not caught here and falls through to the final zero return.
            if ((rowDisplaySelector == "settings") && !isEditorTab || (rowDisplaySelector == "table") && !showTable || (rowDisplaySelector == "charts") && !showCharts)
                return new GridLength(0, GridUnitType.Pixel);

            if (rowDisplaySelector == "settings")
            {
                GridLength settingsSize = (GridLength) values[6];
                // A zero size means no usable size was supplied, so the remembered size is reused.
                // On the first such call that size is Auto.
                if (settingsSize.Value == 0.0)
                {
                    if (!lastSettingsSize.HasValue)
                        lastSettingsSize = new GridLength(1, GridUnitType.Auto);
                    return lastSettingsSize;
                }
                else
                {
                    lastSettingsSize = settingsSize;
                    return lastSettingsSize;
                }
            }
            if (rowDisplaySelector == "charts")
            {
                var chartsSize = (GridLength) values[6];
                var tablesSize = (GridLength) values[7];
                // A chart size of 0 or 1 counts as unset. The first time this happens, charts get
                // twice the table weight. For example, a table size of 1.5 gives 3*, and a table
                // size of 0 gives 2*.
                if ((chartsSize.Value == 0.0) || (chartsSize.Value == 1.0))
                {
                    if (lastChartsSize.HasValue)
                        return lastChartsSize;

                    if (tablesSize.Value == 0.0)
                        lastChartsSize = new GridLength(2, GridUnitType.Star);
                    else
                        lastChartsSize = new GridLength(tablesSize.Value * 2, GridUnitType.Star);

                }
                else
                {
                    // The size's numeric value is kept, but its unit is forced to Star.
                    lastChartsSize = new GridLength(chartsSize.Value, GridUnitType.Star);
                }

                return lastChartsSize;
            }

            if (rowDisplaySelector == "table")
            {
                var tablesSize = (GridLength) values[7];
                var chartsSize = (GridLength) values[6];
                if (tablesSize.Value == 0.0)
                {
                    if (lastTablesSize.HasValue)
                        return lastTablesSize;

                    // With no remembered size, the table gets half the chart weight. For example,
                    // a chart size of 4 gives 2*, and a chart size of 0 gives 1*.
                    if (chartsSize.Value == 0.0)
                        lastTablesSize = new GridLength(1, GridUnitType.Star);

                    else
                        lastTablesSize = new GridLength(chartsSize.Value / 2, GridUnitType.Star);

                }
                else
                {
                    lastTablesSize = new GridLength(tablesSize.Value, GridUnitType.Star);
                }

                return lastTablesSize;
            }

            return new GridLength(0, GridUnitType.Pixel);

        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            return value as object[];
        }
    }
}
