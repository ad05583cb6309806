using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace SyreLio.Core.WPF.ControlHost
{
    /// <summary>
    /// A titled text box for a ControlHostWindow. Each change of the text clears Error and raises
    /// ValidateText; a handler that finds a problem sets Error, which is shown under the box.
    /// </summary>
    public class InputTextPanel : UserControl, IDataErrorProvider
    {
        private readonly TextBlock titleBlock = new TextBlock { Margin = new Thickness(0, 0, 0, 4) };
        private readonly TextBox textBox = new TextBox { MinWidth = 240 };
        private readonly TextBlock errorBlock = new TextBlock { Foreground = Brushes.Red, TextWrapping = TextWrapping.Wrap, Margin = new Thickness(0, 4, 0, 0) };
        private string error;

        public InputTextPanel()
            : this(string.Empty)
        {
        }

        public InputTextPanel(string text)
        {
            Panel = new StackPanel { Margin = new Thickness(8) };
            Panel.Children.Add(titleBlock);
            Panel.Children.Add(textBox);
            Panel.Children.Add(errorBlock);
            Content = Panel;
            textBox.Text = text ?? string.Empty;
            textBox.TextChanged += (s, e) => Validate();
            Loaded += (s, e) =>
            {
                textBox.Focus();
                textBox.SelectAll();
            };
        }

        /// <summary>
        /// Raised with the current text whenever it changes, and by Validate.
        /// </summary>
        public event ValidateTextHandler ValidateText;

        /// <summary>
        /// Gets or sets the caption shown above the text box; empty hides it.
        /// </summary>
        public string Title
        {
            get { return titleBlock.Text; }
            set
            {
                titleBlock.Text = value;
                titleBlock.Visibility = string.IsNullOrEmpty(value) ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public string Text
        {
            get { return textBox.Text; }
            set { textBox.Text = value ?? string.Empty; }
        }

        /// <summary>
        /// Gets or sets the validation error; empty or null means valid.
        /// </summary>
        public string Error
        {
            get { return error; }
            set
            {
                error = value;
                errorBlock.Text = value ?? string.Empty;
            }
        }

        /// <summary>
        /// Gets the panel holding the caption, the text box and the error line.
        /// </summary>
        protected StackPanel Panel { get; private set; }

        /// <summary>
        /// Clears Error and lets the ValidateText handlers check the text again.
        /// </summary>
        public void Validate()
        {
            Error = string.Empty;
            var handler = ValidateText;
            if (handler != null)
            {
                handler(Text, this);
            }
        }
    }
}
