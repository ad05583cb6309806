/*
 * Attached property that lets a binding close a dialog: when the value attached to a Window
 * changes to true, the window's DialogResult is set to true.
 */
using System.Windows;

namespace SyreLio.Tools.Action.ParameterExplorer.LoadParametersFromFile.Actions
{
    public class DialogResultHelper
    {
        public static readonly DependencyProperty DialogResultProperty;

        static DialogResultHelper()
        {
            // Defaults to null, so the first change to true is seen as a change and runs the
            // callback.
            DialogResultProperty = DependencyProperty.RegisterAttached("DialogResult", typeof(bool?), typeof(DialogResultHelper), new UIPropertyMetadata(null, OnDialogResultChanged));
        }

        public static bool? GetDialogResult(DependencyObject obj)
        {
            return (bool?)obj.GetValue(DialogResultProperty);
        }

        public static void SetDialogResult(DependencyObject obj, bool? value)
        {
            obj.SetValue(DialogResultProperty, value);
        }

        /// <summary>
        /// Runs only when the value actually changes, so the value must leave true and return to it
        /// before the callback fires again.
        /// </summary>
        private static void OnDialogResultChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {

            // Only true closes the dialog; false and null are ignored.
            if (e.NewValue as bool? == true)
            {
                (d as Window).DialogResult = true;
            }
        }
    }
}
