namespace SyreLio.Core.UI.WPF.TreeWithPages
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Input;
    using GalaSoft.MvvmLight.Command;
    using SyreLio.Core.Base;

    /// <summary>
    /// View model of a tool whose pages form a tree: it keeps the page shown now and steps to the
    /// previous or next page that can be navigated to. ToolModel is the tool's model; it is
    /// dynamic because the tools' models share no type beyond IPageModel, and derived view models
    /// read their own members from it.
    /// </summary>
    public class TreeWithPagesVMBase : ObservableObject, ITreeWithPagesVM
    {
        private object _toolModel;
        private IPageModel _currentPage;

        public TreeWithPagesVMBase()
        {
            cmdPrev = new RelayCommand(() => MoveTo(GetNeighbourPage(-1)), () => GetNeighbourPage(-1) != null);
            cmdNext = new RelayCommand(() => MoveTo(GetNeighbourPage(1)), () => GetNeighbourPage(1) != null);
        }

        public dynamic ToolModel
        {
            get { return _toolModel; }
            set
            {
                _toolModel = value;
                RaisePropertyChanged("ToolModel");
            }
        }

        /// <summary>
        /// The page shown now; a change is passed on through NotifyPageChanged.
        /// </summary>
        public IPageModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage == value)
                {
                    return;
                }

                _currentPage = value;
                NotifyPageChanged();
                RaisePropertyChanged("CurrentPage");
            }
        }

        public ICommand cmdPrev { get; private set; }

        public ICommand cmdNext { get; private set; }

        /// <summary>
        /// The set of pages changed: the tree reads the pages again (derived view models expose
        /// them as EnabledPages), and a current page that is no longer shown gives way to the
        /// first one.
        /// </summary>
        public void InitializeTree()
        {
            RaisePropertyChanged("EnabledPages");
            if (_currentPage != null && !_currentPage.Enabled)
            {
                CurrentPage = GetNeighbourPage(1) ?? GetNeighbourPage(-1);
            }
        }

        /// <summary>
        /// Selects the current page in the page tree: its IsSelected is set, every other page's
        /// is cleared.
        /// </summary>
        public void SetCurrentPageTreeSelection()
        {
            var root = _toolModel as IPageModel;
            if (root == null)
            {
                return;
            }

            var pages = new List<IPageModel>();
            AddPages(root.Pages, pages);
            foreach (var page in pages)
            {
                page.IsSelected = page == _currentPage;
            }
        }

        /// <summary>
        /// Called after CurrentPage changed, so the tool model can follow it.
        /// </summary>
        protected virtual void NotifyPageChanged()
        {
        }

        private void MoveTo(IPageModel page)
        {
            if (page != null && (_currentPage == null || _currentPage.CanLeavePage()))
            {
                CurrentPage = page;
            }
        }

        /// <summary>
        /// The enabled, navigable page before (-1) or after (1) the current one, in tree order;
        /// with no current page, the first one.
        /// </summary>
        private IPageModel GetNeighbourPage(int step)
        {
            var root = _toolModel as IPageModel;
            if (root == null)
            {
                return null;
            }

            var pages = new List<IPageModel>();
            AddPages(root.Pages, pages);
            var candidates = pages.Where(p => p.Enabled && p.Navigable).ToList();
            if (_currentPage == null)
            {
                return candidates.FirstOrDefault();
            }

            int index = pages.IndexOf(_currentPage);
            if (index < 0)
            {
                return null;
            }

            for (int i = index + step; i >= 0 && i < pages.Count; i += step)
            {
                if (pages[i].Enabled && pages[i].Navigable)
                {
                    return pages[i];
                }
            }

            return null;
        }

        private static void AddPages(IEnumerable<IPageModel> pages, List<IPageModel> result)
        {
            if (pages == null)
            {
                return;
            }

            foreach (var page in pages)
            {
                result.Add(page);
                AddPages(page.Pages, result);
            }
        }
    }
}
