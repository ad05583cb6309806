namespace SyreLio.EtherCATConfig.View
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MailboxPageView.xaml
    /// </summary>
    public partial class MailboxPageView : UserControl
    {
        public MailboxPageView()
        {
            this.InitializeComponent();
        }
    }
}
