using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.Selection;
using SyreLio.Core.UI.Tree;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;

namespace SyreLio.Tools.Model
{
    /// <summary>
    /// Base of every tool model: keeps the state the shell reads through <see cref="IToolModel"/>
    /// (visibility, activation, size, selected targets, status bar texts, sub tools) and raises a
    /// change event for each of them. Concrete tools are served by Spring, which sets ID and the
    /// other plain properties from the object definitions.
    /// </summary>
    public class ToolModel : IToolModel, INotifyPropertyChanged
    {
        #region Delegates

        /// <summary>
        /// Reports the progress of a long tool operation: a percentage and the text to show.
        /// </summary>
        public delegate void UpdateProgressStatus(int percent, string status);

        #endregion

        #region Fields

        private string _name;
        private string _id;
        private bool _visible;
        private bool _isEnabled = true;
        private bool _active;
        private int _toolWidth;
        private int _toolHeight;
        private bool _isFloating;
        // Kept untyped so the class loads where no WPF is present; the property gives it its type.
        private object _floatingToolWindow;
        /// <summary>
        /// Backing field of SelectedTarget; derived tools read it in OnSelectedTargetChanged.
        /// </summary>
        protected TargetModel _selectedTarget;
        private IList<TargetModel> _selectedTargets = new List<TargetModel>();
        private bool _isTargetLocked;
        private int _displayNameNumber = -1;
        private string _statusLabelName;
        private bool _showProgressBar;
        private string _rightStatusLabel;
        private bool _isErrorRightStatusLabel;
        private string _extraInfo;
        private string _extraInfoTooltip;
        private IList<IToolModel> _subToolModels = new List<IToolModel>();
        private ToolSettingsModel _settingsModel;
        private bool _allFocused;
        private bool _isPercentDegre;
        private int _currentDegre;
        private int _totalDegre = 100;

        /// <summary>
        /// How many floating windows of this tool may be open at once; 0 allows only one.
        /// </summary>
        protected int _multipleFloatingWindowsCount;

        /// <summary>
        /// The smallest size a floating window of the tool may take; 0 leaves it free.
        /// </summary>
        protected double _floatingWindowMinimumHeight;
        protected double _floatingWindowMinimumWidth;

        /// <summary>
        /// The selection models the toolset hands to its tree models, by index.
        /// </summary>
        protected IList<TreeSelectionModel> _treeSelectionModels = new List<TreeSelectionModel>();

        #endregion

        #region Constructors

        public ToolModel()
        {
            // Named, as the toolset view keeps the node picked in a tree under its selection's name.
            _treeSelectionModels.Add(new TreeSelectionModel { SelectionModelName = GetType().Name });
        }

        #endregion

        #region Events

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<NamedElementCancelEventArgs> NameChanging;

        public event EventHandler<NamedElementEventArgs> NameChanged;

        public event EventHandler VisibleChanged;

        public event EventHandler IsEnabledChanged;

        public event EventHandler ActiveChanged;

        public event ToolSizeChangeHandler ToolSizeChanged;

        public event TargetSelectionChangeHandler SelectedTargetChanged;

        public event EventHandler SelectedTargetsChanged;

        public event EventHandler<DisplayNameEventArgs> DisplayName_Changed;

        public event UpdateProgressStatus UpdateProgressStatusEvent;

        public event EventHandler ExtraInfoChanged;

        public event EventHandler ExtraInfoTooltipChanged;

        public event SubToolModelsChangeHandler SubToolModelsChanged;

        /// <summary>
        /// Asked before a tree selection changes the selected target; a handler that sets Cancel
        /// keeps the current selection.
        /// </summary>
        public event EventHandler<CancelEventArgs> CheckSelectedTarget;

        #endregion

        #region INamedElement

        /// <summary>
        /// Setting the current name again raises nothing; a NameChanging handler that sets Cancel
        /// keeps the old name.
        /// </summary>
        public virtual string Name
        {
            get { return _name; }
            set
            {
                if (_name == value)
                {
                    return;
                }

                var changing = new NamedElementCancelEventArgs(_name, value);
                if (NameChanging != null)
                {
                    NameChanging(this, changing);
                }
                if (changing.Cancel)
                {
                    return;
                }

                string oldName = _name;
                _name = value;
                if (NameChanged != null)
                {
                    NameChanged(this, new NamedElementEventArgs(oldName, value));
                }
                NotifyPropertyChanged("Name");
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// The help topic of the tool; by default its ID.
        /// </summary>
        public virtual string HelpKey
        {
            get { return ID; }
        }

        public bool IsSingleInstance
        {
            get { return !AllowMultiple; }
        }

        public bool Visible
        {
            get { return _visible; }
            set
            {
                if (_visible != value)
                {
                    _visible = value;
                    OnVisibleChanged(EventArgs.Empty);
                    NotifyPropertyChanged("Visible");
                }
            }
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled != value)
                {
                    _isEnabled = value;
                    if (IsEnabledChanged != null)
                    {
                        IsEnabledChanged(this, EventArgs.Empty);
                    }
                    NotifyPropertyChanged("IsEnabled");
                }
            }
        }

        /// <summary>
        /// The message that tells why the tool is disabled for the selected target.
        /// </summary>
        public string DisabledErrorMessage { get; set; }

        public bool Active
        {
            get { return _active; }
        }

        public int ToolWidth
        {
            get { return _toolWidth; }
            set
            {
                if (_toolWidth != value)
                {
                    _toolWidth = value;
                    NotifyPropertyChanged("ToolWidth");
                }
            }
        }

        public int ToolHeight
        {
            get { return _toolHeight; }
            set
            {
                if (_toolHeight != value)
                {
                    _toolHeight = value;
                    NotifyPropertyChanged("ToolHeight");
                }
            }
        }

        public int MaxDefaultWidthIncrease { get; set; }

        public int MaxDefaultHeightIncrease { get; set; }

        public bool SetMaxDefaultWidth { get; set; }

        public bool IsRestrictToMaxSize { get; set; }

        public bool IsExpendToMaxSize { get; set; }

        /// <summary>
        /// The largest share of the parent the tool may take, as fractions of its width and height.
        /// </summary>
        public SizeF MaxSizeInParent { get; set; }

        public bool IsMainTool { get; set; }

        public bool AllowMultiple { get; set; }

        public bool CanUpdateCommandAxis { get; set; }

        /// <summary>
        /// Also switches the first tree selection model between single and multiple selection.
        /// </summary>
        public bool AllowMultipleSelection
        {
            get { return _treeSelectionModels.Count > 0 && _treeSelectionModels[0].IsMultiSelect; }
            set
            {
                if (_treeSelectionModels.Count > 0)
                {
                    _treeSelectionModels[0].IsMultiSelect = value;
                }
            }
        }

        public bool AllowDragDrop { get; set; }

        public bool IsFloating
        {
            get { return _isFloating; }
            set
            {
                if (_isFloating != value)
                {
                    _isFloating = value;
                    NotifyPropertyChanged("IsFloating");
                }
            }
        }

        public bool IsFloatingReplication { get; set; }

        public Window FloatingToolWindow
        {
            get { return _floatingToolWindow as Window; }
            set { _floatingToolWindow = value; }
        }

        /// <summary>
        /// The object id the tool is served under; resources and settings are looked up by it.
        /// </summary>
        public string ID
        {
            get { return _id; }
            set
            {
                if (_id != value)
                {
                    _id = value;
                    NotifyPropertyChanged("ID");
                    OnDisplayNameChanged();
                }
            }
        }

        public string IconPath { get; set; }

        /// <summary>
        /// Handlers of CheckSelectedTarget are not asked here: they veto tree selections, and a
        /// value set in code is taken as it is. Setting the same target again raises nothing.
        /// </summary>
        public virtual TargetModel SelectedTarget
        {
            get { return _selectedTarget; }
            set
            {
                if (_selectedTarget == value)
                {
                    return;
                }

                TargetModel oldTarget = _selectedTarget;
                _selectedTarget = value;
                OnSelectedTargetChanged(new TargetSelectionEventArgs(oldTarget, value));
                NotifyPropertyChanged("SelectedTarget");
            }
        }

        /// <summary>
        /// Setting a list (null gives an empty one) raises SelectedTargetsChanged; a change made in
        /// the list itself is told with RaiseSelectedTargetsChanged.
        /// </summary>
        public IList<TargetModel> SelectedTargets
        {
            get { return _selectedTargets; }
            set
            {
                _selectedTargets = value ?? new List<TargetModel>();
                RaiseSelectedTargetsChanged();
            }
        }

        public bool AllowMultipleFloatingWindows
        {
            get { return MultipleFloatingWindowsCount != 0; }
        }

        public int MultipleFloatingWindowsCount
        {
            get { return _multipleFloatingWindowsCount; }
            set { _multipleFloatingWindowsCount = value; }
        }

        public double FloatingWindowMinimumHeight
        {
            get { return _floatingWindowMinimumHeight; }
            set { _floatingWindowMinimumHeight = value; }
        }

        public double FloatingWindowMinimumWidth
        {
            get { return _floatingWindowMinimumWidth; }
            set { _floatingWindowMinimumWidth = value; }
        }

        public bool IsTargetLocked
        {
            get { return _isTargetLocked; }
            set
            {
                if (_isTargetLocked != value)
                {
                    _isTargetLocked = value;
                    NotifyPropertyChanged("IsTargetLocked");
                }
            }
        }

        /// <summary>
        /// The tool's title from the resources ("&lt;ID&gt;_Name", else the ID), followed by its
        /// number when several tools with the same ID are shown (DisplayNameNumber above 0), as in
        /// "Terminal 2".
        /// </summary>
        public virtual string DisplayName
        {
            get
            {
                string name = null;
                if (!string.IsNullOrEmpty(ID))
                {
                    name = Properties.Resources.ResourceManager.GetString(ID + "_Name");
                }
                if (string.IsNullOrEmpty(name))
                {
                    name = ID;
                }
                return DisplayNameNumber > 0 ? string.Format("{0} {1}", name, DisplayNameNumber) : name;
            }
        }

        /// <summary>
        /// -1 (or 0) shows no number.
        /// </summary>
        public int DisplayNameNumber
        {
            get { return _displayNameNumber; }
            set
            {
                if (_displayNameNumber != value)
                {
                    _displayNameNumber = value;
                    OnDisplayNameChanged();
                }
            }
        }

        public bool UsingPrivateProgressBar { get; set; }

        public bool UsingTargetNameLabel { get; set; }

        public string StatusLabelName
        {
            get { return _statusLabelName; }
            set
            {
                _statusLabelName = value;
                NotifyPropertyChanged("StatusLabelName");
            }
        }

        public bool ShowProgressBar
        {
            get { return _showProgressBar; }
            set
            {
                if (_showProgressBar != value)
                {
                    _showProgressBar = value;
                    NotifyPropertyChanged("ShowProgressBar");
                }
            }
        }

        public string RightStatusLabel
        {
            get { return _rightStatusLabel; }
            set
            {
                _rightStatusLabel = value;
                NotifyPropertyChanged("RightStatusLabel");
            }
        }

        public bool IsErrorRightStatusLabel
        {
            get { return _isErrorRightStatusLabel; }
            set
            {
                _isErrorRightStatusLabel = value;
                NotifyPropertyChanged("IsErrorRightStatusLabel");
            }
        }

        public string ExtraInfo
        {
            get { return _extraInfo; }
            set
            {
                if (_extraInfo != value)
                {
                    _extraInfo = value;
                    if (ExtraInfoChanged != null)
                    {
                        ExtraInfoChanged(this, EventArgs.Empty);
                    }
                    NotifyPropertyChanged("ExtraInfo");
                }
            }
        }

        public string ExtraInfoTooltip
        {
            get { return _extraInfoTooltip; }
            set
            {
                if (_extraInfoTooltip != value)
                {
                    _extraInfoTooltip = value;
                    if (ExtraInfoTooltipChanged != null)
                    {
                        ExtraInfoTooltipChanged(this, EventArgs.Empty);
                    }
                    NotifyPropertyChanged("ExtraInfoTooltip");
                }
            }
        }

        /// <summary>
        /// A plain tree selection unless the tool's definition gives its own (the workspace tree's).
        /// </summary>
        public IList<TreeSelectionModel> TreeSelectionModels
        {
            get { return _treeSelectionModels; }
            set { _treeSelectionModels = value; }
        }

        /// <summary>
        /// The tool's saved settings; tools that keep settings of their own kind override it.
        /// </summary>
        public virtual ToolSettingsModel SettingsModel
        {
            get { return _settingsModel; }
            set { _settingsModel = value; }
        }

        /// <summary>
        /// Tools shown inside this one. Each one's visibility changes are told on as
        /// SubToolModelsChanged.
        /// </summary>
        public IList<IToolModel> SubToolModels
        {
            get { return _subToolModels; }
            set
            {
                foreach (IToolModel subTool in _subToolModels)
                {
                    subTool.VisibleChanged -= SubToolModel_VisibleChanged;
                }
                _subToolModels = value ?? new List<IToolModel>();
                foreach (IToolModel subTool in _subToolModels)
                {
                    subTool.VisibleChanged += SubToolModel_VisibleChanged;
                }
            }
        }

        /// <summary>
        /// Set while a command must act on all the tool's fields, not only the focused one.
        /// </summary>
        public bool AllFocused
        {
            get { return _allFocused; }
            set
            {
                _allFocused = value;
                NotifyPropertyChanged("AllFocused");
            }
        }

        /// <summary>
        /// True while the progress bar shows CurrentDegre as a percentage, false while it shows
        /// CurrentDegre out of TotalDegre.
        /// </summary>
        public bool IsPercentDegre
        {
            get { return _isPercentDegre; }
            set
            {
                _isPercentDegre = value;
                NotifyPropertyChanged("IsPercentDegre");
            }
        }

        /// <summary>
        /// The progress bar's value.
        /// </summary>
        public int CurrentDegre
        {
            get { return _currentDegre; }
            set
            {
                _currentDegre = value;
                NotifyPropertyChanged("CurrentDegre");
            }
        }

        /// <summary>
        /// The progress bar's full value (100 by default).
        /// </summary>
        public int TotalDegre
        {
            get { return _totalDegre; }
            set
            {
                _totalDegre = value;
                NotifyPropertyChanged("TotalDegre");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// A second call while active does nothing.
        /// </summary>
        public virtual void Activate()
        {
            if (_active)
            {
                return;
            }
            _active = true;
            SubscribeToTreeSelectionModelsEvents(true);
            OnActiveChanged(EventArgs.Empty);
        }

        public virtual void Deactivate()
        {
            if (!_active)
            {
                return;
            }
            _active = false;
            SubscribeToTreeSelectionModelsEvents(false);
            OnActiveChanged(EventArgs.Empty);
        }

        public virtual bool CanUnVisible()
        {
            return true;
        }

        public virtual bool CanDeactivate()
        {
            return true;
        }

        /// <summary>
        /// Files the tool holds that are not saved yet; none by default.
        /// </summary>
        public virtual List<FileModel> GetUnsavedFiles()
        {
            return new List<FileModel>();
        }

        /// <summary>
        /// Called when the user cancels closing with unsaved files; nothing to undo by default.
        /// </summary>
        public virtual void ChangeIsDirtyFileAfterCancel()
        {
        }

        public void RaiseSelectedTargetsChanged()
        {
            OnSelectedTargetsChanged(EventArgs.Empty);
        }

        /// <summary>
        /// Raises PropertyChanged for the named property.
        /// </summary>
        public void NotifyPropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Takes the size the view reports and tells the listeners whether the view's width and/or
        /// height are to become its default size.
        /// </summary>
        public void RaiseToolSizeChanged(int width, int height, bool setViewWidthToDefault = false, bool setViewHeightToDefault = false)
        {
            ToolWidth = width;
            ToolHeight = height;
            if (ToolSizeChanged != null)
            {
                ToolSizeChanged(this, new ToolSizeChangedEventArgs(setViewWidthToDefault, setViewHeightToDefault));
            }
        }

        /// <summary>
        /// Shows a tool inside this one: it is added to SubToolModels (once) and told as shown.
        /// </summary>
        public void AddSubToolModel(IToolModel subToolModel)
        {
            if (subToolModel == null || _subToolModels.Contains(subToolModel))
            {
                return;
            }
            _subToolModels.Add(subToolModel);
            subToolModel.VisibleChanged += SubToolModel_VisibleChanged;
            OnSubToolModelsChanged(subToolModel, true);
        }

        /// <summary>
        /// Takes a tool out of SubToolModels and tells it as hidden; a tool not there is ignored.
        /// </summary>
        public void RemoveSubToolModel(IToolModel subToolModel)
        {
            if (subToolModel == null || !_subToolModels.Remove(subToolModel))
            {
                return;
            }
            subToolModel.VisibleChanged -= SubToolModel_VisibleChanged;
            OnSubToolModelsChanged(subToolModel, false);
        }

        protected void OnUpdateProgressStatus(int percent, string status)
        {
            if (UpdateProgressStatusEvent != null)
            {
                UpdateProgressStatusEvent(percent, status);
            }
        }

        protected virtual void OnVisibleChanged(EventArgs e)
        {
            if (VisibleChanged != null)
            {
                VisibleChanged(this, e);
            }
        }

        protected virtual void OnActiveChanged(EventArgs e)
        {
            if (ActiveChanged != null)
            {
                ActiveChanged(this, e);
            }
            NotifyPropertyChanged("Active");
        }

        /// <summary>
        /// Checks whether the tool works with the new target, then tells the listeners.
        /// </summary>
        protected virtual void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            CheckIfToolModelIsEnabled();
            if (SelectedTargetChanged != null)
            {
                SelectedTargetChanged(this, e);
            }
        }

        protected virtual void OnSelectedTargetsChanged(EventArgs e)
        {
            if (SelectedTargetsChanged != null)
            {
                SelectedTargetsChanged(this, e);
            }
            NotifyPropertyChanged("SelectedTargets");
        }

        /// <summary>
        /// Tools that do not support some targets set IsEnabled (and DisabledErrorMessage) here; the
        /// base tool supports every target.
        /// </summary>
        protected virtual void CheckIfToolModelIsEnabled()
        {
        }

        /// <summary>
        /// Called with true on activation and false on deactivation: while active the tool lets
        /// CheckSelectedTarget handlers veto tree selection changes.
        /// </summary>
        protected virtual void SubscribeToTreeSelectionModelsEvents(bool subscribe)
        {
            foreach (TreeSelectionModel selectionModel in _treeSelectionModels)
            {
                if (selectionModel == null)
                {
                    continue;
                }
                selectionModel.SelectionChanging -= TreeSelectionModel_SelectionChanging;
                if (subscribe)
                {
                    selectionModel.SelectionChanging += TreeSelectionModel_SelectionChanging;
                }
            }
        }

        private void TreeSelectionModel_SelectionChanging(object sender, SelectionChangingEventArgs e)
        {
            if (CheckSelectedTarget != null && !e.Cancel)
            {
                var check = new CancelEventArgs();
                CheckSelectedTarget(this, check);
                e.Cancel = check.Cancel;
            }
        }

        private void SubToolModel_VisibleChanged(object sender, EventArgs e)
        {
            IToolModel subTool = sender as IToolModel;
            if (subTool != null)
            {
                OnSubToolModelsChanged(subTool, subTool.Visible);
            }
        }

        private void OnSubToolModelsChanged(IToolModel subTool, bool isVisible)
        {
            if (SubToolModelsChanged != null)
            {
                SubToolModelsChanged(this, new SubToolModelsChangedEventArgs(subTool, isVisible));
            }
        }

        private void OnDisplayNameChanged()
        {
            if (DisplayName_Changed != null)
            {
                DisplayName_Changed(this, new DisplayNameEventArgs { DisplayName = DisplayName });
            }
            NotifyPropertyChanged("DisplayName");
        }

        public override string ToString()
        {
            return DisplayName ?? base.ToString();
        }

        #endregion
    }
}
