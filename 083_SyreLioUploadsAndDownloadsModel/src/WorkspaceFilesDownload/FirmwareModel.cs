/*
 * Holds two tree collections for a download page, FirmwareCollection and PALCollection, and wires
 * each tree's DirtyChanged notification to the page's OnDirtyChanged handler. Both start as empty
 * trees created in the constructor.
 */
namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class FirmwareModel : WFDPageModelBase
    {
        private CollectionTargetsTreeModel _firmwareCollection;
        private CollectionTargetsTreeModel _palCollection;

        /// <summary>
        /// Assigning through the properties rather than the fields makes the constructor subscribe
        /// to both new trees at once.
        /// </summary>
        public FirmwareModel()
        {
            FirmwareCollection = new CollectionTargetsTreeModel();
            PALCollection = new CollectionTargetsTreeModel();
        }

        public CollectionTargetsTreeModel FirmwareCollection
        {
            get { return _firmwareCollection; }
            set
            {
                // Reassigning the same instance does nothing, so the handler is never subscribed
                // twice. The old tree is unhooked before the new one is hooked, and a null value
                // leaves no subscription.
                if (_firmwareCollection != value)
                {
                    if (_firmwareCollection != null)
                    {
                        _firmwareCollection.DirtyChanged -= OnDirtyChanged;
                    }
                    this._firmwareCollection = value;
                    if (_firmwareCollection != null)
                    {
                        _firmwareCollection.DirtyChanged += OnDirtyChanged;
                    }
                    OnPropertyChanged("FirmwareCollection");
                }
            }
        }

        public CollectionTargetsTreeModel PALCollection
        {
            get { return _palCollection; }
            set
            {
                // Follows the same unhook-then-hook order as FirmwareCollection.
                if (_palCollection != value)
                {
                    if (_palCollection != null)
                    {
                        _palCollection.DirtyChanged -= OnDirtyChanged;
                    }
                    this._palCollection = value;
                    if (_palCollection != null)
                    {
                        _palCollection.DirtyChanged += OnDirtyChanged;
                    }
                    OnPropertyChanged("PALCollection");
                }
            }
        }
    }
}
