namespace SyreLio.Core.UI.WPF.TreeWithPages
{
    using System.Windows.Controls;

    /// <summary>
    /// A view that is bound to the page model it displays.
    /// </summary>
    public interface IPageView
    {
        /// <summary>
        /// The tree node's selected child as a user control
        /// </summary>
        IPageModel PageModel { get; set; }
    }
}
