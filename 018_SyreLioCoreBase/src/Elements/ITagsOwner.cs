namespace SyreLio.Core.Base.Elements
{
    /// <summary>
    /// Keeps values in a tag store under any keys.
    /// </summary>
    public interface ITagsOwner
    {
        ITags Tags { get; }
    }
}
