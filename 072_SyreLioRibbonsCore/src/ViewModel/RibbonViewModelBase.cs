using System;
using System.ComponentModel;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Core.Model;
using SyreLio.Main.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Model;

namespace SyreLio.Ribbons.Core.ViewModel
{
    /// <summary>
    /// Base of the view models of the ribbon tabs. A tab's view is created from ViewType and its
    /// tab item is found in that view's resources under ViewKey. The base follows the current
    /// activity's toolset and reports its changes through the virtual On... methods.
    /// </summary>
    public class RibbonViewModelBase : INotifyPropertyChanged, IHelpService
    {
        #region Fields

        private bool _isVisible;
        private bool _isSelected;

        /// <summary>
        /// The activity and toolset whose events this ribbon is subscribed to.
        /// </summary>
        private IActivityModel _activity;
        private IToolsetModel _toolset;

        #endregion

        /// <summary>
        /// Subscribes to the current activity and toolset. The On... methods are not called here,
        /// since the derived class is not built yet; Init does the first update.
        /// </summary>
        public RibbonViewModelBase()
        {
            MainModel.Instance.ActivityChanged += MainModel_ActivityChanged;
            SetActivity(MainModel.Instance.CurrentActivity);
            SetToolset(_activity == null ? null : _activity.CurrentToolset);
        }

        #region Properties

        /// <summary>
        /// Type of the view (a UserControl) whose resources hold the tab item.
        /// </summary>
        public Type ViewType { get; set; }

        /// <summary>
        /// Resource key of the tab item in the view.
        /// </summary>
        public string ViewKey { get; set; }

        /// <summary>
        /// Contextual group of the tab; null for a tab outside any group.
        /// </summary>
        public TabGroupModel TabGroup { get; set; }

        /// <summary>
        /// One instance of the ribbon serves every tool; it is hidden rather than removed.
        /// </summary>
        public bool IsSingletoneRibbon { get; set; }

        /// <summary>
        /// The ribbon is shown in a floating tool window.
        /// </summary>
        public bool IsFloatingRibbon { get; set; }

        public bool IsVisible
        {
            get { return _isVisible; }
            set
            {
                _isVisible = value;
                OnPropertyChanged("IsVisible");
            }
        }

        /// <summary>
        /// Whether the tab is the selected one; a change raises SelectionChanged.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected != value)
                {
                    _isSelected = value;
                    OnPropertyChanged("IsSelected");
                    if (SelectionChanged != null)
                    {
                        SelectionChanged(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Key for Help system; null where the tab has no help topic.
        /// </summary>
        public virtual string HelpKey
        {
            get { return null; }
        }

        #endregion

        #region Events

        public event EventHandler SelectionChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region Virtual methods

        /// <summary>
        /// One-time init, once the ribbon's properties are set: brings it up to the current toolset.
        /// </summary>
        public virtual void Init()
        {
            if (_toolset != null)
            {
                OnToolsetChanged(null, _toolset);
            }
        }

        /// <summary>
        /// The current activity's toolset changed: the ribbon follows the new toolset's events and
        /// takes its perspective.
        /// </summary>
        public virtual void OnToolsetChanged(IToolsetModel oldToolset, IToolsetModel newToolset)
        {
            SetToolset(newToolset);
            if (newToolset != null && newToolset.CurrentPerspective != null)
            {
                OnPerspectiveChanged(newToolset.CurrentPerspective, oldToolset == null ? null : oldToolset.CurrentPerspective);
            }
        }

        /// <summary>
        /// The toolset's perspective changed.
        /// </summary>
        public virtual void OnPerspectiveChanged(IPerspective newPerspective, IPerspective oldPerspective)
        {
        }

        /// <summary>
        /// The layout of the current perspective changed.
        /// </summary>
        public virtual void OnPerspectiveLayoutChanged()
        {
        }

        /// <summary>
        /// The tools of the current perspective changed.
        /// </summary>
        public virtual void OnCurrentPerspectiveToolsChanged()
        {
        }

        /// <summary>
        /// Brings the tab's buttons up to the state of the tool model.
        /// </summary>
        protected virtual void OnUpdateUI(IToolModel toolModel)
        {
        }

        #endregion

        /// <summary>
        /// Stops following the activity and toolset; the On... methods are no longer called.
        /// </summary>
        public void Unregister()
        {
            MainModel.Instance.ActivityChanged -= MainModel_ActivityChanged;
            SetActivity(null);
            SetToolset(null);
        }

        #region Event handlers

        private void MainModel_ActivityChanged(object sender, ActivityChangeEventArgs e)
        {
            SetActivity(e.NewActivity);
            OnToolsetChanged(e.OldActivity == null ? null : e.OldActivity.CurrentToolset, e.NewActivity == null ? null : e.NewActivity.CurrentToolset);
        }

        private void Activity_CurrentToolsetChangeEvent(IToolsetModel oldModel, IToolsetModel newModel)
        {
            OnToolsetChanged(oldModel, newModel);
        }

        private void Toolset_PerspectiveChangeEvent(IPerspective newPerspective, IPerspective oldPerspective)
        {
            OnPerspectiveChanged(newPerspective, oldPerspective);
        }

        private void Toolset_PerspectiveLayoutChangeEvent(object sender, LayoutEventArgs e)
        {
            OnPerspectiveLayoutChanged();
        }

        private void Toolset_PerspectiveToolsChangeEvent(object sender, EventArgs e)
        {
            OnCurrentPerspectiveToolsChanged();
        }

        #endregion

        #region Private methods

        private void SetActivity(IActivityModel activity)
        {
            if (_activity != null)
            {
                _activity.CurrentToolsetChangeEvent -= Activity_CurrentToolsetChangeEvent;
            }

            _activity = activity;

            if (_activity != null)
            {
                _activity.CurrentToolsetChangeEvent += Activity_CurrentToolsetChangeEvent;
            }
        }

        private void SetToolset(IToolsetModel toolset)
        {
            if (_toolset != null)
            {
                _toolset.PerspectiveChangeEvent -= Toolset_PerspectiveChangeEvent;
                _toolset.PerspectiveLayoutChangeEvent -= Toolset_PerspectiveLayoutChangeEvent;
                _toolset.PerspectiveToolsChangeEvent -= Toolset_PerspectiveToolsChangeEvent;
            }

            _toolset = toolset;

            if (_toolset != null)
            {
                _toolset.PerspectiveChangeEvent += Toolset_PerspectiveChangeEvent;
                _toolset.PerspectiveLayoutChangeEvent += Toolset_PerspectiveLayoutChangeEvent;
                _toolset.PerspectiveToolsChangeEvent += Toolset_PerspectiveToolsChangeEvent;
            }
        }

        #endregion
    }
}
