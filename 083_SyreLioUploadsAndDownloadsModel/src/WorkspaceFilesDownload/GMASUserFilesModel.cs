/*
 * Page model holding a list of GmasData entries, whose dirty notifications reach the page's
 * OnDirtyChanged handler, plus a directory list that reports no dirty changes.
 */
using SyreLio.Core.UI.NotifyDirty;
using System.Collections.ObjectModel;

namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public class GMASUserFilesModel : WFDPageModelBase
    {
        private NotifyDirtyCollection<GmasData> gmasList;
        private ObservableCollection<DirectoryData> directoryList;


        public NotifyDirtyCollection<GmasData> GmasList
        {
            get { return gmasList; }
            set
            {
                // Swapping the list moves the DirtyChanged subscription from the old instance to
                // the new one. The same instance or null adds no subscription.
                if (gmasList != value)
                {
                    if (gmasList != null)
                    {
                        gmasList.DirtyChanged -= OnDirtyChanged;
                    }
                    gmasList = value;
                    if (gmasList != null)
                    {
                        gmasList.DirtyChanged += OnDirtyChanged;
                    }
                    OnPropertyChanged("GmasList");
                }
            }
        }

        public ObservableCollection<DirectoryData> DirectoryList
        {
            get { return directoryList; }
            set
            {
                // Unlike GmasList there is no equality check, so every assignment raises the
                // change notification.
                directoryList = value;
                OnPropertyChanged("DirectoryList");
            }
        }
    }
}
