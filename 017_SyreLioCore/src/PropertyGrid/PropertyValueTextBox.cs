using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace SyreLio.Core.PropertyGrid
{
    /// <summary>
    /// Represents a textbox that can be used to edit values of properties.
    /// </summary>
    internal class PropertyValueTextBox : TextBox
    {
        /// <summary>
        /// Gets or sets the name of the property value that should be bound to.
        /// </summary>
        public string PropertyName
        {
            get { return (string)GetValue(PropertyNameProperty); }
            set { SetValue(PropertyNameProperty, value); }
        }

        /// <summary>
        /// Dependency property for PropertyName.
        /// </summary>
        public static readonly DependencyProperty PropertyNameProperty =
            DependencyProperty.Register("PropertyName", typeof(string), typeof(PropertyValueTextBox),
                new UIPropertyMetadata(string.Empty, new PropertyChangedCallback(OnPropertyNameChanged)));

        /// <summary>
        /// Whenever the property has changed, contextually update the binding.
        /// </summary>
        private static void OnPropertyNameChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Rebinds Text whenever PropertyName changes, so one text box can edit any named
            // property of the value in its parent's Tag.
            PropertyValueTextBox textBox = d as PropertyValueTextBox;

            // For example, PropertyName "Speed" yields the path Parent.Tag.Value.Speed.
            Binding valueBinding = new Binding("Parent.Tag.Value." + e.NewValue.ToString());
            valueBinding.Mode = BindingMode.TwoWay;
            // The source is written only when focus leaves, not on every keystroke.
            valueBinding.UpdateSourceTrigger = UpdateSourceTrigger.LostFocus;

            textBox.SetBinding(TextBox.TextProperty, valueBinding);
        }
    }
}
