/*
 * Opens the cogging-item edit dialog as a modal window, filled from the bound selection and item
 * list. Invoke reads the first and last selected rows as a from/to range and puts them in
 * ascending RowIndex order. It copies the bound items into a new list and makes the new view model
 * the dialog's DataContext. It then parents the dialog to the main window's handle before showing
 * it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Interop;
using SyreLio.ApplicationTools.Model.CoggingCompensation;
using SyreLio.ApplicationTools.View;
using SyreLio.ApplicationTools.ViewModel.CoggingCompensation;
using SyreLio.Core.UI;

namespace SyreLio.ApplicationTools.View.Actions
{
	public class OpenEditWindow : TriggerAction<Control>
	{
		public static readonly DependencyProperty SelectedRowsProperty =
			DependencyProperty.Register("SelectedRows", typeof (IList), typeof (OpenEditWindow), new UIPropertyMetadata(null));

		public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register("ItemsSource", typeof (IList), typeof (OpenEditWindow), new UIPropertyMetadata(null));

		public static readonly DependencyProperty VMProperty = DependencyProperty.Register("VM", typeof(CoggingPageVM), typeof(OpenEditWindow), new UIPropertyMetadata(null));

		public IList SelectedRows
		{
			get { return (IList)GetValue(SelectedRowsProperty); }
			set { SetValue(SelectedRowsProperty, value); }
		}

		public IList ItemsSource
		{
			get { return (IList) GetValue(ItemsSourceProperty); }
			set { SetValue(ItemsSourceProperty, value); }
		}

		public CoggingPageVM VM
		{
			get { return (CoggingPageVM)GetValue(VMProperty); }
			set { SetValue(VMProperty, value); }
		}

		protected override void Invoke(object parameter)
		{
			var window = new EditCoggingItems();
			var evm = new EditCoggingItemsViewModel();

			// Only the first and last entries of the selection define the range. The list may hold
			// them in either order, so they are sorted below.
			if (SelectedRows!= null && SelectedRows.Count > 0)
			{
				evm.SelectedFromRow = SelectedRows[0] as TableRow;
				evm.SelectedToRow = SelectedRows[SelectedRows.Count - 1] as TableRow;
				// The swap needs both casts to succeed. Example: rows with RowIndex 7 and 3 become
				// From = 3 and To = 7.
				if (evm.SelectedFromRow != null && evm.SelectedToRow != null && evm.SelectedFromRow.RowIndex > evm.SelectedToRow.RowIndex)
				{
					var tmp = evm.SelectedFromRow;
					evm.SelectedFromRow = evm.SelectedToRow;
					evm.SelectedToRow = tmp;
				}
			}
			evm.CoggingVM = VM;
			// The dialog edits its own list of the TableRow entries. Items of other types are
			// dropped.
			evm.ItemsSource = new List<TableRow>(ItemsSource.OfType<TableRow>());
			window.DataContext = evm;

			window.ResizeMode = ResizeMode.NoResize;
			window.WindowStartupLocation = WindowStartupLocation.CenterScreen;

			// MainWindow as owner
			IntPtr mw = new WindowInteropHelper( MainWindowHolder.Instance.MainWindow).Handle;
			// The owner must be set before ShowDialog. It keeps the dialog above the main window
			// and centred relative to the application.
			var interopHelper = new WindowInteropHelper(window);
			interopHelper.Owner = mw;

			window.ShowDialog();
		}
    }
}
