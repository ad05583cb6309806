using System.Collections;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// The root of the CoE object dictionary tree shown on the mailbox page; the view model starts
    /// it empty and MailboxCoEModel fills it with HierarchyMailboxCoE rows.
    /// </summary>
    public class TreeModelMailboxCoE
    {
        public IList Children { get; set; }
    }
}
