/*
 * Base page model for the workspace-files-download tree pages. It keeps a reference to the owning
 * download view model, given through SetWFDViewModel, and offers empty virtual hooks for
 * initialisation, saving to XML and loading from XML, which derived pages can override. Page
 * flags, a child page list and lookup by name fulfil IPageModel. Changing Enabled raises
 * RebuildTreeEvent so the tree can be rebuilt, and OnDirtyChanged passes dirtiness up to the
 * owning view model, so SetWFDViewModel must run before it.
 */
using SyreLio.Core.UI.WPF.TreeWithPages;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Xml.Linq;

namespace SyreLio.UploadsAndDownloads.ViewModel.WorkspaceFilesDownload
{
    public class WFDPageVMBase : IPageModel, INotifyPropertyChanged
    {
        #region Delegates

        public event RebuildTree RebuildTreeEvent;

        #endregion

        #region Fields

        private WorkspaceFilesDownloadViewModel _wfdViewModel;
        private bool _enabled = true;

        #endregion

        #region C'tor

        public WFDPageVMBase()
        {
        }

        #endregion

        #region Methods

        /// <summary>
        /// Until this is called, WFDViewModel is null and OnDirtyChanged cannot run.
        /// </summary>
        public void SetWFDViewModel(WorkspaceFilesDownloadViewModel vm)
        { 
            _wfdViewModel = vm; 
        }

        /// <summary>
        /// Empty by default, so a page that does not override it does nothing here.
        /// </summary>
        public virtual void WFDViewModel_Init(bool onClear = false)
        { 
        
        }

        public virtual void SaveModelXML(XDocument doc)
        { 
        
        }

        public virtual void OpenConfigurationXML(XElement rootXElement)
        { 
        
        }

        /// <summary>
        /// Returns true only when element is non-null and has a direct child with that name; a null
        /// element gives false instead of throwing.
        /// </summary>
        public bool IsXElementContainXElement(XElement element, XName elementName)
        {
            if (element != null && element.Element(elementName) != null)
                return true;

            return false;
        }

        protected string GetRootXMLXElementName()
        {
            // Name of the root element for this section of the configuration XML, read from
            // resources.
            return Properties.Resource.RootXMLWFD;
        }

        #endregion

        #region Properties

        public WorkspaceFilesDownloadViewModel WFDViewModel { get { return _wfdViewModel; } }

        /// <summary>
        /// Headline of the page.
        /// </summary>
        public string Headline
        {
            get
            {
                // The resource key is built from Name, so a page named "Files" looks up
                // "FilesHeadLine"; a null Name gives the key "HeadLine".
                return Properties.Resource.ResourceManager.GetString(string.Format("{0}HeadLine", Name));
            }
        }

        #region IPageModel

        public bool Enabled 
        { 
            get 
            {
                return _enabled;
            }
            set
            {
                // The event fires only on a real change, so assigning the current value does not
                // rebuild the tree.
                if (_enabled != value)
                {
                    _enabled = value;

                    if (RebuildTreeEvent != null)
                        RebuildTreeEvent(this);
                }
            }
        }

        /// <summary>
        /// Represents access permission of pages.
        /// </summary>
        public bool Navigable { get { return true; } }

        public string name;
        public string Name { get { return name; } set { name = value; } }
        
        bool isDirty;
        public bool IsDirty
        {
            get
            {
                return isDirty;
            }
            set
            {
                isDirty = value;
            }
        }

        bool isSelected;
        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; }
        }

        bool isCurrentPage;
        public bool IsCurrentPage
        {
            get { return isCurrentPage; }
            set { isCurrentPage = value; }
        }

        private List<IPageModel> _pages;
        public List<IPageModel> Pages { get { return _pages; } set { _pages = value; } }

        /// <summary>
        /// Returns the same list instance as Pages.
        /// </summary>
        public IList<IPageModel> EnabledPages { get { return _pages; } }

        /// <summary>
        /// Gets enabled page by its name.
        /// </summary>
        /// <param name="name">The name of the page model.</param>
        /// <returns>The page model represented by given name in enabled page collection.</returns>
        public IPageModel GetPageModel(string name)
        {
            // Returns the first page whose name matches exactly, or null when none does; throws if
            // Pages was never assigned, since _pages starts as null.
            return _pages.FirstOrDefault(x => x.Name == name);
        }

        public bool CanLeavePage()
        {
            return true;
        }
        #endregion

        #region PropertyChanged

        private PropertyChangedEventHandler _propertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _propertyChanged += value; }
            remove { _propertyChanged -= value; }
        }

        public void OnPropertyChanged(string name, bool validate = true)
        {
            // Raised only when at least one handler is subscribed.
            if (_propertyChanged != null)
            _propertyChanged(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Sets dirty flag on page changes
        /// </summary>
        protected void OnDirtyChanged()
        {
            // Marks the owning view model dirty rather than this page's own IsDirty; throws if
            // SetWFDViewModel has not been called.
            WFDViewModel.IsDirty = true;
        }
        #endregion
        #endregion
    }
}
