/*
 * Works like the combo box behavior, but on a plain TextBox and its double TextValue. When the
 * TextBox does not have focus it shows the value through DisplayAndBufferTimeFormat. While it has
 * focus it shows the bare number. Losing focus parses the text back into TextValue unless Escape
 * was pressed. Keys are limited to digits, decimal point, Back, Return and Escape.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interactivity;
using SyreLio.Ribbons.View.Properties;

namespace SyreLio.Ribbons.View.Behavior
{
    internal class RecordingTextBoxBehavior : Behavior<TextBox>
    {
        /// <summary>
        /// Each change rewrites the TextBox text at once, with no dispatcher deferral.
        /// </summary>
        public static readonly DependencyProperty TextValueProperty =
            DependencyProperty.Register("TextValue", typeof (double), typeof (RecordingTextBoxBehavior),
                                        new PropertyMetadata(OnTextValueChanged));

        /// <summary>
        /// True from focus until Escape; only then does AssociatedObject_LostFocus store the parsed
        /// text.
        /// </summary>
        private bool updateSource;

        public double TextValue
        {
            get { return (double) GetValue(TextValueProperty); }
            set { SetValue(TextValueProperty, value); }
        }

        private static void OnTextValueChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var textBoxBehavior = d as RecordingTextBoxBehavior;

            textBoxBehavior.AssociatedObject.Text = string.Format(Resources.DisplayAndBufferTimeFormat, e.NewValue);
        }

        protected override void OnAttached()
        {
            base.OnAttached();

            AssociatedObject.KeyDown += AssociatedObject_KeyDown;
            AssociatedObject.GotFocus += AssociatedObject_GotFocus;
            AssociatedObject.LostFocus += AssociatedObject_LostFocus;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();

            AssociatedObject.KeyDown -= AssociatedObject_KeyDown;
            AssociatedObject.GotFocus -= AssociatedObject_GotFocus;
            AssociatedObject.LostFocus -= AssociatedObject_LostFocus;
        }

        private void AssociatedObject_GotFocus(object sender, RoutedEventArgs e)
        {
            updateSource = true;
            // "0.###" drops trailing zeros and keeps at most three decimals: 2.5 shows "2.5",
            // 3.14159 shows "3.142".
            AssociatedObject.Text = TextValue.ToString("0.###");
        }

        private void AssociatedObject_LostFocus(object sender, RoutedEventArgs e)
        {
            double value;
            // Parses with the current culture and no comma replacement. Text that fails to parse
            // leaves TextValue unchanged.
            if (updateSource && double.TryParse(AssociatedObject.Text, out value))
            {
                TextValue = value;
            }
            AssociatedObject.Text = string.Format(Resources.DisplayAndBufferTimeFormat, TextValue);
        }

        private void AssociatedObject_KeyDown(object sender, KeyEventArgs e)
        {
            // Relies on D0–D9 and NumPad0–NumPad9 being contiguous in the Key enum. Any other key,
            // apart from the five listed below, is swallowed, including Delete and the arrow keys.
            if (e.Key < Key.D0 || e.Key > Key.D9)
            {
                if (e.Key < Key.NumPad0 || e.Key > Key.NumPad9)
                {
                    if (e.Key != Key.Return && e.Key != Key.Escape && e.Key != Key.Back && e.Key != Key.OemPeriod &&
                        e.Key != Key.Decimal)
                    {
                        e.Handled = true;

                        return;
                    }
                }
            }
            if (e.Key == Key.Return)
            {
                LoseFocus();
            }
            else if (e.Key == Key.Escape)
            {
                // Cleared first, so the lost-focus handler discards the edit and restores the
                // formatted TextValue.
                updateSource = false;
                this.LoseFocus();
            }
        }

        private void LoseFocus()
        {
            // Moving focus out lets AssociatedObject_LostFocus commit or discard the edit;
            // ClearFocus then leaves no element with keyboard focus.
            this.AssociatedObject.MoveFocus(new TraversalRequest(FocusNavigationDirection.Right));
            Keyboard.ClearFocus();
        }
    }
}
