// Stand-in for Xceed.Wpf.Toolkit (Extended WPF Toolkit): up-down control for a nullable double,
// kept between Minimum and Maximum when they are set.
using System.Windows;
using Xceed.Wpf.Toolkit.Core.Converters;
using Xceed.Wpf.Toolkit.Primitives;

namespace Xceed.Wpf.Toolkit
{
    public class DoubleUpDown : UpDownBase<double?>
    {
        public static readonly DependencyProperty MinimumProperty = DependencyProperty.Register(
            "Minimum", typeof(double?), typeof(DoubleUpDown), new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty MaximumProperty = DependencyProperty.Register(
            "Maximum", typeof(double?), typeof(DoubleUpDown), new PropertyMetadata(null, OnRangeChanged));

        public static readonly DependencyProperty IncrementProperty = DependencyProperty.Register(
            "Increment", typeof(double?), typeof(DoubleUpDown), new PropertyMetadata(1d));

        public double? Minimum
        {
            get { return (double?)GetValue(MinimumProperty); }
            set { SetValue(MinimumProperty, value); }
        }

        public double? Maximum
        {
            get { return (double?)GetValue(MaximumProperty); }
            set { SetValue(MaximumProperty, value); }
        }

        public double? Increment
        {
            get { return (double?)GetValue(IncrementProperty); }
            set { SetValue(IncrementProperty, value); }
        }

        private static void OnRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            d.CoerceValue(ValueProperty);
        }

        protected override object OnCoerceValue(object newValue)
        {
            var value = newValue as double?;
            if (value == null)
                return newValue;
            if (Minimum != null && value < Minimum)
                return Minimum;
            if (Maximum != null && value > Maximum)
                return Maximum;
            return value;
        }

        protected override void OnIncrement()
        {
            if (Value != null && Increment != null)
                Value = Value + Increment;
        }

        protected override void OnDecrement()
        {
            if (Value != null && Increment != null)
                Value = Value - Increment;
        }

        protected override string ConvertValueToText()
        {
            return NumberTextConverter.ToText(Value, CultureInfo);
        }

        protected override double? ConvertTextToValue(string text)
        {
            return NumberTextConverter.FromText(text, CultureInfo, Value);
        }

        private System.Globalization.CultureInfo CultureInfo
        {
            get { return System.Globalization.CultureInfo.CurrentCulture; }
        }
    }
}
