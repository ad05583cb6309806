namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines Presenter of Programming.
    /// </summary>
    public interface IProgrammingModelPresenter
    {
        /// <summary>
        /// Gets or sets <see cref="ProgrammingModel"/>.
        /// </summary>
        ProgrammingModel ProgrammingModel { get; set; }

        /// <summary>
        /// Initializes Presenter with <see cref="ProgrammingModel"/>.
        /// </summary>
        /// <param name="pm"></param>
        void InitializePresenter(ProgrammingModel pm);

        /// <summary>
        /// Unload Presenter and clear links with <see cref="ProgrammingModel"/>.
        /// </summary>
        /// <param name="pm"></param>
        void UninitializePresenter(ProgrammingModel pm);
    }
}
