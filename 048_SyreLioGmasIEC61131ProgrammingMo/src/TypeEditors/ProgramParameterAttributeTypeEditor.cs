/*
 * Offers a drop-down for a program parameter's attribute: an Output value gets a single fixed
 * OUTPUT entry, and any other value gets INPUT and IN/OUT choices. The chosen list index is turned
 * back into an attribute value, and a cancelled edit keeps the incoming value or falls back to
 * Input.
 */
using System.Windows.Forms;
using SyreLio.Core.UI.DynamicProperty;

namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors
{
    public class ProgramParameterAttributeTypeEditor : DropDownUITypeEditor
    {
        protected override bool FillListBoxItems(ListBox listBox, System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            var attribute = (ProgramParameterAttribute)value;
            if (attribute == ProgramParameterAttribute.Output)
            {
                listBox.Items.Add("OUTPUT");
                listBox.SelectedIndex = 0;
            }
            else
            {
                listBox.Items.Add("INPUT");
                listBox.Items.Add("IN/OUT");
                // Input preselects index 0, and every other non-Output value preselects IN/OUT.
                listBox.SelectedIndex = attribute == ProgramParameterAttribute.Input ? 0 : 1;
            }

            return true;
        }

        protected override object PrepareValidReturnValue(ListBox listBox, System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            var attribute = (ProgramParameterAttribute)value;
            if (attribute == ProgramParameterAttribute.Output)
            {
                return ProgramParameterAttribute.Output;
            }

            // Index 0 yields the raw flag value 8, and any other index yields 8 OR 64, which is
            // 72.
            return (ProgramParameterAttribute)((listBox.SelectedIndex == 0) ? 8 : 8 | 64);
        }

        protected override object PrepareInvalidReturnValue(System.ComponentModel.ITypeDescriptorContext context, object value)
        {
            return value ?? ProgramParameterAttribute.Input;
        }
    }
}
