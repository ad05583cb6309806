using System.Windows;

namespace SyreLio.View.Tools.ParameterExplorer.ValidationRules
{
    /// <summary>
    /// Holds the settings for TypeValidationRules as dependency properties, which a ValidationRule
    /// cannot have itself. As a Freezable it can take part in bindings when declared in XAML.
    /// </summary>
    public class TypeParameter : Freezable
    {
        #region DependencyProperties
        /// <summary>
        /// The dependency property for the hex flag.
        /// </summary>
        public static readonly DependencyProperty IsHexProperty = DependencyProperty.Register(
            "IsHex",
            typeof(bool),
            typeof(TypeParameter),
            new UIPropertyMetadata(false));

        /// <summary>
        /// Gets or sets whether the value is given in hex format.
        /// </summary>
        public bool IsHex
        {
            // Defaults to false, which selects decimal parsing.
            get { return (bool)GetValue(IsHexProperty); }
            set { SetValue(IsHexProperty, value); }
        } // END IsHex DependencyProperty property wrapper

        /// <summary>
        /// The dependency property for the property type.
        /// </summary>
        public static readonly DependencyProperty PropertyTypeProperty = DependencyProperty.Register(
            "PropertyType",
            typeof(System.Type),
            typeof(TypeParameter),
            new UIPropertyMetadata(null));

        /// <summary>
        /// Gets or sets the type the value is validated against.
        /// </summary>
        public System.Type PropertyType
        {
            // Null by default, in which case the rule reports every value invalid.
            get { return (System.Type)GetValue(PropertyTypeProperty); }
            set { SetValue(PropertyTypeProperty, value); }
        } // END PropertyType DependencyProperty property wrapper
        #endregion
        protected override Freezable CreateInstanceCore()
        {
            return this;
        }

    }
}
