/*
 * Copies an element's IsEnabled state into the bindable BindingProperty so that whatever is bound
 * to it learns when the element is enabled or disabled. The copy happens only in the
 * IsEnabledChanged handler. So BindingProperty keeps its default of false, or whatever was set on
 * it, until the first change after the behavior is attached.
 */
using System.Windows;
using System.Windows.Interactivity;

namespace SyreLio.AutomatedIdentification.View.Behaviors
{
    /// <summary>
    /// Represets a behavior class to allow a view-element's IsEnabled property binding to other ViewModels.
    /// </summary>
    public class BindToIsEnabledBehavior : Behavior<UIElement>
    {
        #region Dependency Properties

        /// <summary>
        /// Defaults to false through the property metadata until the element's IsEnabled first
        /// changes.
        /// </summary>
        public static readonly DependencyProperty BindingPropertyProperty =
            DependencyProperty.Register("BindingProperty", typeof(bool), typeof(BindToIsEnabledBehavior), new PropertyMetadata(false));

        public bool BindingProperty
        {
            get
            {
                return (bool)GetValue(BindingPropertyProperty);
            }
            set
            {
                SetValue(BindingPropertyProperty, value);
            }
        }

        #endregion Dependency Properties

        #region Behavior Methods

        protected override void OnAttached()
        {
            base.OnAttached();
            // The handler is removed again in OnDetaching, so the element keeps no reference to a
            // detached behavior.
            AssociatedObject.IsEnabledChanged += AssociatedObject_IsEnabledChanged;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.IsEnabledChanged -= AssociatedObject_IsEnabledChanged;
        }

        /// <summary>
        /// Reads the current IsEnabled from AssociatedObject instead of e.NewValue; both hold the
        /// new state, so the result is the same.
        /// </summary>
        void AssociatedObject_IsEnabledChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            BindingProperty = AssociatedObject.IsEnabled;
        }

        #endregion Behavior Methods
    }
}
