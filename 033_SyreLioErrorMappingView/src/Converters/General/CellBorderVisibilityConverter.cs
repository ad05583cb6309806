/*
 * Decides the border thickness of a table editor cell from three bound values: a move-completed
 * flag, an experiment status and the editor table state. The cell gets a 2-unit border only when
 * the flag is true and both states are in an active case; every other combination, including unset
 * bindings, gives no border.
 */
namespace SyreLio.ErrorMapping.View.Converters.General
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using SyreLio.ErrorMapping.Model;
    using SyreLio.ErrorMapping.Model.Experiment;

    /// <summary>
    ///     Class represent converting model to view
    /// </summary>
    public class CellBorderVisibilityConverter : IMultiValueConverter
    {
        /// <summary>
        /// Method to convert value 
        /// </summary>
        /// <param name="values">values [0] = IsMoveCompleted , [1] = Experiment status , [2] = State Of Editor table </param>
        /// <param name="targetType">The target type</param>
        /// <param name="parameter">The parameter</param>
        /// <param name="culture">The target culture</param>
        /// <returns>border thickness for table editor cell </returns> 
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // The && chain short-circuits, so the bool cast runs only after the UnsetValue check,
            // and neither enum is parsed unless the flag is true. Both enums are parsed from
            // ToString, so a boxed enum, its name as a string or a numeric string all work. A
            // value that is neither unset nor a bool makes the cast throw.
            if (values[0] != DependencyProperty.UnsetValue && (bool)values[0] && Enum.TryParse(values[2].ToString(), out TabEnum tabState) && Enum.TryParse(values[1].ToString(), out ExperimentStates expStatus))
            {
                // Example: flag true, a tab other than NotApplicable and a status of neither
                // NotApplicable nor StartUp give Thickness(2). Changing the status to StartUp
                // falls through to Thickness(0).
                if (tabState != TabEnum.NotApplicable
                    && expStatus != ExperimentStates.NotApplicable && expStatus != ExperimentStates.StartUp)
                {
                    return new Thickness(2);
                }
            }

            // This is reached when the flag is unset or false, when either parse fails, or when
            // the states rule out a border.
            return new Thickness(0);
        }

        /// <summary>
        /// Converting from view to model
        /// </summary>
        /// <param name="value">the value</param>
        /// <param name="targetTypes">the type</param>
        /// <param name="parameter">the parameter</param>
        /// <param name="culture">culture</param>
        /// <returns>Not implemented exception</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
