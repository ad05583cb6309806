/*
 * Keeps one object in a Freezable dependency property, so a binding can set Data and other
 * bindings can read it back.
 */
using System.Windows;

namespace SyreLio.Core.UI.WPF
{
    public class BindingProxy : Freezable
    {
        /// <summary>
        /// Freezable calls this when it clones, so it must return a new BindingProxy.
        /// </summary>
        protected override Freezable CreateInstanceCore()
        {
            return new BindingProxy();
        }

        public object Data
        {
            get { return GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        /// <summary>
        /// Data is null until it is set or bound.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
            DependencyProperty.Register("Data", typeof(object), typeof(BindingProxy), new UIPropertyMetadata(null));
    }
}
