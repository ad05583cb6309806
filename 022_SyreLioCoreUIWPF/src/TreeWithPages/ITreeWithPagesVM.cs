namespace SyreLio.Core.UI.WPF.TreeWithPages
{
    using System.Windows.Input;

    /// <summary>
    /// View model that tracks the current page and steps between pages.
    /// </summary>
    public interface ITreeWithPagesVM
    {
        /// <summary>
        /// The page currently displayed.
        /// </summary>
        IPageModel CurrentPage { get; set; }

        /// <summary>
        /// Command for navigating to previous page
        /// </summary>
        ICommand cmdPrev { get; }

        /// <summary>
        /// Command for navigating to next page
        /// </summary>
        ICommand cmdNext { get; }
    }
}
