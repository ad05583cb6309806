using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using SyreLio.GmasConfigurator.ViewModel;

namespace SyreLio.GmasConfigurator.View
{
    /// <summary>
    /// View of a configurator page that has no view of its own; its DataContext is the page's
    /// GmasConfiguratorPageVM. Each parameter of the page (its ParamPropertyNames, parameter name to
    /// page model property) gets a row: the parameter's name and an editor bound to the property,
    /// a check box for a flag, a list for a choice, a text box for a number or a text. A property
    /// two parameters share is shown once; one that holds a table (the group pages' per-axis values)
    /// has no row.
    /// </summary>
    public partial class GmasConfiguratorPageView : UserControl
    {
        public GmasConfiguratorPageView()
        {
            InitializeComponent();
        }

        private void GmasConfiguratorPageView_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            parametersPanel.Children.Clear();
            var page = DataContext as GmasConfiguratorPageVM;
            if (page == null || page.Model == null || page.ParamPropertyNames == null)
            {
                return;
            }

            var shown = new HashSet<string>();
            PropertyInfo[] properties = page.Model.GetType().GetProperties();
            foreach (KeyValuePair<string, string> parameter in page.ParamPropertyNames)
            {
                // A property a derived page model redeclares is listed first.
                PropertyInfo property = properties.FirstOrDefault(p => p.Name == parameter.Value);
                if (property == null || !shown.Add(parameter.Value))
                {
                    continue;
                }

                FrameworkElement editor = CreateEditor(property);
                if (editor == null)
                {
                    continue;
                }

                // The page model colours a value it finds invalid or failed through <property>Background.
                if (properties.Any(p => p.Name == parameter.Value + "Background"))
                {
                    editor.SetBinding(Control.BackgroundProperty, new Binding("Model." + parameter.Value + "Background"));
                }

                var label = new Label { Content = parameter.Key };
                DockPanel.SetDock(label, Dock.Left);
                var row = new DockPanel();
                row.Children.Add(label);
                row.Children.Add(editor);
                parametersPanel.Children.Add(row);
            }
        }

        /// <summary>
        /// The editor for the page model's property, bound to it (both ways where the property has a
        /// public setter); null for a property that is not a single value.
        /// </summary>
        private static FrameworkElement CreateEditor(PropertyInfo property)
        {
            bool writable = property.GetSetMethod() != null;
            var binding = new Binding("Model." + property.Name) { Mode = writable ? BindingMode.TwoWay : BindingMode.OneWay };
            Type type = property.PropertyType;

            if (type == typeof(bool))
            {
                var checkBox = new CheckBox { IsEnabled = writable };
                checkBox.SetBinding(ToggleButton.IsCheckedProperty, binding);
                return checkBox;
            }
            if (type.IsEnum)
            {
                var comboBox = new ComboBox { ItemsSource = Enum.GetValues(type), IsEnabled = writable };
                comboBox.SetBinding(Selector.SelectedItemProperty, binding);
                return comboBox;
            }
            if (type.IsPrimitive || type == typeof(string))
            {
                var textBox = new TextBox { IsReadOnly = !writable };
                textBox.SetBinding(TextBox.TextProperty, binding);
                return textBox;
            }
            return null;
        }
    }
}
