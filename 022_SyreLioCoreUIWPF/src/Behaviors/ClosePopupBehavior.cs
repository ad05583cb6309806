/*
 * Closes the attached Popup when Escape is pressed inside it and whenever the bound
 * CloseOnPrpoerty takes a new value. The key handler is hooked on attach and unhooked on detach.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
    public class ClosePopupBehavior : Behavior<Popup>
    {
        public static readonly DependencyProperty CloseOnPrpoertyProperty =
            DependencyProperty.Register("CloseOnPrpoerty", typeof(object), typeof(ClosePopupBehavior), new PropertyMetadata(null, CloseOnPrpoertyChanged));

        public object CloseOnPrpoerty
        {
            get { return GetValue(CloseOnPrpoertyProperty); }
            set { SetValue(CloseOnPrpoertyProperty, value); }
        }

        /// <summary>
        /// The new value itself is ignored, and any change closes an open popup. Before attachment
        /// AssociatedObject is null and nothing happens.
        /// </summary>
        private static void CloseOnPrpoertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ClosePopupBehavior popupClose = (d as ClosePopupBehavior);
            if (popupClose.AssociatedObject != null && popupClose.AssociatedObject.IsOpen)
            {
                popupClose.AssociatedObject.IsOpen = false;
            }
        }

        #region Protected

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.PreviewKeyDown += AssociatedObject_PreviewKeyDown;
        }

        /// <summary>
        /// PreviewKeyDown tunnels to the popup before the focused child's KeyDown, so Escape closes
        /// it even if that child would handle the key.
        /// </summary>
        private void AssociatedObject_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                this.AssociatedObject.IsOpen = false;
            }
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.PreviewKeyDown -= AssociatedObject_PreviewKeyDown;
        }

        #endregion
    }
}
