/*
 * Holds the state behind the command tree: the root nodes the tree shows, the search text, the
 * search flags and three search commands. When a tool model is assigned, the tree takes the
 * command repository that matches the tool model's selected target, and follows later target
 * changes through the tool model's event. Setting Repository rebuilds RootNodes, with one
 * CommandTreeNodeModel per category, or a single placeholder node when the repository is null. The
 * search commands read SearchText and RootNodes and report back through IsTextFound.
 */
namespace SyreLio.GmasScriptManager.ViewModel.CommandTree
{
    #region using

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Linq;
    using SyreLio.GmasScriptManager.Model;
    using SyreLio.Controls.ViewModel;
    using System.Windows.Input;

    #endregion

    /// <summary>
    /// This class is used for holding the model used by the command tree control in the GMASScriptManager
    /// </summary>
    public class CommandTreeModel : INotifyPropertyChanged
    {
        private static readonly Common.Logging.ILog log = Common.Logging.LogManager.GetLogger(typeof(CommandTreeModel));

        /// <summary>
        /// Dummy nodes replace the real nodes when no repository is set
        /// </summary>
        private ReadOnlyCollection<TreeNodeViewModel> _dummyNodes;

        private ScriptCommandRepository _repository;

        private bool _isTextFound;

        private bool _isSearchOpen;

        private ReadOnlyCollection<TreeNodeViewModel> _rootNodes;

        #region Properties

        /// <summary>
        /// Gets/Sets the model used by the tree control
        /// </summary>
        public ScriptCommandRepository Repository
        {
            get
            {
                return this._repository;
            }

            set
            {
                // Assigning the same repository again does nothing, so RootNodes is not rebuilt
                // and the existing nodes keep their expansion and selection.
                if (this._repository != value)
                {
                    _repository = value;
                    if (_repository == null)
                    {
                        if (_dummyNodes == null)
                        {
                            // Built only on the first switch to a null repository and then kept,
                            // so later switches to null reuse the same one-node collection.
                            this._dummyNodes = new ReadOnlyCollection<TreeNodeViewModel>(new List<TreeNodeViewModel>
                                                                  {
                                                                      new TreeNodeViewModel()
                                                                  });
                        }

                        RootNodes = this._dummyNodes;
                    }
                    else
                    {
                        // Each category becomes one root node whose constructor builds its whole
                        // subtree. The new collection replaces RootNodes, which raises the
                        // RootNodes change notification.
                        RootNodes = new ReadOnlyCollection<TreeNodeViewModel>(this._repository.Categories.Select(child => (TreeNodeViewModel)new CommandTreeNodeModel(child)).ToList());
                    }
                }
            }
        }

        public ICommand SearchCurrentOrNextCommand { get; set; }

        public ICommand SearchPrevCommand { get; set; }

        public ICommand SearchNextCommand { get; set; }

        public bool IsTextFound
        {
            get
            {
                return this._isTextFound;
            }

            set
            {
                // The change notification is raised on every assignment, even when the value is
                // unchanged.
                this._isTextFound = value;
                this.OnPropertyChanged("IsTextFound");
            }
        }

        public bool IsSearchOpen
        {
            get
            {
                return this._isSearchOpen;
            }

            set
            {
                this._isSearchOpen = value;
                this.OnPropertyChanged("IsSearchOpen");
            }
        }

        /// <summary>
        /// Each search command gets the model later, from the parameter passed to Execute, and not
        /// from this constructor.
        /// </summary>
        public CommandTreeModel()
        {
            SearchPrevCommand = new SearchPrevCommand();
            SearchNextCommand = new SearchNextCommand();
            SearchCurrentOrNextCommand = new SearchCurrentOrNextCommand();
        }

        #endregion

        #region Implementation of INotifyPropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string name)
        {
            // Exceptions thrown by listeners are logged and swallowed, so a failing handler cannot
            // abort the property setter that raised the event.
            try
            {
                if (PropertyChanged != null)
                    PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
            catch (Exception e)
            {
                log.Error(String.Format("Exception in OnPropertyChanged({0})", name), e);
            }
        }

        #endregion

        #region RootNodes

        public ReadOnlyCollection<TreeNodeViewModel> RootNodes
        {
            get
            {
                return this._rootNodes;
            }
            set
            {
                // The whole collection is replaced, so the tree gets one notification per rebuild
                // rather than one per node.
                this._rootNodes = value;
                OnPropertyChanged("RootNodes");
            }
        }

        #endregion

        #region ToolModel

        private GmasScriptManagerToolModel _toolModel;

        public GmasScriptManagerToolModel ToolModel
        {
            get
            {
                return this._toolModel;
            }

            set
            {
                this._toolModel = value;
                if (this._toolModel != null)
                {
                    // The repository is matched to the current target at once, before subscribing,
                    // so the tree is correct without waiting for the first target change event.
                    this.ChangeCommandRepository(this, null);
                    this._toolModel.SelectedAxisTargetChangedEvent += this.ChangeCommandRepository;
                }
            }
        }

        #endregion

        #region SearchText

        private string _searchText;

        /// <summary>
        /// Gets/Sets the text searched for in the command names
        /// </summary>
        public string SearchText
        {
            get
            {
                return this._searchText;
            }

            set
            {
                this._searchText = value;
                OnPropertyChanged("SearchText");
            }
        }

        #endregion

        /// <summary>
        /// find selected node in the sub tree
        /// </summary>
        public CommandTreeNodeModel GetSelectedNode()
        {
            // Each root subtree is searched in order, depth first, and the first selected node
            // found is returned. The result is null when there are no root nodes or nothing is
            // selected.
            if (RootNodes != null)
            {
                foreach (CommandTreeNodeModel child in RootNodes)
                {
                    var node = child.GetSelected();
                    if (node != null)
                    {
                        return node;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// called whenever the selected axis changes and when the tool is set in the target tree model (usually on SetTarget)
        /// </summary>
        /// <param name="sender">SetTarget invokes the event</param>
        private void ChangeCommandRepository(object sender, EventArgs e)
        {
            // No target gives independent commands. A group gives group commands and an I/O device
            // gives I/O commands. Every other target type falls to the axis repository.
            if (this._toolModel.SelectedAxisTarget == null)
            {
                Repository = this._toolModel.IndependentCommandRepository; // no axis selected default to independent commands
                return;
            }

            switch (this._toolModel.SelectedAxisTarget.TargetType)
            {
                case SyreLio.Target.Model.TargetType.Group:
                    Repository = this._toolModel.GroupCommandRepository;
                    break;
                case SyreLio.Target.Model.TargetType.DriveIOGMASNetwork:
                    Repository = this._toolModel.IOCommandRepository;
                    break;
                default:
                    Repository = this._toolModel.AxisCommandRepository;
                    break;
            }
        }
    }
}
