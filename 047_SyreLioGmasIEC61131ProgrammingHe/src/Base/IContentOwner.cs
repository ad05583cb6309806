namespace SyreLio.GmasIEC61131Programming.Helper.Base
{
    /// <summary>
    /// A tree node or tree that carries a model object (project, program, target...) as its
    /// content.
    /// </summary>
    public interface IContentOwner
    {
        object Content { get; }
    }
}
