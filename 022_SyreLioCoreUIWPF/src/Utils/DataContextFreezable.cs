/*
 * Freezable exposing a DataContext property that the constructor binds, with an empty Binding, to
 * the data context it inherits, so resources can reference that context.
 */
using System.Windows;

namespace SyreLio.Core.UI.WPF.Utils
{
    public class DataContextFreezable : Freezable
    {
        public static readonly DependencyProperty DataContextProperty = FrameworkElement.DataContextProperty.AddOwner(typeof(DataContextFreezable));

        public DataContextFreezable()
        {
            System.Windows.Data.BindingOperations.SetBinding(this, DataContextProperty, new System.Windows.Data.Binding());
        }

        public object DataContext
        {
            get { return GetValue(DataContextProperty); }
            set { SetValue(DataContextProperty, value); }
        }

        /// <summary>
        /// Freezable needs this to create new instances when it clones.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new DataContextFreezable();
        }
    }
}
