using System;
using System.ComponentModel;
using System.Windows.Forms;
using SyreLio.Core.UI.DynamicProperty;

namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors
{
    /// <summary>
    /// A class of <see cref="DropDownUITypeEditor"/> for <see cref="ProgramExecutionStyle"/>: the
    /// styles are listed by their texts and the chosen text is turned back into its style.
    /// </summary>
    public class ProgramExecutionStyleTypeEditor : DropDownUITypeEditor
    {
        protected override bool FillListBoxItems(ListBox listBox, ITypeDescriptorContext context, object value)
        {
            foreach (ProgramExecutionStyle style in Enum.GetValues(typeof(ProgramExecutionStyle)))
            {
                listBox.Items.Add(ProgramProperties.ProgramExecutionStyleToString(style));
            }

            if (value is ProgramExecutionStyle)
            {
                listBox.SelectedItem = ProgramProperties.ProgramExecutionStyleToString((ProgramExecutionStyle)value);
            }
            return true;
        }

        protected override object PrepareValidReturnValue(ListBox listBox, ITypeDescriptorContext context, object value)
        {
            if (listBox.SelectedItems.Count > 0)
            {
                return ProgramProperties.ProgramExecutionStyleFromString((string)listBox.SelectedItems[0]);
            }
            return PrepareInvalidReturnValue(context, value);
        }

        protected override object PrepareInvalidReturnValue(ITypeDescriptorContext context, object value)
        {
            return value ?? ProgramExecutionStyle.MainProgram;
        }
    }
}
