/*
 * Watches a ComboBox's selection and either pushes each new choice to the bound source or, while
 * the template's "ComboBoxToggleButton" is not hit-test visible, puts the previous item back.
 * Putting it back raises SelectionChanged again, and the handleSelection flag swallows that one
 * event.
 */
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using SyreLio.Core.UI.WPF.Utils;
using System.Windows.Interactivity;
using System.Windows;

namespace SyreLio.Core.PropertyGrid
{
    public class SelectionChangedBehavior : Behavior<ComboBox>
    {
        protected override void OnAttached()
        {
            AssociatedObject.AddHandler(Selector.SelectionChangedEvent, new SelectionChangedEventHandler(OnSelectionChanged));
        }

        private bool handleSelection = true;
        protected void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (!handleSelection) // can't update back to original value, so return 
            {
                handleSelection = true;
                return;
            }
            if (((ComboBox)sender).SelectedItem == null) return;
            ToggleButton Toggle = VisualUtils.FindVisualChildByName<ToggleButton>(AssociatedObject, "ComboBoxToggleButton");
            // Reverting needs a previous item, so a first selection with nothing removed is pushed
            // to the source instead.
            if (Toggle != null && !Toggle.IsHitTestVisible && e.RemovedItems != null && e.RemovedItems.Count > 0)
            {
                handleSelection = false;
                AssociatedObject.SelectedItem = e.RemovedItems[0];
            }
            else
            {
                //update the binding expression for the selected value
                var bindingExpr = ((ComboBox)sender).GetBindingExpression(Selector.SelectedItemProperty);
                // The SelectedItem binding is preferred; the SelectedValue binding is used only
                // when SelectedItem has none.
                if (bindingExpr == null)
                    bindingExpr = ((ComboBox)sender).GetBindingExpression(Selector.SelectedValueProperty);
                if (bindingExpr != null)
                    bindingExpr.UpdateSource();
            }
        }
    }
}
