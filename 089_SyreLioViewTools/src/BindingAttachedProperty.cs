/*
 * Lets XAML bind a ToggleButton's checked and enabled state to a member of a tool model by naming
 * only that member. Setting either attached string property on a ToggleButton builds a binding
 * whose path is "DataContext.ToolModel." followed by the value, resolved against the nearest
 * ItemsControl ancestor. For example, the value "IsRunning" gives the path
 * "DataContext.ToolModel.IsRunning". On any other element the value is stored but no binding is
 * made. Each new value replaces the earlier binding on that button.
 */
using System.Windows;
using System.Windows.Data;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SyreLio.View.Tools
{
    public class BindingAttachedProperty
    {
        /// <summary>
        /// Member name whose binding drives IsChecked. The change callback does the work, so the
        /// getter and setter below only store the string.
        /// </summary>
        public static readonly DependencyProperty IsCheckedMemberPathProperty =
            DependencyProperty.RegisterAttached(
            "IsCheckedMemberPath",
            typeof(string),
            typeof(BindingAttachedProperty),
            new PropertyMetadata(OnIsCheckedMemberPathChanged));

        public static readonly DependencyProperty IsEnabledMemberPathProperty =
            DependencyProperty.RegisterAttached(
            "IsEnabledMemberPath",
            typeof(string),
            typeof(BindingAttachedProperty),
            new PropertyMetadata(OnIsEnabledMemberPathChanged));


        public static string GetIsCheckedMemberPath(DependencyObject obj)
        {
            return (string)obj.GetValue(IsCheckedMemberPathProperty);
        }

        public static void SetIsCheckedMemberPath(DependencyObject obj, string value)
        {
            obj.SetValue(IsCheckedMemberPathProperty, value);
        }

        private static void OnIsCheckedMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton btn = d as ToggleButton;

            if (btn != null)
            {
                // Two-way, so clicking the button writes the new checked state back into the model
                // member as well as reading it.
                Binding binding = new Binding("DataContext.ToolModel." + e.NewValue)
                {
                    Mode = BindingMode.TwoWay,
                    RelativeSource = new RelativeSource
                    {
                        AncestorType = typeof(ItemsControl)
                    }
                };

                btn.SetBinding(ToggleButton.IsCheckedProperty, binding);
            }
        }

        public static string GetIsEnabledMemberPath(DependencyObject obj)
        {
            return (string)obj.GetValue(IsEnabledMemberPathProperty);
        }

        public static void SetIsEnabledMemberPath(DependencyObject obj, string value)
        {
            obj.SetValue(IsEnabledMemberPathProperty, value);
        }

        private static void OnIsEnabledMemberPathChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ToggleButton btn = d as ToggleButton;

            if (btn != null)
            {
                // One-way: the enabled state follows the model, and the button never writes back
                // to it.
                Binding binding = new Binding("DataContext.ToolModel." + e.NewValue)
                {
                    Mode = BindingMode.OneWay,
                    RelativeSource = new RelativeSource
                    {
                        AncestorType = typeof(ItemsControl)
                    }
                };

                btn.SetBinding(ToggleButton.IsEnabledProperty, binding);
            }
        }
    }
}
