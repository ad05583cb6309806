/*
 * A WPF validation rule that ignores the value being checked. It fails whenever the IPropItem in
 * its Context has a non-empty ErrorMessage, and shows that message as the error. The Context is a
 * Freezable so the item can be supplied as a bindable dependency property.
 */
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Core.PropertyGrid
{
    public class ErrorMessageValidationRule : ValidationRule
    {
        public ErrorMessageValidationContext Context { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // Context must be set. Only the item's state at validation time decides the result;
            // the value and culture are not used.
            if (Context.PropItem != null && !string.IsNullOrEmpty(Context.PropItem.ErrorMessage))
            {
                return new ValidationResult(false, Context.PropItem.ErrorMessage);
            }

            return new ValidationResult(true, null);
        }
    }


    public class ErrorMessageValidationContext : Freezable
    {
        public static readonly DependencyProperty PropItemProperty = DependencyProperty.Register("PropItem",
            typeof(IPropItem), typeof(ErrorMessageValidationContext),
            new UIPropertyMetadata(null));

        public IPropItem PropItem
        {
            get { return (IPropItem)GetValue(PropItemProperty); }
            set { SetValue(PropItemProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            return this;
        }
    }
}
