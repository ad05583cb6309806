/*
 * Declares a user control with two host-supplied, object-typed dependency properties,
 * RecorderContent and Chart3DContent, both null by default. The class only stores them and has the
 * same shape as ErrorMappingEditingView.
 */
#region Using directives

using System.Windows;
using System.Windows.Controls;

#endregion

namespace SyreLio.ErrorMapping.View
{
    /// <summary>
    /// Interaction logic for TableChartControl.xaml
    /// </summary>
    public partial class TableChartControl : UserControl
    {
        public static readonly DependencyProperty RecorderContentProperty =
           DependencyProperty.Register("RecorderContent", typeof(object), typeof(TableChartControl),
               new UIPropertyMetadata(null));

        public static readonly DependencyProperty Chart3DContentProperty =
           DependencyProperty.Register("Chart3DContent", typeof(object), typeof(TableChartControl),
               new UIPropertyMetadata(null));
       

        public TableChartControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads through GetValue, so what comes back is whatever binding, style or local value is
        /// in effect, or null when none is set.
        /// </summary>
        public object RecorderContent
        {
            get { return GetValue(RecorderContentProperty); }
            set { SetValue(RecorderContentProperty, value); }
        }

        public object Chart3DContent
        {
            get { return GetValue(Chart3DContentProperty); }
            set { SetValue(Chart3DContentProperty, value); }
        }
    }
}
