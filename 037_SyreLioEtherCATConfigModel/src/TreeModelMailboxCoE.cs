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

        /// <summary>The rows under a row; the top rows for null.</summary>
        public IEnumerable GetChildren(object parent)
        {
            if (parent == null)
                return Children;
            var row = parent as HierarchyMailboxCoE;
            return row != null ? row.Children : null;
        }
    }
}
