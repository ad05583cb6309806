using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.Model
{
    /// <summary>
    /// Defines breakpoint context - project and program where was set breakpoint.
    /// </summary>
    public interface IBreakpointContext
    {
        /// <summary>
        /// Gets or sets <see cref="BreakpointLocation"/>.
        /// </summary>
        BreakpointLocation BreakpointContext { get; set; }
    }
}
