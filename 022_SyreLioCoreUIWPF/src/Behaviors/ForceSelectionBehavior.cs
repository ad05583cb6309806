/*
 * Keeps a Selector from staying without a selection: on load and after every selection change, a
 * null SelectedItem makes it select index 0.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Interactivity;

namespace SyreLio.Core.UI.WPF.Behaviors
{
    public class ForceSelectionBehavior : Behavior<Selector>
    {
        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.SelectionChanged += AssociatedObject_SelectionChanged;
            AssociatedObject.Loaded += AssociatedObject_Loaded;
        }

        protected override void OnDetaching()
        {
            base.OnDetaching();
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectionChanged;
            AssociatedObject.Loaded -= AssociatedObject_Loaded;
        }

        #region Private

        private void AssociatedObject_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectFirstItemIfNeeded();
        }

        private void AssociatedObject_Loaded(object sender, RoutedEventArgs e)
        {
            SelectFirstItemIfNeeded();
        }

        /// <summary>
        /// Setting the index raises SelectionChanged, which calls back here. The null check is what
        /// ends that cycle once an item is selected.
        /// </summary>
        private void SelectFirstItemIfNeeded()
        {
            if (AssociatedObject.SelectedItem == null)
            {
                AssociatedObject.SelectedIndex = 0;
            }
        }

        #endregion
    }
}
