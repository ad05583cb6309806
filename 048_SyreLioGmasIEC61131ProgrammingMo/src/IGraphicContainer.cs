namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines operations with graphic container.
    /// </summary>
    public interface IGraphicContainer : IProjectContainer
    {
        /// <summary>
        /// Gets or sets Graphic Model.
        /// </summary>
        GraphicModel Graphic { get; set; }
    }
}
