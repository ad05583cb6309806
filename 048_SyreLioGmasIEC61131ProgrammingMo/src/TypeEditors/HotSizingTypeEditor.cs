using System;
using System.ComponentModel;
using System.Drawing.Design;
using System.Windows;
using SyreLio.Core.UI;
using SyreLio.Core.WPF.ControlHost;
using SyreLio.GmasIEC61131Programming.Model.Properties;

namespace SyreLio.GmasIEC61131Programming.Model.TypeEditors
{
    /// <summary>
    /// A class of <see cref="UITypeEditor"/> for <see cref="HotSizingItems"/>: a copy of the items is
    /// edited in <see cref="HotSizingControl"/> in a modal window and taken only when it is closed
    /// with OK.
    /// </summary>
    public class HotSizingTypeEditor : UITypeEditor
    {
        public override bool GetPaintValueSupported(ITypeDescriptorContext context)
        {
            return false;
        }

        public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
        {
            return UITypeEditorEditStyle.Modal;
        }

        public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
        {
            var items = value as HotSizingItems;
            if (items == null)
            {
                return value;
            }

            var edited = (HotSizingItems)items.Clone();
            var window = new ControlHostWindow(new HotSizingControl(edited), Resources.Model_Cancel, Resources.Model_OK, string.Empty, MessageResult.OK)
            {
                Title = Resources.HotSizing_AllocateVariables,
                ResizeMode = ResizeMode.CanResizeWithGrip
            };

            var owner = MainWindowHolder.Instance.MainWindow;
            if (owner != null && owner.IsLoaded)
            {
                window.Owner = owner;
            }

            return window.ShowMessageDialog() == MessageResult.OK ? edited : value;
        }
    }
}
