using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// Numeric text box. Value holds the number; the text shows it through a FormatConverter
    /// (rounded, or in exponent notation when very small or large) and is written back to Value
    /// when the box loses focus or Enter is pressed. The text must parse as the value Type; with
    /// ValidateRange set it must also lie between MinValue and MaxValue, and with
    /// FixRangeErrorToRangeLimits a number outside them is replaced by the nearer limit.
    /// </summary>
    public class ExponentTextBox : TextBox
    {
        #region Dependency properties

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register(
            "Value", typeof(object), typeof(ExponentTextBox),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// Lower limit in bound units; double.MinValue (the default) means none.
        /// </summary>
        public static readonly DependencyProperty MinValueProperty = DependencyProperty.Register(
            "MinValue", typeof(object), typeof(ExponentTextBox), new UIPropertyMetadata(double.MinValue, LimitChanged));

        /// <summary>
        /// Upper limit in bound units; double.MaxValue (the default) means none.
        /// </summary>
        public static readonly DependencyProperty MaxValueProperty = DependencyProperty.Register(
            "MaxValue", typeof(object), typeof(ExponentTextBox), new UIPropertyMetadata(double.MaxValue, LimitChanged));

        /// <summary>
        /// Type name of the value: "double", "float", "int", "uint", "int16", "uint16", "byte",
        /// "sbyte", "int64", "uint64", "bool".
        /// </summary>
        public static readonly DependencyProperty TypeProperty = DependencyProperty.Register(
            "Type", typeof(string), typeof(ExponentTextBox), new UIPropertyMetadata("double", TypeChanged));

        public static readonly DependencyProperty DecimalDigitsProperty = DependencyProperty.Register(
            "DecimalDigits", typeof(int), typeof(ExponentTextBox), new UIPropertyMetadata(5));

        public static readonly DependencyProperty AllowExponentProperty = DependencyProperty.Register(
            "AllowExponent", typeof(bool), typeof(ExponentTextBox), new UIPropertyMetadata(true));

        public static readonly DependencyProperty RemoveTrailingZerosProperty = DependencyProperty.Register(
            "RemoveTrailingZeros", typeof(bool), typeof(ExponentTextBox), new UIPropertyMetadata(true));

        public static readonly DependencyProperty ExponentThresholdProperty = DependencyProperty.Register(
            "ExponentThreshold", typeof(int), typeof(ExponentTextBox), new UIPropertyMetadata(4));

        /// <summary>
        /// An explicit .NET number format; when set it replaces the rounding rules.
        /// </summary>
        public static readonly DependencyProperty NumberFormatProperty = DependencyProperty.Register(
            "NumberFormat", typeof(string), typeof(ExponentTextBox), new UIPropertyMetadata(null));

        public static readonly DependencyProperty ValidateRangeProperty = DependencyProperty.Register(
            "ValidateRange", typeof(bool), typeof(ExponentTextBox), new UIPropertyMetadata(false, ValidateRangeChanged));

        public static readonly DependencyProperty FixRangeErrorToRangeLimitsProperty = DependencyProperty.Register(
            "FixRangeErrorToRangeLimits", typeof(bool), typeof(ExponentTextBox), new UIPropertyMetadata(false));

        #endregion

        private readonly ValidationRange _range = new ValidationRange();
        private readonly RangeValidationRule _rangeValidationRule = new RangeValidationRule();
        private readonly ValidationType _typeValidation = new ValidationType();
        private readonly TypeValidationRule _typeValidationRule = new TypeValidationRule();

        public ExponentTextBox()
        {
            RefreshRange();
            UpdateTextBinding();
        }

        #region Properties

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public object MinValue
        {
            get { return GetValue(MinValueProperty); }
            set { SetValue(MinValueProperty, value); }
        }

        public object MaxValue
        {
            get { return GetValue(MaxValueProperty); }
            set { SetValue(MaxValueProperty, value); }
        }

        public string Type
        {
            get { return (string)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }

        public int DecimalDigits
        {
            get { return (int)GetValue(DecimalDigitsProperty); }
            set { SetValue(DecimalDigitsProperty, value); }
        }

        public bool AllowExponent
        {
            get { return (bool)GetValue(AllowExponentProperty); }
            set { SetValue(AllowExponentProperty, value); }
        }

        public bool RemoveTrailingZeros
        {
            get { return (bool)GetValue(RemoveTrailingZerosProperty); }
            set { SetValue(RemoveTrailingZerosProperty, value); }
        }

        public int ExponentThreshold
        {
            get { return (int)GetValue(ExponentThresholdProperty); }
            set { SetValue(ExponentThresholdProperty, value); }
        }

        public string NumberFormat
        {
            get { return (string)GetValue(NumberFormatProperty); }
            set { SetValue(NumberFormatProperty, value); }
        }

        public bool ValidateRange
        {
            get { return (bool)GetValue(ValidateRangeProperty); }
            set { SetValue(ValidateRangeProperty, value); }
        }

        public bool FixRangeErrorToRangeLimits
        {
            get { return (bool)GetValue(FixRangeErrorToRangeLimitsProperty); }
            set { SetValue(FixRangeErrorToRangeLimitsProperty, value); }
        }

        /// <summary>
        /// The limits in shown units, as the range rule checks them.
        /// </summary>
        protected virtual ValidationRange Range
        {
            get { return _range; }
        }

        protected virtual RangeValidationRule RangeValidationRule
        {
            get { return _rangeValidationRule; }
        }

        protected virtual ValidationType TypeValidation
        {
            get { return _typeValidation; }
        }

        protected virtual TypeValidationRule TypeValidationRule
        {
            get { return _typeValidationRule; }
        }

        #endregion

        #region Text binding

        /// <summary>
        /// The validated value as text: the first converted value, the Value of the box behind a
        /// binding expression, or the value itself; null when there is none.
        /// </summary>
        public static string GetBoundValue(object value)
        {
            var values = value as object[];
            if (values != null)
            {
                value = values.Length > 0 ? values[0] : null;
            }

            var expression = value as BindingExpressionBase;
            if (expression != null)
            {
                var box = expression.Target as ExponentTextBox;
                value = box != null ? box.Value : null;
            }

            if (value == null || value == DependencyProperty.UnsetValue || value == Binding.DoNothing)
            {
                return null;
            }

            if (value is double)
            {
                return ((double)value).ToString("R", CultureInfo.CurrentCulture);
            }

            if (value is float)
            {
                return ((float)value).ToString("R", CultureInfo.CurrentCulture);
            }

            return Convert.ToString(value, CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Adds the converter inputs, in the order FormatConverter reads them: the value, then the
        /// format settings. Derived boxes add theirs after these.
        /// </summary>
        protected virtual void AddTextBindings(MultiBinding textBinding)
        {
            textBinding.Bindings.Add(new Binding("Value") { RelativeSource = RelativeSource.Self, Mode = BindingMode.TwoWay });
            textBinding.Bindings.Add(new Binding("Type") { RelativeSource = RelativeSource.Self, Mode = BindingMode.OneWay });
            textBinding.Bindings.Add(new Binding("DecimalDigits") { RelativeSource = RelativeSource.Self, Mode = BindingMode.OneWay });
            textBinding.Bindings.Add(new Binding("AllowExponent") { RelativeSource = RelativeSource.Self, Mode = BindingMode.OneWay });
            textBinding.Bindings.Add(new Binding("RemoveTrailingZeros") { RelativeSource = RelativeSource.Self, Mode = BindingMode.OneWay });
            textBinding.Bindings.Add(new Binding("ExponentThreshold") { RelativeSource = RelativeSource.Self, Mode = BindingMode.OneWay });
            textBinding.Bindings.Add(new Binding("NumberFormat") { RelativeSource = RelativeSource.Self, Mode = BindingMode.OneWay });
        }

        protected virtual FormatConverter GetTextConverter()
        {
            return new FormatConverter();
        }

        /// <summary>
        /// A limit or value as the number it stands for, boxed as double; null when it is none.
        /// </summary>
        protected virtual object GetActualValue(object newValue)
        {
            double result;
            if (FormatConverter.TryGetDouble(newValue, out result))
            {
                return result;
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the text binding, so the text is formatted again and the current rules apply.
        /// </summary>
        protected void UpdateTextBinding()
        {
            var textBinding = new MultiBinding
            {
                Converter = GetTextConverter(),
                Mode = BindingMode.TwoWay,
                UpdateSourceTrigger = UpdateSourceTrigger.Explicit,
                ValidatesOnExceptions = true,
                NotifyOnValidationError = true
            };
            AddTextBindings(textBinding);

            TypeValidation.Type = Type;
            TypeValidationRule.ValidationType = TypeValidation;
            textBinding.ValidationRules.Add(TypeValidationRule);

            if (ValidateRange)
            {
                RangeValidationRule.Range = Range;
                textBinding.ValidationRules.Add(RangeValidationRule);
            }

            SetBinding(TextProperty, textBinding);
        }

        #endregion

        #region Committing the text

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                CommitText();
            }

            base.OnKeyDown(e);
        }

        protected override void OnLostKeyboardFocus(KeyboardFocusChangedEventArgs e)
        {
            base.OnLostKeyboardFocus(e);
            CommitText();
        }

        /// <summary>
        /// Writes edited text back to Value, first moving an out-of-range number to the nearer
        /// limit when FixRangeErrorToRangeLimits is set.
        /// </summary>
        public void CommitText()
        {
            // Only text changed since it was last shown is written back, so leaving an untouched
            // box does not rewrite Value.
            var expression = BindingOperations.GetMultiBindingExpression(this, TextProperty);
            if (expression == null || !expression.IsDirty)
            {
                return;
            }

            if (ValidateRange && FixRangeErrorToRangeLimits)
            {
                FixTextToRange();
            }

            expression.UpdateSource();
        }

        private void FixTextToRange()
        {
            double value, min, max;
            if (!FormatConverter.TryGetDouble(Text, out value))
            {
                return;
            }

            if (FormatConverter.TryGetDouble(Range.Min, out min) && value < min)
            {
                SetCurrentValue(TextProperty, min.ToString("R", CultureInfo.CurrentCulture));
            }
            else if (FormatConverter.TryGetDouble(Range.Max, out max) && value > max)
            {
                SetCurrentValue(TextProperty, max.ToString("R", CultureInfo.CurrentCulture));
            }
        }

        #endregion

        #region Callbacks

        /// <summary>
        /// Brings both limits to shown units; the double.MinValue and double.MaxValue defaults
        /// leave that side open.
        /// </summary>
        private void RefreshRange()
        {
            var min = GetActualValue(MinValue);
            Range.Min = min is double && (double)min == double.MinValue ? null : min;
            var max = GetActualValue(MaxValue);
            Range.Max = max is double && (double)max == double.MaxValue ? null : max;
        }

        private static void LimitChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ExponentTextBox)d).RefreshRange();
        }

        private static void TypeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ExponentTextBox)d).TypeValidation.Type = (string)e.NewValue;
        }

        private static void ValidateRangeChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((ExponentTextBox)d).UpdateTextBinding();
        }

        #endregion
    }
}
