using System;
using System.Windows;
using System.Windows.Data;

namespace SyreLio.ErrorMapping.View
{
    /// <summary>
    /// Freezable is a base class that creates a copy of its value if it's frozen, such as datatemplates, styles
    /// used to bind data to DataContext in Style or DataTemplate
    /// </summary>
    public class DataContextFreezable : Freezable
    {
        /// <summary>
        /// Reusing FrameworkElement's DataContext property means the value can come from the
        /// element tree.
        /// </summary>
        public static readonly DependencyProperty DataContextProperty =
            FrameworkElement.DataContextProperty.AddOwner(typeof(DataContextFreezable));

        public DataContextFreezable()
        {
            // An empty Binding targets the inherited DataContext itself, so DataContext follows
            // whatever context this object inherits.
            BindingOperations.SetBinding(this, DataContextProperty, new Binding());
        }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            // This throws if WPF ever needs to clone the instance, for example when a style
            // holding it is frozen or copied.
            throw new NotImplementedException();
        }
    }
}
