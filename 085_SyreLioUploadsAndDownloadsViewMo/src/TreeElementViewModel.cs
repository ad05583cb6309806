namespace SyreLio.UploadsAndDownloads.ViewModel
{
    #region Using

    using SyreLio.Target.Model;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.ComponentModel;

    #endregion

    /// <summary>
    /// This class represents a TreeElementViewModel item to show in the Tree controller
    /// </summary>
    public class TreeElementViewModel : INotifyCollectionChanged, INotifyPropertyChanged
    {
        #region Public members

        /// <summary>
        /// Gets the Target
        /// </summary>
        public TargetModel Target;

        /// <summary>
        /// Gets the Name
        /// </summary>
        public string Name => this.Target.Name;

        /// <summary>
        /// Gets the Version
        /// </summary>
        public string Version => this.Target.Version;

        #endregion

        #region Private members

        /// <summary>
        /// Holds if the current TreeElementViewModel is Selected or not
        /// </summary>
        private bool? isSelected;
        
        /// <summary>
        /// This UpDownloadViewModelBase object is to update the state of item in the tree when selected
        /// </summary>
        private UpDownloadViewModelBase treeHolder;
        
        /// <summary>
        /// Parent of the item, for example item that represents Drive, his parent will be the subnet that the drive is connected to
        /// </summary>
        private TreeElementViewModel parent;

        /// <summary>
        /// This collection contains all the childrens of the current item for exmple if it is a subnet it will contain all drives connected to it
        /// </summary>
        private ObservableCollection<TreeElementViewModel> childrens;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public TreeElementViewModel(TargetModel target, UpDownloadViewModelBase treeHolder, TreeElementViewModel parent = null)
        {
            // The field is set directly instead of through IsSelected, so construction never calls
            // treeHolder.SelectedItemChanged. treeHolder is only assigned two lines below, so
            // going through the setter here would reach a null holder.
            this.Target = target;
            this.isSelected = false;
            this.parent = parent;
            this.treeHolder = treeHolder;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Gets or sets if the current TreeElementModel is selected
        /// </summary>
        public bool? IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                // The field is stored before the holder is told, so SelectedItemChanged already
                // reads the new value. treeHolder must be non-null, and the holder is called and
                // PropertyChanged raised even when the same value is assigned again.
                this.isSelected = value;
                this.treeHolder.SelectedItemChanged(this);
                this.OnPropertyChanged(new PropertyChangedEventArgs("IsSelected"));
            }
        }

        /// <summary>
        /// Collapses the three-state value to a plain flag: only true gives true, while false and
        /// null (indeterminate) both give false.
        /// </summary>
        public bool GetIsSelected()
        {
            if (IsSelected.HasValue)
            {
                if(IsSelected.Value)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the path for the Image 
        /// </summary>
        public string ImagePath
        {
            get
            {
                // Every drive and gateway kind shares the drive icon, and any kind not listed
                // falls back to it too. Only the two network kinds and the two GMAS kinds get
                // their own image. The paths are relative resource paths.
                switch (this.Target.TargetType)
                {
                    case TargetType.DriveNG:
                    case TargetType.DriveSimpleIQ:
                    case TargetType.DrivePlatinum:
                    case TargetType.DriveNGGMASHost:
                    case TargetType.DriveSimpleIQGMASHost:
                    case TargetType.DriveNGGMASNetwork:
                    case TargetType.DriveSimpleIQGMASNetwork:
                        return "Resources/Drive.png";
                    case TargetType.GMAS_Network:
                    case TargetType.GMASNetwork:
                        return "Resources/ConnectedGold.png"; 
                    
                    case TargetType.GMAS:
                    case TargetType.PMAS:
                        return "Resources/ConnectedPlat.png";

                    default:
                        return "Resources/Drive.png";
                }
            }
        }

        /// <summary>
        /// Gets or sets the Parent
        /// </summary>
        public TreeElementViewModel Parent
        {
            get
            {
                return this.parent;
            }

            set
            {
                this.parent = value;
            }
        }

        /// <summary>
        /// Gets or sets the Childrens
        /// </summary>
        public ObservableCollection<TreeElementViewModel> Childrens
        {
            // The constructor never creates this collection, so it stays null until assigned.
            // Callers must allow for null, as HasChildrens does by treating null the same as an
            // empty collection.
            get
            {
                return this.childrens;
            }

            set
            {
                this.childrens = value;
            }
        }

        /// <summary>
        /// Gets a Boolean value which indicates whether the current TreeElementViewModel has children or not
        /// </summary>
        public bool HasChildrens => this.childrens != null && this.Childrens.Count > 0;

        #endregion

        #region Events

        /// <summary>
        /// Event that will be raised when Collection changed
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged;

        /// <summary>
        /// Event that will be raised when a property gets changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion

        #region Private methods

        private void FireCollectionChangedEvent(NotifyCollectionChangedEventArgs e)
        {
            if (this.CollectionChanged != null)
            {
                this.CollectionChanged(this, e);
            }
        }

        public void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (this.PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }
        #endregion
    }
}
