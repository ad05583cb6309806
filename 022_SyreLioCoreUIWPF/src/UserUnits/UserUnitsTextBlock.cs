/*
 * Shows the name of the selected display unit as the block's text. A change to UseDS402Units or
 * SelectedDisplayUnits runs OnUnitsChanged, which rebuilds Text through UU_Utils.GetUnitNameText.
 * That call uses the current unit, unit type, mask, mask format and DS402 flag. The other
 * properties have no change callback, so their new values appear only at the next refresh.
 */
namespace SyreLio.Core.UI.WPF.UserUnits
{
    using System;
    using System.Windows;
    using System.Windows.Controls;

    public class UserUnitsTextBlock : TextBlock
    {
        /// <summary>
        /// Defaults to true. When false and no unit is selected, RefreshText clears Text instead of
        /// building it.
        /// </summary>
        public static readonly DependencyProperty ShowMaskOnNullValueProperty =
            DependencyProperty.Register("ShowMaskOnNullValue", typeof(bool), typeof(UserUnitsTextBlock), new PropertyMetadata(true));

        public bool ShowMaskOnNullValue
        {
            get => (bool)GetValue(ShowMaskOnNullValueProperty);
            set => SetValue(ShowMaskOnNullValueProperty, value);
        }

        /// <summary>
        /// Defaults to Position and is passed to GetUnitNameText as the unit type.
        /// </summary>
        public static readonly DependencyProperty DispalyUnitsTypeProperty =
            DependencyProperty.Register("DispalyUnitsType", typeof(DispalyUnitsType), typeof(UserUnitsTextBlock),
                                        new UIPropertyMetadata(DispalyUnitsType.Position));

        public DispalyUnitsType DispalyUnitsType
        {
            get => (DispalyUnitsType)GetValue(DispalyUnitsTypeProperty);
            set => SetValue(DispalyUnitsTypeProperty, value);
        }

        public static readonly DependencyProperty TextMaskProperty =
            DependencyProperty.Register("TextMask", typeof(string), typeof(UserUnitsTextBlock), new UIPropertyMetadata(String.Empty));

        public string TextMask
        {
            get => (string)GetValue(TextMaskProperty);
            set => SetValue(TextMaskProperty, value);
        }

        /// <summary>
        /// Defaults to "*unit*" and is passed unchanged to GetUnitNameText with TextMask.
        /// </summary>
        public static readonly DependencyProperty MaskFormatProperty =
            DependencyProperty.Register("MaskFormat", typeof(string), typeof(UserUnitsTextBlock), new UIPropertyMetadata("*unit*"));

        public string MaskFormat
        {
            get => (string)GetValue(MaskFormatProperty);
            set => SetValue(MaskFormatProperty, value);
        }

        public static readonly DependencyProperty UseDS402UnitsProperty =
            DependencyProperty.Register("UseDS402Units", typeof(bool), typeof(UserUnitsTextBlock),
                                        new UIPropertyMetadata(false, OnUnitsChanged));

        public bool UseDS402Units
        {
            get => (bool)GetValue(UseDS402UnitsProperty);
            set { SetValue(UseDS402UnitsProperty, value); }
        }

        /// <summary>
        /// Registered with only a change callback, so the default is null, and null means no unit
        /// is selected.
        /// </summary>
        public static readonly DependencyProperty SelectedDisplayUnitsProperty =
            DependencyProperty.Register("SelectedDisplayUnits", typeof(Enum), typeof(UserUnitsTextBlock),
                                        new UIPropertyMetadata(OnUnitsChanged));

        public Enum SelectedDisplayUnits
        {
            get => (Enum)GetValue(SelectedDisplayUnitsProperty);
            set => SetValue(SelectedDisplayUnitsProperty, value);
        }

        /// <summary>
        /// The cast holds because both properties that use this callback are registered on
        /// UserUnitsTextBlock.
        /// </summary>
        public static void OnUnitsChanged(DependencyObject d, DependencyPropertyChangedEventArgs args)
        {
            ((UserUnitsTextBlock)d).RefreshText();
        }

        /// <summary>
        /// Can be called directly so that changes to TextMask, MaskFormat, DispalyUnitsType or
        /// ShowMaskOnNullValue take effect.
        /// </summary>
        public void RefreshText()
        {
            // With the default ShowMaskOnNullValue of true, a null unit still goes on to
            // GetUnitNameText.
            if (!ShowMaskOnNullValue && SelectedDisplayUnits == null)
            {
                Text = null;
                return;
            }

            Text = UU_Utils.GetUnitNameText(SelectedDisplayUnits, DispalyUnitsType, TextMask, MaskFormat, UseDS402Units);
        }
    }
}
