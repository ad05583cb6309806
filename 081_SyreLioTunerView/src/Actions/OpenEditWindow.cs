/*
 * Trigger action that opens the EditSchedulingItems window as a modal dialog owned by the
 * application's main window. Its bindable filter type, selected rows, item list and scheduling are
 * copied into a new EditSchedulingItemsViewModel, which becomes the window's DataContext. The
 * first and last selected rows become the view model's from/to range, and only FilterRow items of
 * ItemsSource are passed on.
 */
using SyreLio.Core.UI;
using SyreLio.Core.UI.WPF;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.Tuner.ViewModel;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;
using System.Windows.Interop;

namespace SyreLio.Tuner.View.Actions
{
    public class OpenEditWindow : TriggerAction<Control>
    {
        /// <summary>
        /// The default is null. A null FilterType also selects the shorter dialog height below.
        /// </summary>
        public static readonly DependencyProperty FilterTypeProperty =
            DependencyProperty.Register("FilterType", typeof(FilterType?), typeof(OpenEditWindow), new UIPropertyMetadata(null));

        public FilterType? FilterType
        {
            get
            {
                return (FilterType?)GetValue(FilterTypeProperty);
            }
            set
            {
                SetValue(FilterTypeProperty, value);
            }
        }

        public static readonly DependencyProperty SelectedRowsProperty =
            DependencyProperty.Register("SelectedRows", typeof(IList), typeof(OpenEditWindow), new UIPropertyMetadata(null));

        public IList SelectedRows
        {
            get
            {
                return (IList)GetValue(SelectedRowsProperty);
            }
            set
            {
                SetValue(SelectedRowsProperty, value);
            }
        }

        public static readonly DependencyProperty ItemsSourceProperty =
           DependencyProperty.Register("ItemsSource", typeof(IList), typeof(OpenEditWindow), new UIPropertyMetadata(null));

        public IList ItemsSource
        {
            get
            {
                return (IList)GetValue(ItemsSourceProperty);
            }
            set
            {
                SetValue(ItemsSourceProperty, value);
            }
        }


        /// <summary>
        /// Defaults to VelocityPlantModel when nothing is bound.
        /// </summary>
        public static readonly DependencyProperty CurrentSchedulingProperty =
            DependencyProperty.Register("CurrentScheduling", typeof(VelocityDesignScheduling), typeof(OpenEditWindow), new UIPropertyMetadata(VelocityDesignScheduling.VelocityPlantModel));

        public VelocityDesignScheduling CurrentScheduling
        {
            get
            {
                return (VelocityDesignScheduling)GetValue(CurrentSchedulingProperty);
            }
            set
            {
                SetValue(CurrentSchedulingProperty, value);
            }
        }

        protected override void Invoke(object parameter)
        {
            Window w = new EditSchedulingItems();

            EditSchedulingItemsViewModel viewModel = new EditSchedulingItemsViewModel();
            // The first and last entries in selection order become the range, and an entry that is
            // not a FilterRow becomes null through the as cast. With no selection, the view
            // model's range is left as it was constructed.
            if (SelectedRows != null && SelectedRows.Count > 0)
            {
                viewModel.SelectedFromRow = SelectedRows[0] as Model.Velocity_Position.FilterRow;
                viewModel.SelectedToRow = SelectedRows[SelectedRows.Count - 1] as Model.Velocity_Position.FilterRow;
            }

            // OfType drops non-FilterRow items into a new List, so the dialog has its own list;
            // the row objects themselves are the same references as in the bound list.
            viewModel.ItemsSource = new List<Model.Velocity_Position.FilterRow>(ItemsSource.OfType<Model.Velocity_Position.FilterRow>());
            viewModel.FilterType = FilterType;
            viewModel.CurrentScheduling = CurrentScheduling;

            w.DataContext = viewModel;
            w.Width = 500;
            // The height is 250 when a FilterType is set and 225 when it is null.
            w.Height = (!FilterType.HasValue ? 225 : 250);
            w.ResizeMode = ResizeMode.NoResize;
            w.WindowStartupLocation = WindowStartupLocation.CenterScreen;
            // The owner is set through the Win32 handle of the main window held by
            // MainWindowHolder, so the dialog belongs to it. ShowDialog then blocks until the
            // dialog closes.
            IntPtr handle = new WindowInteropHelper(MainWindowHolder.Instance.MainWindow).Handle;


            WindowInteropHelper helper = new WindowInteropHelper(w);
            helper.Owner = handle;
            w.ShowDialog();
        }
    }
}
