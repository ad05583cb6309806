namespace SyreLio.EtherCATConfig.View.Mailbox
{
    using System.Windows;

    /// <summary>
    /// Interaction logic for MailboxWaitedDialogView.xaml: the wait window of a mailbox read. The
    /// configuration view shows it while its view model is open and closes it when the read ends.
    /// </summary>
    public partial class MailboxWaitedDialogView : Window
    {
        public MailboxWaitedDialogView()
        {
            this.InitializeComponent();
        }
    }
}
