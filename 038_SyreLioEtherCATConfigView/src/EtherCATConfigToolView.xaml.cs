namespace SyreLio.EtherCATConfig.View
{
    using System;
    using System.ComponentModel;
    using System.Windows;
    using System.Windows.Controls;
    using SyreLio.Core.Model;
    using SyreLio.Core.UI.WPF.ViewModel;
    using SyreLio.EtherCATConfig.Model;
    using SyreLio.EtherCATConfig.View.Mailbox;
    using SyreLio.EtherCATConfig.ViewModel;
    using SyreLio.EtherCATConfig.ViewModel.Mailbox;
    using SyreLio.Tools.Model;
    using SyreLio.View.Tools;

    /// <summary>
    /// Interaction logic for EtherCATConfigToolView.xaml: the EtherCAT configuration tool's view.
    /// Its DataContext is the configuration view model, which gets the tool model; the dialogs that
    /// view model opens (IsOpen) are shown here as modal windows, the mailbox wait window aside.
    /// </summary>
    public partial class EtherCATConfigToolView : UserControl, IToolView, IHelpService
    {
        private readonly EtherCATConfigViewModel viewModel = new EtherCATConfigViewModel();

        public EtherCATConfigToolView()
        {
            this.InitializeComponent();
            this.DataContext = this.viewModel;
            this.viewModel.PropertyChanged += this.ViewModelPropertyChanged;
        }

        public IToolModel ToolModel
        {
            get { return this.viewModel.ToolModel; }
            set { this.viewModel.ToolModel = value as EtherCATConfigToolModel; }
        }

        public string HelpKey
        {
            get { return this.ToolModel.HelpKey; }
        }

        /// <summary>
        /// A new dialog view model is watched for IsOpen, which its raiser sets right after it.
        /// </summary>
        private void ViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SelectDeviceRevisionVM")
            {
                this.WatchDialog(this.viewModel.SelectDeviceRevisionVM, () => new SelectDeviceRevisionView());
            }
            else if (e.PropertyName == "EtherCATNetCompareVM")
            {
                this.WatchDialog(this.viewModel.EtherCATNetCompareVM, () => new EtherCATNetCompareView());
            }
            else if (e.PropertyName == "ManageUserInitVM")
            {
                this.WatchDialog(this.viewModel.ManageUserInitVM, () => new ManageTemplateView());
            }
            else if (e.PropertyName == "ManageFmmuInputVM")
            {
                this.WatchDialog(this.viewModel.ManageFmmuInputVM, () => new ManageTemplateView());
            }
            else if (e.PropertyName == "ManageFmmuOutputVM")
            {
                this.WatchDialog(this.viewModel.ManageFmmuOutputVM, () => new ManageTemplateView());
            }
            else if (e.PropertyName == "MailboxWaitedDialogVM")
            {
                this.WatchWaitDialog(this.viewModel.MailboxWaitedDialogVM);
            }
        }

        /// <summary>
        /// The mailbox read's wait window: shown, without blocking the read that goes on on this
        /// thread, when its view model opens, and closed when the read ends (IsOpen cleared).
        /// </summary>
        private void WatchWaitDialog(MailboxWaitedDialogViewModel dialog)
        {
            if (dialog == null)
            {
                return;
            }

            Window window = null;
            dialog.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName != "IsOpen")
                {
                    return;
                }

                this.Dispatcher.Invoke(new Action(() =>
                {
                    if (dialog.IsOpen && window == null)
                    {
                        window = new MailboxWaitedDialogView { DataContext = dialog, Owner = Window.GetWindow(this) };
                        window.Closed += (s, a) => window = null;
                        window.Show();
                    }
                    else if (!dialog.IsOpen && window != null)
                    {
                        window.Close();
                    }
                }));
            };
        }

        private void WatchDialog(OpenDialogViewModel dialog, Func<Window> createWindow)
        {
            if (dialog == null)
            {
                return;
            }

            dialog.PropertyChanged += (sender, e) =>
            {
                // The raiser may be a worker thread: the window is made and shown on this view's
                // thread, and the raiser waits for it there.
                if (e.PropertyName == "IsOpen" && dialog.IsOpen)
                {
                    this.Dispatcher.Invoke(new Action(() => this.ShowDialog(dialog, createWindow())));
                }
            };
        }

        /// <summary>
        /// Shows the dialog when its view model can be set up; an accepted dialog hands its result
        /// on (SetResult). Then IsOpen is cleared and WaitEvent released, whatever the answer.
        /// </summary>
        private void ShowDialog(OpenDialogViewModel dialog, Window window)
        {
            try
            {
                if (dialog.Init())
                {
                    window.DataContext = dialog;
                    window.Owner = Window.GetWindow(this);
                    if (window.ShowDialog() == true)
                    {
                        dialog.SetResult();
                    }
                }
            }
            finally
            {
                dialog.IsOpen = false;
                if (dialog.WaitEvent != null)
                {
                    dialog.WaitEvent.Set();
                }
            }
        }
    }
}
