namespace SyreLio.Core.UI.WPF.TreeWithPages
{
    using System.Collections.Generic;

    /// <summary>
    /// A node in a tree of pages; each page may hold child pages.
    /// </summary>
    public interface IPageModel
    {
        /// <summary>
        /// The header of the node
        /// </summary>
        string Headline { get; }

        /// <summary>
        /// Indicates if the page is active but can't navigate to
        /// </summary>
        bool Enabled { get; }

        /// <summary>
        /// Indicates if the page can be navigated to
        /// </summary>
        bool Navigable { get; }

        /// <summary>
        /// The name of the pager
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// Indicates if the settings of the pages were changed
        /// </summary>
        bool IsDirty { get; set; }

        /// <summary>
        /// Indicates if the page is in being viewed now
        /// </summary>
        bool IsSelected { get; set; }

        /// <summary>
        /// Marks the page shown now, set apart from IsSelected, which marks the tree selection.
        /// </summary>
        bool IsCurrentPage { get; set; }

        /// <summary>
        /// The Pages collection of the node
        /// </summary>
        List<IPageModel> Pages { get; set; }

        /// <summary>
        /// Subset of Pages that are enabled.
        /// </summary>
        IList<IPageModel> EnabledPages { get; }

        /// <summary>
        /// Looks a page up by its Name.
        /// </summary>
        IPageModel GetPageModel(string name);


        /// <summary>
        /// Lets a page veto navigation away, such as when its input is invalid.
        /// </summary>
        bool CanLeavePage();
    }
}
