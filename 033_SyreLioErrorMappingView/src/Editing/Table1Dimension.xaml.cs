/*
 * Declares a user control that holds a Dimension1 in Data and the current CellData in
 * SelectedPoint. Both are dependency properties with null defaults and no change callbacks, so the
 * class itself reacts to neither. Whatever displays or edits them lies outside this class.
 */
using System.Windows;
using System.Windows.Controls;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.View.Editing
{
    /// <summary>
    /// Interaction logic for Table1Dimension.xaml
    /// </summary>
    public partial class Table1Dimension : UserControl
    {
        public static readonly DependencyProperty DataProperty =
           DependencyProperty.Register("Data", typeof(Dimension1),
               typeof(Table1Dimension), new UIPropertyMetadata(null));

        /// <summary>
        /// It has the same name as the SelectedPoint property on Tab3Dimension but is a separate
        /// registration owned by this type.
        /// </summary>
        public static readonly DependencyProperty SelectedPointProperty =
           DependencyProperty.Register("SelectedPoint", typeof(CellData),
               typeof(Table1Dimension), new UIPropertyMetadata(null));

        public Table1Dimension()
        {
            InitializeComponent();
        }

        public Dimension1 Data
        {
            get { return (Dimension1)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        public CellData SelectedPoint
        {
            get { return (CellData)GetValue(SelectedPointProperty); }
            set { SetValue(SelectedPointProperty, value); }
        }
    }
}
