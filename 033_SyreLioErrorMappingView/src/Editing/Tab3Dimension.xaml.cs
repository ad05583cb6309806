/*
 * Keeps a tab control in step with the selected cell. When SelectedPoint changes, the callback
 * searches the Dimension3 in DataContext for a point that contains the new cell and switches the
 * element named tab to that index. SelectedIndex is a separate integer property, defaulting to 0,
 * that this code never writes.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.View.Editing
{
    /// <summary>
    /// Interaction logic for Tab3Dimension.xaml
    /// </summary>
    public partial class Tab3Dimension : UserControl
    {
        public static readonly DependencyProperty SelectedIndexProperty =
           DependencyProperty.Register("SelectedIndex", typeof(int),
               typeof(Tab3Dimension), new UIPropertyMetadata(0));

        /// <summary>
        /// The changed callback is wired here, so every new value, whether set directly or through
        /// a binding, starts the tab search.
        /// </summary>
        public static readonly DependencyProperty SelectedPointProperty =
           DependencyProperty.Register("SelectedPoint", typeof(CellData), typeof(Tab3Dimension),
               new UIPropertyMetadata(null, SelectedPointChangedCallback));


        public Tab3Dimension()
        {
            InitializeComponent();
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public CellData SelectedPoint
        {
            get { return (CellData)GetValue(SelectedPointProperty); }
            set { SetValue(SelectedPointProperty, value); }
        }

        private static void SelectedPointChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Tab3Dimension;
            // This compares the boxed values by reference. If DataContext is not a Dimension3,
            // nothing happens.
            if (e.NewValue != e.OldValue)
            {
                var data = control.DataContext as Dimension3;

                if (data != null)
                {
                    // Run on Dimension2
                    for (int i = 0; i < data.Count; i++)
                    {
                        // Run on Dimension1
                        foreach (var point in data[i])
                        {
                            // The loop does not stop at the first hit, so when several items hold
                            // the cell the last index wins; matches at 1 and 3 leave tab on 3.
                            if (point.Contains(e.NewValue as CellData))
                            {
                                control.tab.SelectedIndex = i;
                            }
                        }

                    }
                }
            }
        }




    }
}
