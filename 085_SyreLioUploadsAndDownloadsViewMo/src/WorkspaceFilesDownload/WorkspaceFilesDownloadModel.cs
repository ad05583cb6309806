/*
 * Holds the pages of the workspace files download screen and tracks which one is current,
 * reporting changes through INotifyPropertyChanged. The constructor fills a fixed list of six
 * pages. EnabledPages filters that list for binding, while the CurrentPage setter accepts only
 * pages without child pages. GetPageModel finds a page by name anywhere in the page tree.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    public class WorkspaceFilesDownloadModel : SyreLio.Core.UI.WPF.TreeWithPages.IPageModel, INotifyPropertyChanged
    {
        private List<SyreLio.Core.UI.WPF.TreeWithPages.IPageModel> _pages;
        private SyreLio.Core.UI.WPF.TreeWithPages.IPageModel _currentPage;

        public WorkspaceFilesDownloadModel()
        {
            // The order of this list sets the order of the pages, and EnabledPages keeps that
            // order.
            Pages = new List<SyreLio.Core.UI.WPF.TreeWithPages.IPageModel>
            {
                new GeneralSettingsViewModel(),
                new FirmwareViewModel(),
                new ParametersHandlingViewModel(), 
                new UserProgramsViewModel(),
                new GMASUserFilesViewModel(),
                new DownloadPageViewModel()
            };
        }
        public List<SyreLio.Core.UI.WPF.TreeWithPages.IPageModel> Pages
        {
            get { return _pages; }
            set { _pages = value; }
        }
        public IList<SyreLio.Core.UI.WPF.TreeWithPages.IPageModel> EnabledPages
        {
            get
            {
                if (_pages != null)
                {
                    // Only pages whose Enabled is true pass the filter, so a disabled page drops
                    // out of the view but stays in Pages.
                    var ret = from p in _pages
                              where p.Enabled == true
                              select p;
                    // Each read builds a new ObservableCollection, so changes to it do not reach
                    // _pages, and two reads give two separate collections.
                    return new System.Collections.ObjectModel.ObservableCollection<SyreLio.Core.UI.WPF.TreeWithPages.IPageModel>(ret);
                }
                else
                    return null;
            }
        }
        public SyreLio.Core.UI.WPF.TreeWithPages.IPageModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    var nextActivePage = value;
                    // A page with at least one child page is a grouping node, so the assignment is
                    // dropped without notification and the current page stays as it was. Null
                    // passes this check and clears the current page.
                    if ((nextActivePage != null) && (nextActivePage.Pages != null) && (nextActivePage.Pages.Count > 0))
                        return;

                    _currentPage = nextActivePage;
                    // Notifications for both "Model" and "CurrentPage" follow the change, and they
                    // are sent only after the new page is stored.
                    OnPropertyChanged("Model", true);
                    OnPropertyChanged("CurrentPage", true);
                }
            }
        }
        #region IPageModel Members

        private List<SyreLio.Core.UI.WPF.TreeWithPages.IPageModel> _orderedPages = new List<SyreLio.Core.UI.WPF.TreeWithPages.IPageModel>();

        public string Headline
        {
            get { throw new NotImplementedException(); }
        }

        public bool Enabled
        {
            get { throw new NotImplementedException(); }
        }

        public bool Navigable
        {
            get { throw new NotImplementedException(); }
        }

        public string Name
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool IsDirty
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool IsSelected
        {
            get { throw new NotImplementedException(); }
            set { throw new NotImplementedException(); }
        }

        public bool IsCurrentPage
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Searches depth first in list order. Each page's name is checked before its children, so
        /// if the first page has a child named "A" and the second page is itself named "A", the
        /// child is returned. Returns null when nothing matches. It expects Pages to be set, as the
        /// constructor does.
        /// </summary>
        public SyreLio.Core.UI.WPF.TreeWithPages.IPageModel GetPageModel(String name)
        {
            SyreLio.Core.UI.WPF.TreeWithPages.IPageModel ret = null;

            foreach (var p in this.Pages)
            {

                if (p.Name == name)
                    return p;
                else
                    if (p.Pages != null)
                    {
                        ret = p.GetPageModel(name);
                        if (ret != null)
                            return ret;
                    }
            }
            return ret;

        }

        public bool CanLeavePage()
        {
            // Leaving this model is never blocked.
            return true;
        }

        #endregion

        #region Property Changed
        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string name, bool validate = true)
        {
            // Raises the event only when a handler is attached.
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));

        }

        #endregion



    }
}
