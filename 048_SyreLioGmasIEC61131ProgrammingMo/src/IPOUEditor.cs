using SyreLio.GmasIEC61131Programming.Wrappers.W5;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Provides extension of Edit control with POU model.
    /// </summary>
    public interface IPOUEditor
    {
        /// <summary>
        /// Gets Agapi Edit control.
        /// </summary>
        Edit InnerEditor { get; }

        /// <summary>
        /// Gets HWND of inner editor control.
        /// </summary>
        nint InnerHWND { get; }

        /// <summary>
        /// Gets POU Model.
        /// </summary>
        IProjectContainer InnerModel { get; }
    }
}
