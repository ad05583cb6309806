/*
 * Defines a bool attached property, IsReadOnlyTableState, that any DependencyObject can carry,
 * with a default of false. The static Get and Set pair is the accessor shape WPF looks for, so
 * XAML can set or bind the property as an attribute on an element, and code reads and writes it
 * through GetValue and SetValue.
 */
namespace SyreLio.ErrorMapping.View.Converters.General
{
    using System.Windows;

    /// <summary>
    ///     Error Mapping Table class
    /// </summary>
    public class ErrorMappingTable
    {
        /// <summary>
        ///     A property for defining isReadOnlyState
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyTableStateProperty =
            DependencyProperty.RegisterAttached("IsReadOnlyTableState", typeof(bool), typeof(ErrorMappingTable), new PropertyMetadata(false));

        /// <summary>
        /// Gets IsReadOnly Table State 
        /// </summary>
        /// <param name="obj">The obj</param>
        /// <returns>returns true for readOnly state</returns>
        public static bool GetIsReadOnlyTableState(DependencyObject obj)
        {
            // Returns the default false on objects where the property was never set. The unbox is
            // safe because the property is registered as bool.
            return (bool)obj.GetValue(IsReadOnlyTableStateProperty);
        }

        /// <summary>
        /// sets IsReadOnly Table State 
        /// </summary>
        /// <param name="obj">The obj</param>
        /// <param name="value">The value</param>
        public static void SetIsReadOnlyTableState(DependencyObject obj, bool value)
        {
            obj.SetValue(IsReadOnlyTableStateProperty, value);
        }
    }
}
