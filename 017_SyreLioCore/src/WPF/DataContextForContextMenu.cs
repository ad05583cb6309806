/*
 * Freezable that exposes the DataContext it inherits as MyObject, so that markup outside the
 * visual tree can bind to it.
 */
using System.Windows;
using System.Windows.Data;

namespace SyreLio.Core.WPF
{
    public class DataContextForContextMenu : Freezable
    {
        public static readonly DependencyProperty MyObjectProperty =
            DependencyProperty.Register("MyObject", typeof(object), typeof(DataContextForContextMenu), new UIPropertyMetadata(null));

        public DataContextForContextMenu()
        {
            // A Binding with no path or source yields the DataContext itself.
            BindingOperations.SetBinding(this, MyObjectProperty, new Binding());
        }

        public object MyObject
        {
            get { return GetValue(MyObjectProperty); }
            set { SetValue(MyObjectProperty, value); }
        }

        protected override Freezable CreateInstanceCore()
        {
            // Returning this means a Freezable copy gives back this same instance.
            return this;
        }
    }
}
