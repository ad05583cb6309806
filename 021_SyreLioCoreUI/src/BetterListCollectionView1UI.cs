using System.Collections;
using System.Windows.Data;

namespace SyreLio.Core.UI
{
    /// <summary>
    /// List view over a source list (grouping, filtering) that can be detached from the source's
    /// change notices when the model that owns it is replaced, so the old view stops reacting.
    /// </summary>
    public class BetterListCollectionView1UI : ListCollectionView
    {
        public BetterListCollectionView1UI(IList list)
            : base(list)
        {
        }

        /// <summary>
        /// Stops listening to CollectionChanged of the source list.
        /// </summary>
        public void RemoveCollectionChangedHandler()
        {
            DetachFromSourceCollection();
        }
    }
}
