/*
 * Supplies a property-grid drop-down that edits a uint bit mask through four checkboxes, one for
 * each I/O kind: bit 0 is digital input, bit 1 digital output, bit 2 analog input and bit 3 analog
 * output. The one ListView built in the constructor is reused for every edit. Each edit refills
 * it, ticks items from the incoming value, shows it through the editor service and then reads the
 * ticks back into a new mask. Double-clicking the list closes the drop-down, which ends the edit.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Controls.Properties;

namespace SyreLio.Core.Controls.TargetEditor
{
    public class IOModuleTypeEditor : UITypeEditor
    {
        readonly ListView control;
        /// <summary>
        /// Kept in a field so the double-click handler can close the drop-down that EditValue
        /// opened.
        /// </summary>
        IWindowsFormsEditorService formsEditorService;

        void ListBoxMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (formsEditorService != null)
            {
                formsEditorService.CloseDropDown();
            }
        }

        public IOModuleTypeEditor()
        {
            control = new ListView()
                         {
                             CheckBoxes = true
                         };
            control.MouseDoubleClick += new MouseEventHandler(ListBoxMouseDoubleClick);
        }

        public override bool GetPaintValueSupported(ITypeDescriptorContext context) { return false; }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.DropDown;
        }

        public override bool IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            // When the host provides no editor service, the value is returned unchanged.
            formsEditorService = provider.GetService(typeof(IWindowsFormsEditorService)) as IWindowsFormsEditorService;
            if (formsEditorService == null)
            {
                return value;
            }

            // Items are cleared first because the same control is reused between edits.
            control.Items.Clear();
            var digitalIn = control.Items.Add(Properties.Resources.DigitalInput);
            var digitalOut = control.Items.Add(Properties.Resources.DigitalOutput);
            var analogIn = control.Items.Add(Properties.Resources.AnalogInput);
            var analogOut = control.Items.Add(Properties.Resources.AnalogOutput);

            // The boxed value must be a uint, because any other boxed type makes this cast throw.
            // For example, 5 (binary 0101) ticks Digital input and Analog input.
            var val = new BitHelper32((uint)value);

            digitalIn.Checked = val.IsBitSet(0);
            digitalOut.Checked = val.IsBitSet(1);
            analogIn.Checked = val.IsBitSet(2);
            analogOut.Checked = val.IsBitSet(3);

            // Blocks until the drop-down closes.
            formsEditorService.DropDownControl(control);

            // Starting from 0 means bits above 3 in the incoming value are dropped. An empty
            // selection returns 0.
            val.Value = 0;

            if (control.CheckedIndices.Count > 0)
            {
                if (digitalIn.Checked)
                    val.ToggleBit(0);

                if (digitalOut.Checked)
                    val.ToggleBit(1);

                if (analogIn.Checked)
                    val.ToggleBit(2);

                if (analogOut.Checked)
                    val.ToggleBit(3);
            }

            value = val.Value;

            return value;
        }
    }
}
