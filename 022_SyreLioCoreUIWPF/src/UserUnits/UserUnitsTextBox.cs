/*
 * Numeric text box whose bounds are rescaled by display-unit or DS402 factors, and which keeps its
 * validation objects in step with those unit settings. Each unit property's change callback copies
 * the new value into the UserUnitsValidationRange and UserUnitsValidationType instances that the
 * validation rules read. All callbacks except the OriginalTypeInt one then call UpdateRange, which
 * converts MinValue and MaxValue through GetActualValue and refreshes the text binding when a
 * bound changed. AddTextBindings feeds the same settings into the text multibinding, so
 * UserUnitsFormatConverter runs again whenever one of them changes.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.UI.WPF.ValidationRules;
using GalaSoft.MvvmLight.Messaging;

namespace SyreLio.Core.UI.WPF.UserUnits
{
    /// <summary>
    /// Holds the text box's unit settings for the range rule. Its properties are registered without
    /// metadata, so they start at 0 or false and change only when a UserUnitsTextBox callback
    /// copies a new value in; a setting left at the text box default, such as a factor of 1, is
    /// never copied.
    /// </summary>
    public class UserUnitsValidationRange : ValidationRange
    {
        public static readonly DependencyProperty UseDS402UnitsProperty = DependencyProperty.Register(
            "UseDS402Units", typeof (bool), typeof (UserUnitsValidationRange));

        public static readonly DependencyProperty DS402UnitsFactorProperty = DependencyProperty.Register(
            "DS402UnitsFactor", typeof (double), typeof (UserUnitsValidationRange));


        public static readonly DependencyProperty SelectedDisplayUnitsProperty = DependencyProperty.Register(
            "SelectedDisplayUnits", typeof (int), typeof (UserUnitsValidationRange));

        public static readonly DependencyProperty DisplayUnitsFactorProperty = DependencyProperty.Register(
            "DisplayUnitsFactor", typeof (double), typeof (UserUnitsValidationRange));
        public static readonly DependencyProperty OriginalTypeIntProperty = DependencyProperty.Register(
            "OriginalTypeInt", typeof(bool), typeof(UserUnitsValidationRange));

        public bool UseDS402Units
        {
            get { return (bool)GetValue(UseDS402UnitsProperty); }
            set { SetValue(UseDS402UnitsProperty, value); }
        }
        public double DS402UnitsFactor
        {
            get { return (double)GetValue(DS402UnitsFactorProperty); }
            set { SetValue(DS402UnitsFactorProperty, value); }
        }
        public int SelectedDisplayUnits
        {
            get { return (int)GetValue(SelectedDisplayUnitsProperty); }
            set { SetValue(SelectedDisplayUnitsProperty, value); }
        }
        public double DisplayUnitsFactor
        {
            get { return (double)GetValue(DisplayUnitsFactorProperty); }
            set { SetValue(DisplayUnitsFactorProperty, value); }
        }
        public bool OriginalTypeInt
        {
            get { return (bool)GetValue(OriginalTypeIntProperty); }
            set { SetValue(OriginalTypeIntProperty, value); }
        }
    }

    /// <summary>
    /// Holds the same unit settings as UserUnitsValidationRange, here for the type rule;
    /// UserUnitsTypeValidationRule reads them to find the factor and to decide whether the scaled
    /// value must fit in an int.
    /// </summary>
    public class UserUnitsValidationType : ValidationType
    {
        public static readonly DependencyProperty UseDS402UnitsProperty = DependencyProperty.Register(
            "UseDS402Units", typeof(bool), typeof(UserUnitsValidationType));

        public static readonly DependencyProperty DS402UnitsFactorProperty = DependencyProperty.Register(
            "DS402UnitsFactor", typeof(double), typeof(UserUnitsValidationType));


        public static readonly DependencyProperty SelectedDisplayUnitsProperty = DependencyProperty.Register(
            "SelectedDisplayUnits", typeof(int), typeof(UserUnitsValidationType));

        public static readonly DependencyProperty DisplayUnitsFactorProperty = DependencyProperty.Register(
            "DisplayUnitsFactor", typeof(double), typeof(UserUnitsValidationType));
        public static readonly DependencyProperty OriginalTypeIntProperty = DependencyProperty.Register(
            "OriginalTypeInt", typeof(bool), typeof(UserUnitsValidationType));

        public bool UseDS402Units
        {
            get { return (bool)GetValue(UseDS402UnitsProperty); }
            set { SetValue(UseDS402UnitsProperty, value); }
        }
        public double DS402UnitsFactor
        {
            get { return (double)GetValue(DS402UnitsFactorProperty); }
            set { SetValue(DS402UnitsFactorProperty, value); }
        }
        public int SelectedDisplayUnits
        {
            get { return (int)GetValue(SelectedDisplayUnitsProperty); }
            set { SetValue(SelectedDisplayUnitsProperty, value); }
        }
        public double DisplayUnitsFactor
        {
            get { return (double)GetValue(DisplayUnitsFactorProperty); }
            set { SetValue(DisplayUnitsFactorProperty, value); }
        }
        public bool OriginalTypeInt
        {
            get { return (bool)GetValue(OriginalTypeIntProperty); }
            set { SetValue(OriginalTypeIntProperty, value); }
        }
    }

    public class UserUnitsTextBox : ExponentTextBox
    {
        /// <summary>
        /// With the defaults here and below (false, a factor of 1 for both factors and no unit
        /// selected), GetActualValue returns values unchanged. Change callbacks run only when a
        /// value differs from the previous one, so these defaults never reach the validation
        /// objects.
        /// </summary>
        public static readonly DependencyProperty UseDS402UnitsProperty = DependencyProperty.Register(
            "UseDS402Units", typeof (bool), typeof (UserUnitsTextBox), new UIPropertyMetadata(false, UseDS402UnitsChanged));
        public bool UseDS402Units
        {
            set { SetValue(UseDS402UnitsProperty, value); }
            get { return (bool)GetValue(UseDS402UnitsProperty); }
        }

        public static readonly DependencyProperty DS402UnitsFactorProperty = DependencyProperty.Register(
            "DS402UnitsFactor", typeof (double), typeof (UserUnitsTextBox), new UIPropertyMetadata(1d, DS402UnitsFactorChanged));
        public double DS402UnitsFactor
        {
            set { SetValue(DS402UnitsFactorProperty, value); }
            get { return (double)GetValue(DS402UnitsFactorProperty); }
        }

        /// <summary>
        /// Typed as Enum so any unit enum can be bound; the callback and GetActualValue use only
        /// its integer value, and a null value counts as 0.
        /// </summary>
        public static readonly DependencyProperty SelectedDisplayUnitsProperty =
            DependencyProperty.Register("SelectedDisplayUnits", typeof (Enum), typeof (UserUnitsTextBox),
                                        new UIPropertyMetadata(SelectedDisplayUnitsChanged));
        public Enum SelectedDisplayUnits
        {
            set { SetValue(SelectedDisplayUnitsProperty, value); }
            get { return (Enum)GetValue(SelectedDisplayUnitsProperty); }
        }

        public static readonly DependencyProperty DisplayUnitsFactorProperty =
            DependencyProperty.Register("DisplayUnitsFactor", typeof (double), typeof (UserUnitsTextBox),
                                        new UIPropertyMetadata(1d, DisplayUnitsFactorChanged));

        public double DisplayUnitsFactor
        {
            set { SetValue(DisplayUnitsFactorProperty, value); }
            get { return (double) GetValue(DisplayUnitsFactorProperty); }
        }

        public static readonly DependencyProperty OriginalTypeIntProperty = DependencyProperty.Register(
            "OriginalTypeInt", typeof (bool), typeof (UserUnitsTextBox), new UIPropertyMetadata(false, OriginalTypeIntChanged));
        public bool OriginalTypeInt
        {
            set { SetValue(OriginalTypeIntProperty, value); }
            get { return (bool) GetValue(OriginalTypeIntProperty); }

        }

        /// <summary>
        /// Each text box owns its own range, rule and type objects, and the overrides hand these
        /// unit-aware instances to ExponentTextBox. The change callbacks cast Range and
        /// TypeValidation back to the UserUnits types, so those casts throw if other types are
        /// returned here.
        /// </summary>
        private ValidationRange _range = new UserUnitsValidationRange();
        protected override ValidationRange Range { get { return _range; } }

        private RangeValidationRule _rangeRule = new UserUnitsRangeValidationRule();
        protected override RangeValidationRule RangeValidationRule { get { return _rangeRule;}}

        private UserUnitsValidationType _typeValidation = new UserUnitsValidationType();
        protected override ValidationType TypeValidation { get { return _typeValidation; } }

        private UserUnitsTypeValidationRule _typeRule = new UserUnitsTypeValidationRule();
        protected override TypeValidationRule TypeValidationRule { get { return _typeRule; } }
        /// <summary>
        /// Appends the unit settings after the base bindings, each bound to this control itself; a
        /// MultiBinding passes values to its converter in the order they were added, so the
        /// converter receives these five in this order.
        /// </summary>
        protected override void AddTextBindings(System.Windows.Data.MultiBinding textBinding)
        {
            base.AddTextBindings(textBinding);

            textBinding.Bindings.Add(new System.Windows.Data.Binding("SelectedDisplayUnits") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self) });
            textBinding.Bindings.Add(new System.Windows.Data.Binding("DisplayUnitsFactor") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self) });
            textBinding.Bindings.Add(new System.Windows.Data.Binding("UseDS402Units") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self) });
            textBinding.Bindings.Add(new System.Windows.Data.Binding("DS402UnitsFactor") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self) });
            textBinding.Bindings.Add(new System.Windows.Data.Binding("OriginalTypeInt") { RelativeSource = new System.Windows.Data.RelativeSource(System.Windows.Data.RelativeSourceMode.Self) });
        }

        protected override FormatConverter GetTextConverter()
        {
            return new UserUnitsFormatConverter();
        }

        /// <summary>
        /// Converts a bound value such as MinValue or MaxValue by the current unit settings for
        /// UpdateRange. A display unit above 0 takes priority and divides by DisplayUnitsFactor
        /// (600 with a factor of 60 gives 10); otherwise DS402 units multiply by DS402UnitsFactor
        /// (2 with a factor of 1000 gives 2000); otherwise the value passes through. A zero factor
        /// yields 0.
        /// </summary>
        protected override object GetActualValue(object newValue)
        {
            if (newValue == null)
            {
                return newValue;
            }

            if (newValue.GetType() == typeof(float))
            {
                newValue = newValue.ToString();
            }

            // Text equal to double.MaxValue as printed, with minus signs at either end, maps
            // straight to plus or minus double.MaxValue instead of being parsed, so it still
            // matches the no-bound value UpdateRange checks; a '-' anywhere in the text makes it
            // negative.
            if (newValue is string && ((string)newValue).Trim('-') == Double.MaxValue.ToString())
            {
                return double.MaxValue * (((string)newValue).Contains('-') ? (-1) : (1));
            }         

            double val = Convert.ToDouble(newValue);

            // Convert.ToInt32 of a null enum gives 0, so with no unit selected the code falls
            // through to the DS402 branch.
            if (Convert.ToInt32(SelectedDisplayUnits) > 0) // Number of units categories (RPM, RPS, QC, ..) or no factoring
            {
                if (DisplayUnitsFactor != 0)
                {
                    return val / DisplayUnitsFactor;
                }

                return 0d;
            }

            if (UseDS402Units)
            {
                if (DS402UnitsFactor != 0)
                {
                    return val * DS402UnitsFactor;
                }

                return 0d;
            }

            return val;
        }

        /// <summary>
        /// Rebuilds Range.Min and Range.Max from MinValue and MaxValue in converted units; a
        /// converted double.MinValue or double.MaxValue means no bound and is stored as null. A
        /// bound is rewritten only when it differs from the stored one, and UpdateTextBinding runs
        /// only if at least one bound was rewritten.
        /// </summary>
        public void UpdateRange()
        {
            var valueChanged = false;
            var actualMinValue = GetActualValue(MinValue);
            if (!(Range.Min is Double && ((Double)Range.Min) == (Double)actualMinValue))
            {
                // A null Range.Min together with a converted double.MinValue already means no
                // lower bound, so nothing is written. Example: MinValue -5 with display factor 10
                // converts to -0.5; that differs from a null Range.Min, so Range.Min becomes -0.5
                // and the binding is refreshed.
                if (Range.Min != null || (actualMinValue != null && (Double) actualMinValue != Double.MinValue))
                {
                    Range.Min = (Double) actualMinValue == Double.MinValue ? null : actualMinValue;
                    valueChanged = true;
                }
            }

            var actualMaxValue = GetActualValue(MaxValue);
            if (!(Range.Max is Double && ((Double) Range.Max) == (Double) actualMaxValue))
            {
                // The upper bound follows the same rule, with double.MaxValue as the no-bound
                // value.
                if (Range.Max != null || (actualMaxValue != null && (Double)actualMaxValue != Double.MaxValue))
                {
                    Range.Max = (Double)actualMaxValue == Double.MaxValue ? null : actualMaxValue;
                    valueChanged = true;
                }
            }

            if (valueChanged)
            {
                UpdateTextBinding();
            }
        }

        /// <summary>
        /// Each unit callback copies the new value into both validation objects before calling
        /// UpdateRange, so the rules see the same settings the bounds were converted with.
        /// </summary>
        private static void UseDS402UnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var t = d as UserUnitsTextBox;
            ((UserUnitsValidationRange)t.Range).UseDS402Units = (bool)args.NewValue;
            ((UserUnitsValidationType)t.TypeValidation).UseDS402Units = (bool)args.NewValue;
            t.UpdateRange();
        }

        private static void DS402UnitsFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var t = d as UserUnitsTextBox;
            ((UserUnitsValidationRange)t.Range).DS402UnitsFactor = (Double)args.NewValue;
            ((UserUnitsValidationType)t.TypeValidation).DS402UnitsFactor = (Double)args.NewValue;
            t.UpdateRange();
        }

        /// <summary>
        /// The validation objects hold SelectedDisplayUnits as int, so the enum is stored by its
        /// integer value and a null enum becomes 0.
        /// </summary>
        private static void SelectedDisplayUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var t = d as UserUnitsTextBox;
            ((UserUnitsValidationRange)t.Range).SelectedDisplayUnits = Convert.ToInt32(args.NewValue);
            ((UserUnitsValidationType)t.TypeValidation).SelectedDisplayUnits = Convert.ToInt32(args.NewValue);
            t.UpdateRange();
        }

        private static void DisplayUnitsFactorChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var t = d as UserUnitsTextBox;
            ((UserUnitsValidationRange)t.Range).DisplayUnitsFactor = (Double)args.NewValue;
            ((UserUnitsValidationType)t.TypeValidation).DisplayUnitsFactor = (Double)args.NewValue;
            t.UpdateRange();
        }

        /// <summary>
        /// GetActualValue does not read OriginalTypeInt, so the bounds do not change and
        /// UpdateRange is not called; only the validation objects receive the value.
        /// </summary>
        private static void OriginalTypeIntChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            var t = d as UserUnitsTextBox;
            ((UserUnitsValidationRange)t.Range).OriginalTypeInt = (Boolean)args.NewValue;
            ((UserUnitsValidationType)t.TypeValidation).OriginalTypeInt = (Boolean)args.NewValue;
        }
    }
}
