namespace SyreLio.EtherCATConfig.ViewModel.EtherCATTree
{
    /// <summary>
    /// An item of the captions' trees (captions, elements, sync manager entries); the tree node
    /// models tell the kinds apart by their type.
    /// </summary>
    public interface ITreeItem
    {
    }
}
