/*
 * Shows a hint element when the items panel inside an ItemsControl is wider than the control, so
 * some items are cut off. Once the control has loaded, the behavior finds a Panel in its visual
 * tree with VisualUtils.GetVisualChild. It then hooks one handler to the SizeChanged events of
 * both the panel and the control. Detaching removes those handlers again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using SyreLio.Core.UI.WPF.Utils;

namespace SyreLio.Recorder.View.Behaviors
{
    public class CutListBehavior : Behavior<ItemsControl>
    {
        #region HintElement

        public static readonly DependencyProperty HintElementProperty = DependencyProperty.Register(
                "HintElement",
                typeof(UIElement),
                typeof(CutListBehavior), new PropertyMetadata(null)
                );

        public UIElement HintElement
        {
            get { return (UIElement)GetValue(HintElementProperty); }
            set { SetValue(HintElementProperty, value); }
        }

        #endregion

        /// <summary>
        /// Set on Loaded. If it stays null, no size tracking is set up and the hint is never
        /// toggled.
        /// </summary>
        Panel childPanel;

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += AssociatedObject_Loaded;
            base.OnAttached();
        }

        void childPanel_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Without a hint element there is nothing to show or hide, so size changes are
            // ignored.
            if (HintElement == null)
            {
                return;
            }
            // Example: a panel 500 wide inside a 300-wide control shows the hint. Once the panel
            // is 300 or narrower, the hint collapses.
            if (childPanel.ActualWidth > AssociatedObject.ActualWidth)
            {
                HintElement.Visibility = Visibility.Visible;
            }
            else
            {
                HintElement.Visibility = Visibility.Collapsed;
            }
        }

        void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            childPanel = VisualUtils.GetVisualChild<Panel>(AssociatedObject);
            if (childPanel != null)
            {
                childPanel.SizeChanged += childPanel_SizeChanged;
                // Both sources matter: the panel's width changes with its items, and the control's
                // width changes when it is resized.
                AssociatedObject.SizeChanged += childPanel_SizeChanged;
            }

        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
            AssociatedObject.SizeChanged -= childPanel_SizeChanged;
            if (childPanel != null)
            {
                childPanel.SizeChanged -= childPanel_SizeChanged;
            }
        }
    }
}
