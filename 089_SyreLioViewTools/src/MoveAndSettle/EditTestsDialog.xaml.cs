using System;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using SyreLio.MoveAndSettle.ViewModel;

namespace SyreLio.View.Tools.MoveAndSettle
{
    /// <summary>
    /// Interaction logic for EditTestsDialog.xaml: the move-and-settle tests editor. The tests
    /// selected in its list and the view model's selected rows follow each other.
    /// </summary>
    public partial class EditTestsDialog : Window
    {
        private readonly EditTestsViewModel _viewModel;
        private bool _syncing;

        public EditTestsDialog(EditTestsViewModel viewModel)
        {
            InitializeComponent();
            _viewModel = viewModel;
            DataContext = _viewModel;
            _viewModel.SelectedTestsRows.CollectionChanged += SelectedTestsRows_CollectionChanged;
            Loaded += (sender, e) => SelectedTestsRows_CollectionChanged(this, null);
        }

        protected override void OnClosed(EventArgs e)
        {
            _viewModel.SelectedTestsRows.CollectionChanged -= SelectedTestsRows_CollectionChanged;
            base.OnClosed(e);
        }

        private void TestsList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (_syncing)
            {
                return;
            }

            _syncing = true;
            foreach (object test in e.RemovedItems)
            {
                _viewModel.SelectedTestsRows.Remove(test);
            }
            foreach (object test in e.AddedItems)
            {
                _viewModel.SelectedTestsRows.Add(test);
            }
            _syncing = false;
        }

        private void SelectedTestsRows_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (_syncing)
            {
                return;
            }

            _syncing = true;
            testsList.SelectedItems.Clear();
            foreach (object test in _viewModel.SelectedTestsRows)
            {
                testsList.SelectedItems.Add(test);
            }
            _syncing = false;
        }
    }
}
