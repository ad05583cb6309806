/*
 * Code-behind for a WPF user control whose constructor just builds the XAML-declared content.
 */
namespace SyreLio.EtherCATConfig.View.Mailbox
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for MailboxCoEPageView.xaml
    /// </summary>
    public partial class MailboxCoEPageView : UserControl
    {
        public MailboxCoEPageView()
        {
            this.InitializeComponent();
        }
    }
}
