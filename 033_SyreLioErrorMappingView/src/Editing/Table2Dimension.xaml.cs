/*
 * Wraps a Dimension2 table and turns two signals into one DataChanged event: assigning a different
 * Data object, and IsDataChanged switching to true. Both dependency-property callbacks funnel into
 * OnDataChanged, which raises the event with this control as sender. Editing the current
 * Dimension2 in place does not change the property value, so callers who do that must use
 * IsDataChanged to get a notification.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.View.Editing
{
    /// <summary>
    /// Interaction logic for Table2Dimension.xaml
    /// </summary>
    public partial class Table2Dimension : UserControl
    {
        /// <summary>
        /// This metadata overload takes only the callback, so the default value is null.
        /// </summary>
        public static readonly DependencyProperty DataProperty =
           DependencyProperty.Register("Data", typeof(Dimension2),
               typeof(Table2Dimension), new UIPropertyMetadata(DataPropertyChangedCallback));

        public static readonly DependencyProperty SelectedPointProperty =
           DependencyProperty.Register("SelectedPoint", typeof(CellData),
               typeof(Table2Dimension), new UIPropertyMetadata(null));

        /// <summary>
        /// WPF calls the callback only when the value actually changes. To signal again, the flag
        /// must go back to false and then to true; setting true twice in a row raises the event
        /// once.
        /// </summary>
        public static readonly DependencyProperty IsDataChangedProperty =
           DependencyProperty.Register("IsDataChanged", typeof(bool),
               typeof(Table2Dimension), new UIPropertyMetadata(false, IsDataChangedPropertyChangedCallback));
        
        #region Events

        /// <summary>
        /// Occurs when the value of the <see cref="Data"/> property has changed.
        /// </summary>
        public event EventHandler DataChanged;

        #endregion

        public Table2Dimension()
        {
            InitializeComponent();
        }

        public Dimension2 Data
        {
            get { return (Dimension2)GetValue(DataProperty); }
            set { SetValue(DataProperty, value); }
        }

        private static void DataPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Table2Dimension;
            if (e.NewValue != e.OldValue)
            {
                OnDataChanged(control);
            }
        }

        public CellData SelectedPoint
        {
            get { return (CellData)GetValue(SelectedPointProperty); }
            set { SetValue(SelectedPointProperty, value); }
        }

        public bool IsDataChanged
        {
            get { return (bool)GetValue(IsDataChangedProperty); }
            set { SetValue(IsDataChangedProperty, value); }
        }

        private static void IsDataChangedPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var control = d as Table2Dimension;
            // A change to false raises nothing.
            if (control.IsDataChanged)
            {
                OnDataChanged(control);
            }
        }


        private static void OnDataChanged(Table2Dimension table)
        {
            // Copying the delegate first means an unsubscribe between the null check and the call
            // cannot leave a null to invoke.
            var handler = table.DataChanged;
            if (handler != null)
            {
                handler(table, EventArgs.Empty);
            }
        }
    }
}
