namespace SyreLio.Core.UI.WPF.DoubleNumericUpDown
{
    using System;
    using System.Globalization;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Input;

    /// <summary>
    /// An ExponentTextBox whose value the Up and Down keys (and the mouse wheel, while focused)
    /// step by Increment, kept between MinValue and MaxValue.
    /// </summary>
    public class DoubleNumericUpDown : ExponentTextBox
    {
        public static readonly DependencyProperty IncrementProperty =
            DependencyProperty.Register("Increment", typeof(double), typeof(DoubleNumericUpDown), new UIPropertyMetadata(1d));

        public double Increment
        {
            get { return (double)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        /// <summary>
        /// Adds direction times Increment to the value (an empty value counts as 0).
        /// </summary>
        public void Step(int direction)
        {
            double value;
            if (!FormatConverter.TryGetDouble(Value, out value))
            {
                value = 0;
            }

            value += direction * Increment;

            double limit;
            if (FormatConverter.TryGetDouble(MinValue, out limit) && value < limit)
            {
                value = limit;
            }

            if (FormatConverter.TryGetDouble(MaxValue, out limit) && value > limit)
            {
                value = limit;
            }

            var typed = FormatConverter.ParseValue(value.ToString("R", CultureInfo.CurrentCulture), Type);
            if (typed != Binding.DoNothing)
            {
                SetCurrentValue(ValueProperty, typed);
            }
        }

        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            if (!IsReadOnly && (e.Key == Key.Up || e.Key == Key.Down))
            {
                Step(e.Key == Key.Up ? 1 : -1);
                e.Handled = true;
                return;
            }

            base.OnPreviewKeyDown(e);
        }

        protected override void OnMouseWheel(MouseWheelEventArgs e)
        {
            if (!IsReadOnly && IsKeyboardFocusWithin && e.Delta != 0)
            {
                Step(Math.Sign(e.Delta));
                e.Handled = true;
                return;
            }

            base.OnMouseWheel(e);
        }
    }
}
