namespace SyreLio.Core.UI.Selection
{
    /// <summary>
    /// Marks an object (tree node, target) that a selection model can hold.
    /// </summary>
    public interface ISelectable
    {
    }
}
