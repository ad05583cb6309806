using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// An InputTextPanel with a choice above the text box, e.g. the project to copy a program
    /// into. Changing the choice validates the text again.
    /// </summary>
    public class InputTextComboPanel : InputTextPanel
    {
        private readonly ComboBox comboBox = new ComboBox { Margin = new Thickness(0, 0, 0, 8) };

        public InputTextComboPanel(IEnumerable<string> items, string selected, string text)
            : base(text)
        {
            comboBox.ItemsSource = new List<string>(items);
            comboBox.SelectedItem = selected;
            comboBox.SelectionChanged += (s, e) => Validate();
            Panel.Children.Insert(0, comboBox);
        }

        /// <summary>
        /// Gets or sets the chosen item.
        /// </summary>
        public string ComboSelected
        {
            get { return comboBox.SelectedItem as string; }
            set { comboBox.SelectedItem = value; }
        }
    }
}
