/*
 * Trigger action that selects a ComboBox's first item when nothing is selected, leaving an
 * existing selection unchanged.
 */
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SyreLio.Tuner.View.Actions
{
    public class SelectDefaultNone : TriggerAction<ComboBox>
    {
        protected override void Invoke(object parameter)
        {
            if (this.AssociatedObject.SelectedItem == null)
            {
                this.AssociatedObject.SelectedIndex = 0;
            }
        }
    }
}
