/*
 * Opens a modal font dialog limited to fixed-pitch fonts, starting from the current Font or from
 * Courier New 10 when the value is not a Font; cancelling returns that starting font.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Drawing.Design;

namespace SyreLio.Core.UI.DynamicProperty
{
    public class FixedPitchOnlyFontEditor : UITypeEditor
    {
        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var currentVal = (value as Font ?? new Font("Courier New", 10, FontStyle.Regular));
            var dlg = new FontDialog { Font = currentVal, FixedPitchOnly = true };
            var result = dlg.ShowDialog();
            return result != DialogResult.OK ? currentVal : dlg.Font;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.Modal;
        }
    }
}
