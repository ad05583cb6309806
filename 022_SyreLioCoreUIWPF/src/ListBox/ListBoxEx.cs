namespace SyreLio.Core.UI.WPF.ListBox
{
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// A list box that keeps a multiple selection when a selected item is pressed, so the whole
    /// selection can be dragged; a press and release without a drag then selects that item
    /// alone, as a plain list box would have done at once.
    /// </summary>
    public class ListBoxEx : System.Windows.Controls.ListBox
    {
        protected override DependencyObject GetContainerForItemOverride()
        {
            return new ListBoxItemEx();
        }

        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is ListBoxItemEx;
        }
    }

    /// <summary>
    /// Item container of ListBoxEx: defers the selection change of a press on a selected item to
    /// the release.
    /// </summary>
    public class ListBoxItemEx : ListBoxItem
    {
        private bool _deferSelection;

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            if (e.ClickCount == 1 && IsSelected && Keyboard.Modifiers == ModifierKeys.None)
            {
                _deferSelection = true;
                Focus();
                e.Handled = true;
                return;
            }

            base.OnMouseLeftButtonDown(e);
        }

        protected override void OnMouseLeftButtonUp(MouseButtonEventArgs e)
        {
            if (_deferSelection)
            {
                _deferSelection = false;
                base.OnMouseLeftButtonDown(e);
            }

            base.OnMouseLeftButtonUp(e);
        }

        protected override void OnMouseLeave(MouseEventArgs e)
        {
            // Leaving the item with the button down is a drag: the selection stays as it is.
            _deferSelection = false;
            base.OnMouseLeave(e);
        }
    }
}
