/*
 * Shows a supplied control inside a dialog whose close button only hides it, and whose closing
 * handler cancels the close while the view model reports its action unavailable.
 */
using System.Windows;
using SyreLio.UploadsAndDownloads.ViewModel;
using Control = System.Windows.Controls.Control;

namespace SyreLio.UploadsAndDownloads.View
{
	public partial class UpDownloadContainerDialog
	{
		public UpDownloadContainerDialog(Control contentControl)
		{
			InitializeComponent();
			ContentControl.Content = contentControl;
		}

		private void Close_Click(object sender, RoutedEventArgs e)
		{
			Hide();
		}

		private void ClosingHandle(object sender, System.ComponentModel.CancelEventArgs e)
		{
            var updateViewModel = DataContext as UpDownloadViewModelBase;
            // A null DataContext, or one of another type, lets the close proceed.
            if (updateViewModel == null || updateViewModel.IsActionAvailable) return;
            e.Cancel = true;
		}
	}
}
