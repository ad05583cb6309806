using System.Windows;

namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// The limits a RangeValidationRule checks against, in shown units. A null limit is open.
    /// A DependencyObject so derived ranges can carry bindable settings.
    /// </summary>
    public class ValidationRange : DependencyObject
    {
        public static readonly DependencyProperty MinProperty =
            DependencyProperty.Register("Min", typeof(object), typeof(ValidationRange), new UIPropertyMetadata(null));

        public static readonly DependencyProperty MaxProperty =
            DependencyProperty.Register("Max", typeof(object), typeof(ValidationRange), new UIPropertyMetadata(null));

        public object Min
        {
            get { return GetValue(MinProperty); }
            set { SetValue(MinProperty, value); }
        }

        public object Max
        {
            get { return GetValue(MaxProperty); }
            set { SetValue(MaxProperty, value); }
        }
    }

    /// <summary>
    /// The value type a TypeValidationRule checks text against, by type name ("double", "int",
    /// "uint16", ...).
    /// </summary>
    public class ValidationType : DependencyObject
    {
        public static readonly DependencyProperty TypeProperty =
            DependencyProperty.Register("Type", typeof(string), typeof(ValidationType), new UIPropertyMetadata("double"));

        public string Type
        {
            get { return (string)GetValue(TypeProperty); }
            set { SetValue(TypeProperty, value); }
        }
    }
}
