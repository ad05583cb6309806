using System.ComponentModel;
using System.Windows;
using SyreLio.Controls.ViewModel;

namespace SyreLio.Core.Controls.Workspace
{
    /// <summary>
    /// Lists the targets whose motor, recording or user program blocks an upload or download and
    /// lets the user stop each group. Closes itself when its model raises CloseDialogSignal.
    /// </summary>
    public partial class CloseSingleAxisUploadDownloadPreventingProcesses : Window
    {
        public CloseSingleAxisUploadDownloadPreventingProcesses()
        {
            InitializeComponent();
            DataContextChanged += OnDataContextChanged;
        }

        private CloseSingleAxisUploadDownloadPreventingProcessesViewModel Model
        {
            get { return DataContext as CloseSingleAxisUploadDownloadPreventingProcessesViewModel; }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            var oldModel = e.OldValue as CloseSingleAxisUploadDownloadPreventingProcessesViewModel;
            if (oldModel != null)
            {
                oldModel.PropertyChanged -= OnModelPropertyChanged;
            }
            var newModel = e.NewValue as CloseSingleAxisUploadDownloadPreventingProcessesViewModel;
            if (newModel != null)
            {
                newModel.PropertyChanged += OnModelPropertyChanged;
            }
        }

        private void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "CloseDialogSignal" && Model != null && Model.CloseDialogSignal)
            {
                // The signal may come from a worker thread.
                Dispatcher.BeginInvoke((System.Action)Close);
            }
        }

        private void OnStopMotors(object sender, RoutedEventArgs e)
        {
            if (Model != null) Model.StopMotors();
        }

        private void OnStopRecordings(object sender, RoutedEventArgs e)
        {
            if (Model != null) Model.StopRecordings();
        }

        private void OnStopUserPrograms(object sender, RoutedEventArgs e)
        {
            if (Model != null) Model.StopUserPrograms();
        }
    }
}
