using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Common.Logging;
using SyreLio.Controller.Action;

namespace SyreLio.Core.UI.WPF.LoadingControls
{

    /// <summary>
    /// Small borderless window with a running progress bar and a text, shown while work is in
    /// progress. With a Command or an Action, StartLoading shows it modally, runs the work once
    /// the window is drawn and closes it when the work ends; without one it just shows the window
    /// and the caller closes it with EndLoading (or Close). A closed window cannot be shown again:
    /// use a new instance for the next wait.
    /// </summary>
    public class LoadingControl : Window
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(LoadingControl));

        public static readonly DependencyProperty LoadingTextProperty =
            DependencyProperty.Register("LoadingText", typeof(string), typeof(LoadingControl), new UIPropertyMetadata(string.Empty));

        private bool _runInBackground;

        public LoadingControl()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.NoResize;
            ShowInTaskbar = false;
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;
            Topmost = true;

            var text = new TextBlock { Margin = new Thickness(0, 0, 0, 8), TextWrapping = TextWrapping.Wrap, MaxWidth = 360 };
            text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("LoadingText") { Source = this });
            var panel = new StackPanel { Margin = new Thickness(16), MinWidth = 240 };
            panel.Children.Add(text);
            panel.Children.Add(new LoadingAnimationUC());
            Content = new Border { BorderThickness = new Thickness(1), BorderBrush = SystemColors.ActiveBorderBrush, Child = panel };
        }

        public string LoadingText
        {
            get { return (string)GetValue(LoadingTextProperty); }
            set { SetValue(LoadingTextProperty, value); }
        }

        /// <summary>
        /// Work to run while the window is shown; executed with CommandParameter.
        /// </summary>
        public ICommand Command { get; set; }

        public object CommandParameter { get; set; }

        /// <summary>
        /// Work to run while the window is shown, when there is no Command.
        /// </summary>
        public IActionBase Action { get; set; }

        /// <summary>
        /// Places the window over the active (else the main) window.
        /// </summary>
        public void CenterInMainWindow()
        {
            VisualHelper.CenterInMainWindow(this);
        }

        /// <summary>
        /// Shows the window. With work to run it blocks until the work is done: on a worker
        /// thread when runInBackground is true, otherwise on this (the UI) thread once the
        /// window has been drawn.
        /// </summary>
        public void StartLoading(bool runInBackground = true)
        {
            if (Command == null && Action == null)
            {
                Show();
                return;
            }

            _runInBackground = runInBackground;
            ContentRendered += OnContentRendered;
            ShowDialog();
        }

        /// <summary>
        /// Closes the window; it may be called from any thread.
        /// </summary>
        public void EndLoading()
        {
            if (!Dispatcher.CheckAccess())
            {
                Dispatcher.BeginInvoke(new System.Action(EndLoading));
                return;
            }

            if (IsLoaded || IsVisible)
            {
                Close();
            }
        }

        private void OnContentRendered(object sender, EventArgs e)
        {
            ContentRendered -= OnContentRendered;
            if (_runInBackground)
            {
                Task.Factory.StartNew(RunWork).ContinueWith(t => EndLoading());
            }
            else
            {
                Dispatcher.BeginInvoke(DispatcherPriority.Background, new System.Action(() =>
                {
                    RunWork();
                    EndLoading();
                }));
            }
        }

        private void RunWork()
        {
            try
            {
                if (Command != null)
                {
                    Command.Execute(CommandParameter);
                }
                else
                {
                    Action.Execute();
                }
            }
            catch (Exception ex)
            {
                log.Error("The work run under the loading window failed", ex);
            }
        }
    }
}
