/*
 * A WPF control that carries a reference to a Column through the ParentColumn dependency property,
 * which defaults to null. Its look comes from a theme style keyed by its own type rather than an
 * inherited one.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace SyreLio.Core.UI.WPF.ShowEditTable
{
    public class AdditionalHeader : Control
    {
        #region Dependency Property
        public static readonly DependencyProperty ParentColumnProperty =
                                                 DependencyProperty.Register("ParentColumn", typeof(Column), typeof(AdditionalHeader), new UIPropertyMetadata(null));

        #endregion
        #region public CLR Prop

        public Column ParentColumn
        {
            get { return (Column)GetValue(ParentColumnProperty); }
            set { SetValue(ParentColumnProperty, value); }
        }
        #endregion

        static AdditionalHeader()
        {
            // Without this override the control would keep Control's default style key, find no
            // template for its own type, and draw nothing.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(AdditionalHeader), new FrameworkPropertyMetadata(typeof(AdditionalHeader)));
        }
    }
}
