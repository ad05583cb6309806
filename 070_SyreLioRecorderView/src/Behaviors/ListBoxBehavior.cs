/*
 * Mirrors the attached ListBox's selection into a bindable SelectedItem dependency property: each
 * SelectionChanged copies ListBox.SelectedItem into it. The flow is one-way, since the metadata
 * has no change callback, so setting SelectedItem leaves the ListBox untouched.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Recorder.View.Behaviors
{
    public class ListBoxBehavior : Behavior<ListBox>
    {
        public object SelectedItem
        {
            get { return GetValue(SelectedItemProperty); }
            set { SetValue(SelectedItemProperty, value); }
        }

        public static readonly DependencyProperty SelectedItemProperty =
            DependencyProperty.Register("SelectedItem", typeof(object), typeof(ListBoxBehavior), new UIPropertyMetadata(null));

        protected override void OnAttached()
        {
            AssociatedObject.SelectionChanged += AssociatedObject_SelectedItemChanged;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.SelectionChanged -= AssociatedObject_SelectedItemChanged;

            base.OnDetaching();
        }
        /// <summary>
        /// Reads from the ListBox rather than the event args, so with several items selected this
        /// holds the first one selected.
        /// </summary>
        private void AssociatedObject_SelectedItemChanged(object sender, SelectionChangedEventArgs e)
        {
            SelectedItem = AssociatedObject.SelectedItem;
        }
    }
}
