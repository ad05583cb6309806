/*
 * Opens a modal EditItems dialog to edit a selection held in SelectedRows as a Dimension1 or
 * Dimension2. Invoke picks the matching EditItemsVM subtype. When IsZeroPadding is set, it edits a
 * copy with the first and last entries of each dimension removed. It also seeds the view model's
 * from and to rows, combo items and edit-table headers from the selection indices. While the
 * dialog is open, handlers forward closing and apply events to CloseWinCmd and re-seed the
 * selection when the edit direction flips. They are detached once ShowDialog returns.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using SyreLio.ErrorMapping.View.Editing;
using SyreLio.ErrorMapping.ViewModel;
using System.Windows.Input;
using System.Collections;
using SyreLio.ErrorMapping.Model.Editing;
using System.Collections.ObjectModel;
using SyreLio.Core.UI;
using System.Windows.Interop;
using System.ComponentModel;
using System;

namespace SyreLio.ErrorMapping.View.Action
{
    public class OpenEditWindow : TriggerAction<Control>
    {
        /// <summary>
        /// Column index of the current cell in the unpadded 2-D grid; a value of -1 is read as 0.
        /// </summary>
        public static readonly DependencyProperty SelectedColumnD2Property =
           DependencyProperty.Register("SelectedColumnD2", typeof(int), typeof(OpenEditWindow), new UIPropertyMetadata(0));

        /// <summary>
        /// Row item of the current cell; its position in SelectedRows gives the row index.
        /// </summary>
        public static readonly DependencyProperty CurrentItemD2Property =
           DependencyProperty.Register("CurrentItemD2", typeof(object), typeof(OpenEditWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// A Dimension2 here selects the 2-D view model, and anything else selects the 1-D one.
        /// </summary>
        public static readonly DependencyProperty SelectedRowsProperty =
           DependencyProperty.Register("SelectedRows", typeof(IList), typeof(OpenEditWindow), new UIPropertyMetadata(null));

        /// <summary>
        /// Executed with false when the dialog closes and with the view model's IsApply after an
        /// apply.
        /// </summary>
        public static readonly DependencyProperty CloseWinCmdProperty =
           DependencyProperty.Register("CloseWinCmd", typeof(ICommand), typeof(OpenEditWindow), new UIPropertyMetadata(null));

        public static readonly DependencyProperty IsResetValuesProperty =
          DependencyProperty.Register("IsResetValues", typeof(bool), typeof(OpenEditWindow), new UIPropertyMetadata(false));

        public static readonly DependencyProperty SelectedIndexD1Property =
          DependencyProperty.Register("SelectedIndexD1", typeof(int), typeof(OpenEditWindow), new UIPropertyMetadata(0));

        /// <summary>
        /// When true, the border entries of each dimension are left out of the edited copy, and
        /// index properties are shifted down by one.
        /// </summary>
        public static readonly DependencyProperty IsZeroPaddingProperty =
            DependencyProperty.Register("IsZeroPadding", typeof(bool), typeof(OpenEditWindow), new UIPropertyMetadata(false));

        public static readonly DependencyProperty IsDriveProperty =
            DependencyProperty.Register("IsDrive", typeof(bool), typeof(OpenEditWindow), new UIPropertyMetadata(false));

        public int SelectedColumnD2
        {
            get { return (int)GetValue(SelectedColumnD2Property); }
            set { SetValue(SelectedColumnD2Property, value); }
        }

        public object CurrentItemD2
        {
            get { return GetValue(CurrentItemD2Property); }
            set { SetValue(CurrentItemD2Property, value); }
        }

        public IList SelectedRows
        {
            get { return (IList)GetValue(SelectedRowsProperty); }
            set { SetValue(SelectedRowsProperty, value); }
        }

        public ICommand CloseWinCmd
        {
            get { return (ICommand)GetValue(CloseWinCmdProperty); }
            set { SetValue(CloseWinCmdProperty, value); }
        }

        public bool IsResetValues
        {
            get { return (bool)GetValue(IsResetValuesProperty); }
            set { SetValue(IsResetValuesProperty, value); }
        }

        public int SelectedIndexD1
        {
            get { return (int)GetValue(SelectedIndexD1Property); }
            set { SetValue(SelectedIndexD1Property, value); }
        }

        public bool IsZeroPadding
        {
            get { return (bool)GetValue(IsZeroPaddingProperty); }
            set { SetValue(IsZeroPaddingProperty, value); }
        }

        public bool IsDrive
        {
            get { return (bool)GetValue(IsDriveProperty); }
            set { SetValue(IsDriveProperty, value); }
        }


        protected override void Invoke(object parameter)
        {
            Window editWindow = new EditItems();
            // This handler is removed after ShowDialog returns, so it lives only as long as this
            // window.
            editWindow.Closing += editWindow_Closing;
            IsResetValues = true;
            EditItemsVM vm;
            if (SelectedRows is Dimension2)
            {
                vm = new EditItemsDimension2VM();
            }
            else
            {
                vm = new EditItemsDimension1VM();
            }

            vm.UpdateItemsAfterApply += vm_UpdateItemsAfterApply;
            vm.EditByColumnChanged += vm_EditByColumnChanged;

            Dimension1 dim1 = SelectedRows as Dimension1;
            Dimension2 dim2 = null;

            bool isDim1 = dim1 != null;
            if (IsZeroPadding == true)
            {
                if (isDim1)
                {
                    dim1 = new Dimension1();
                    var dim1Other = SelectedRows as Dimension1;
                    // Copying indices 1 to Count-2 drops the first and last entries. For example,
                    // 6 entries with headers h0 to h5 yield a 4-entry copy of h1 to h4.
                    for (int i = 1; i < dim1Other.Count - 1; i++)
                    {
                        dim1.Add(dim1Other[i]);
                        dim1.Headers.Add(dim1Other.Headers[i]);
                    }
                    vm.ItemsSource = dim1;
                    if (dim1.Count > 0)
                    {
                        // SelectedIndexD1 counts in the unpadded list, so it is shifted down by
                        // one and then clamped. For example, index 5 of 6 becomes 4, which is
                        // clamped to 3 for a 4-entry copy.
                        int selectedFromRow = SelectedIndexD1 > 0 ? SelectedIndexD1 - 1 : 0;
                        if (selectedFromRow >= dim1.Count)
                        {
                            selectedFromRow = dim1.Count - 1;
                        }
                        vm.SelectedFromRow = dim1.Headers[selectedFromRow];
                    }
                }
                else
                {
                    dim2 = new Dimension2();
                    var dim2Other = SelectedRows as Dimension2;
                    for (int i = 1; i < dim2Other.Count - 1; i++)
                    {
                        // dim1 is reused here as a scratch row, but isDim1 was fixed earlier, so
                        // the later branch still takes the 2-D path.
                        dim1 = new Dimension1();
                        for (int j = 1; j < dim2Other[i].Count - 1; j++)
                        {
                            dim1.Add(dim2Other[i][j]);
                            dim1.Headers.Add(dim2Other[i].Headers[j]);
                        }
                        dim2.Add(dim1);
                        dim2.Headers.Add(dim2Other.Headers[i]);
                    }
                    vm.ItemsSource = dim2;
                }
            }
            else
            {
                vm.ItemsSource = SelectedRows;
                if (isDim1 && dim1.Count > 0)
                {
                    // A SelectedIndexD1 of -1 falls back to the first header.
                    vm.SelectedFromRow = dim1.Headers[SelectedIndexD1 == -1 ? 0 : SelectedIndexD1];
                }
            }

            if (isDim1)
            {
                if (dim1.Count > 0)
                {
                    // The to-row is the last header of the list that may have been trimmed, so the
                    // initial range runs to the end.
                    vm.SelectedToRow = dim1.Headers[dim1.Count - 1];
                }
                // The 1-D case has no second axis, so the combo box gets an empty list.
                vm.ComboBoxItemsSource = new ObservableCollection<double>();
                vm.EditTableItemsSource = dim1.Headers;
            }
            else
            {
                SetSelectedItemsBySelectedOption(vm);
            }
            vm.ZeroPadding = IsZeroPadding;
            vm.IsIntValues = IsDrive;
            editWindow.DataContext = vm;
            
            var rHandle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;
            var helper = new WindowInteropHelper(editWindow);
            helper.Owner = rHandle;
            editWindow.ShowDialog();            

            vm.UpdateItemsAfterApply -= vm_UpdateItemsAfterApply;
            vm.EditByColumnChanged -= vm_EditByColumnChanged;
            editWindow.Closing -= editWindow_Closing;
        }

        void editWindow_Closing(object sender, CancelEventArgs e)
        {
            // Every close sends false, whether or not values were applied.
            CloseWinCmd.Execute(false);
        }

        private void vm_UpdateItemsAfterApply(object sender, System.EventArgs e)
        {
            EditItemsVM vm = sender as EditItemsVM;
            CloseWinCmd.Execute(vm.IsApply);
        }

        void vm_EditByColumnChanged(object sender, System.EventArgs e)
        {
            // Switching EditByColumn swaps which axis feeds the combo box and which feeds the row
            // range, so the seeds must be recomputed.
            SetSelectedItemsBySelectedOption(sender as EditItemsVM);
        }

        /// <summary>
        /// Does nothing unless ItemsSource is a non-empty Dimension2 whose first row is also
        /// non-empty.
        /// </summary>
        private void SetSelectedItemsBySelectedOption(EditItemsVM vm)
        {
            Dimension2 itemsSource = vm.ItemsSource as Dimension2;
            if (itemsSource != null && itemsSource.Count > 0 && itemsSource[0] != null && itemsSource[0].Count > 0)
            {
                // IndexOf on the original SelectedRows gives the unpadded row index, or -1 when
                // CurrentItemD2 is absent.
                int currentSelectedRowIndex = SelectedRows.IndexOf(CurrentItemD2);
                int selectedItemsIndex = 0;
                // By column, the combo box lists the first row's column headers and the range runs
                // over row headers; by row, the two axes are swapped.
                if (vm.EditByColumn)
                {
                    if (IsZeroPadding == true)
                    {
                        // The unpadded index is shifted down by one, then pulled back one more if
                        // it is still past the end. For example, column 5 of a 6-wide grid becomes
                        // 4, then 3 for a 4-wide copy.
                        selectedItemsIndex = SelectedColumnD2 > 0 ? SelectedColumnD2 - 1 : 0;
                        vm.SelectedItem = itemsSource[0].Headers[selectedItemsIndex >= itemsSource[0].Headers.Count ? selectedItemsIndex - 1 : selectedItemsIndex];

                        selectedItemsIndex = currentSelectedRowIndex > 0 ? currentSelectedRowIndex - 1 : 0;
                        vm.SelectedFromRow = itemsSource.Headers[selectedItemsIndex >= itemsSource.Headers.Count ? selectedItemsIndex - 1 : selectedItemsIndex];
                    }
                    else
                    {
                        vm.SelectedItem = itemsSource[0].Headers[SelectedColumnD2 == -1 ? 0 : SelectedColumnD2];
                        vm.SelectedFromRow = itemsSource.Headers[currentSelectedRowIndex == -1 ? 0 : currentSelectedRowIndex];
                    }
                    // The to-row is the last row header, so the range extends to the end of the
                    // table.
                    vm.SelectedToRow = itemsSource.Headers[itemsSource.Count - 1];
                    vm.ComboBoxItemsSource = itemsSource[0].Headers;
                    vm.EditTableItemsSource = itemsSource.Headers;
                }
                else
                {
                    if (IsZeroPadding == true)
                    {
                        selectedItemsIndex = currentSelectedRowIndex > 0 ? currentSelectedRowIndex - 1 : 0;
                        vm.SelectedItem = itemsSource.Headers[selectedItemsIndex >= itemsSource.Headers.Count ? selectedItemsIndex - 1 : selectedItemsIndex];

                        selectedItemsIndex = SelectedColumnD2 > 0 ? SelectedColumnD2 - 1 : 0;
                        vm.SelectedFromRow = itemsSource[0].Headers[selectedItemsIndex >= itemsSource[0].Headers.Count ? selectedItemsIndex - 1 : selectedItemsIndex];
                    }
                    else
                    {
                        vm.SelectedItem = itemsSource.Headers[currentSelectedRowIndex == -1 ? 0 : currentSelectedRowIndex];
                        vm.SelectedFromRow = itemsSource[0].Headers[SelectedColumnD2 == -1 ? 0 : SelectedColumnD2];
                    }
                    // The length of the first row is taken as the table width.
                    vm.SelectedToRow = itemsSource[0].Headers[itemsSource[0].Count - 1];
                    vm.ComboBoxItemsSource = itemsSource.Headers;
                    vm.EditTableItemsSource = itemsSource[0].Headers;
                }
            }
        }
    }
}
