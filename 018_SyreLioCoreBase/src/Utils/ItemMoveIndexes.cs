namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// One move made in a list: the item went from OldIndex to NewIndex.
    /// </summary>
    public class ItemMoveIndexes
    {
        public ItemMoveIndexes(int oldIndex, int newIndex)
        {
            OldIndex = oldIndex;
            NewIndex = newIndex;
        }

        public int OldIndex { get; private set; }

        public int NewIndex { get; private set; }
    }
}
