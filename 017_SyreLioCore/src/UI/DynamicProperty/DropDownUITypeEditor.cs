/*
 * Base for property-grid editors that show a drop-down ListBox: EditValue fetches the Windows
 * Forms editor service, lets the subclass fill a new list, shows it, and returns the first
 * selected item. Double-clicking an entry closes the drop-down, and the list is unhooked and
 * disposed after each use. When no service is found, filling fails or nothing is selected, the
 * incoming value comes back unchanged, or 0 if it was null.
 */
using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows.Forms;
using Design = System.Windows.Forms.Design;

namespace SyreLio.Core.UI.DynamicProperty
{
    public abstract class DropDownUITypeEditor : UITypeEditor
    {
        /// <summary>
        /// Subclasses return false when there is nothing to show; EditValue then disposes the list
        /// and keeps the current value.
        /// </summary>
        protected abstract bool FillListBoxItems(ListBox listBox, ITypeDescriptorContext context, object value);
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return System.Drawing.Design.UITypeEditorEditStyle.DropDown;
        }

        public override bool IsDropDownResizable
        {
            get
            {
                return true;
            }
        }

        protected WeakReference EditorService;

        protected bool LoadEditorService(IServiceProvider provider)
        {
            EditorService = new WeakReference(provider.GetService(typeof(Design.IWindowsFormsEditorService)) as Design.IWindowsFormsEditorService);
            // IsAlive is false when the provider returned no editor service, because the reference
            // then wraps null.
            return EditorService.IsAlive;
        }

        void OnMouseDoubleClick(object sender, MouseEventArgs e)
        {
            if (EditorService.IsAlive)
                ((Design.IWindowsFormsEditorService)EditorService.Target).CloseDropDown();
        }

        protected ListBox CreateListBox()
        {
            ListBox Result = new ListBox();
            Result.MouseDoubleClick += OnMouseDoubleClick;
            return Result;
        }

        protected void DisposeListBox(ListBox control)
        {
            control.MouseDoubleClick -= OnMouseDoubleClick;
            control.Dispose();
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            EditorService = new WeakReference(provider.GetService(typeof(Design.IWindowsFormsEditorService)) as Design.IWindowsFormsEditorService);
            if (!LoadEditorService(provider))
                return PrepareInvalidReturnValue(context, value);
            ListBox listBox = CreateListBox();
            if (!FillListBoxItems(listBox, context, value))
            {
                DisposeListBox(listBox);
                return PrepareInvalidReturnValue(context, value);
            }
            ((Design.IWindowsFormsEditorService)EditorService.Target).DropDownControl(listBox);
            // DropDownControl blocks until the drop-down closes, so the selection is read only
            // after the user has picked or dismissed it.
            value = PrepareValidReturnValue(listBox, context, value);
            DisposeListBox(listBox);
            return value;
        }

        protected virtual object PrepareValidReturnValue(ListBox listBox, ITypeDescriptorContext context, object value)
        {
            if (listBox.SelectedItems.Count > 0)
                return listBox.SelectedItems[0];
            else
                return PrepareInvalidReturnValue(context, value);
        }

        protected virtual object PrepareInvalidReturnValue(ITypeDescriptorContext context, object value)
        {
            // A null value becomes the boxed integer 0.
            return value ?? 0;
        }
    }
}
