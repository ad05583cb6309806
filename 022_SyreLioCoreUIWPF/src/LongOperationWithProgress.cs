namespace SyreLio.Core.UI.WPF
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Input;

    /// <summary>
    /// Runs DoWork on a background thread under a modal window that shows its progress (0 to 100,
    /// from ReportProgress) and a cancel button bound to CancelCommand. Start returns once the work
    /// has ended and the window has closed.
    /// </summary>
    public class LongOperationWithProgress
    {
        /// <summary>
        /// Shows a progress value in the open window; null while none is open. (No WPF type is
        /// held in a field, so the class itself loads where WPF is missing.)
        /// </summary>
        private Action<int> _showProgress;

        public LongOperationWithProgress()
        {
            DialogSize = new Size(400, 120);
        }

        /// <summary>
        /// The work; it runs on a background thread.
        /// </summary>
        public Action DoWork { get; set; }

        public Size DialogSize { get; set; }

        public string Title { get; set; }

        /// <summary>
        /// What the cancel button runs; the work is expected to look at it and end early.
        /// </summary>
        public ICommand CancelCommand { get; set; }

        public void Start()
        {
            ProgressBar progressBar = new ProgressBar { Minimum = 0, Maximum = 100, Height = 20, Margin = new Thickness(10) };
            Button cancelButton = new Button
            {
                Content = "Cancel",
                MinWidth = 80,
                Margin = new Thickness(10, 0, 10, 10),
                HorizontalAlignment = HorizontalAlignment.Right,
                Command = CancelCommand
            };
            StackPanel panel = new StackPanel();
            panel.Children.Add(progressBar);
            panel.Children.Add(cancelButton);

            Window window = new Window
            {
                Title = Title,
                Content = panel,
                Width = DialogSize.Width,
                SizeToContent = SizeToContent.Height,
                ResizeMode = ResizeMode.NoResize,
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current != null ? Application.Current.MainWindow : null
            };

            BackgroundWorker worker = new BackgroundWorker();
            worker.DoWork += (sender, e) =>
            {
                if (DoWork != null)
                    DoWork();
            };
            // The completion runs on the window's thread, where the window is closed.
            worker.RunWorkerCompleted += (sender, e) => window.Close();
            window.Loaded += (sender, e) => worker.RunWorkerAsync();
            _showProgress = percent => progressBar.Dispatcher.BeginInvoke(new Action(() => progressBar.Value = percent));
            try
            {
                window.ShowDialog();
            }
            finally
            {
                _showProgress = null;
            }
        }

        /// <summary>
        /// Shows the progress in percent; callable from the work's thread.
        /// </summary>
        public void ReportProgress(int percent)
        {
            Action<int> showProgress = _showProgress;
            if (showProgress != null)
                showProgress(percent);
        }
    }
}
