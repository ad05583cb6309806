/*
 * Hosts up to four tool views of the current toolset in the slots ToolView1 to ToolView4 and
 * arranges them by the current perspective's layout. It follows a chain of models. MainModel's
 * current activity supplies the toolset, the toolset supplies the perspective, and setting the
 * perspective calls ChangeLayout, with change events at each level feeding back into the same
 * setters. On a layout change the views already in the slots are kept in _oldTools and reused by
 * tool name, and the remaining slots are filled from views cached for a returning toolset or
 * borrowed from ToolViewFactory; views left over are returned to the factory. The control also
 * sends the main tool's tree selection to MainModel.TargetSelection and passes the main tool's
 * maximum size to ToolsetVM.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;
using System.Windows.Input;
using SyreLio.Activity.Model;
using SyreLio.Activity.Model.Toolset;
using SyreLio.Core.Base;
using SyreLio.Core.Model;
using SyreLio.Core.UI;
using SyreLio.Core.UI.Selection;
using SyreLio.Core.UI.Tree;
using SyreLio.Core.UI.ToolContainer;
using SyreLio.Main.Model;
using SyreLio.Perspectives.Model;
using SyreLio.Tools.Model;
using SyreLio.View.Model;
using SyreLio.View.Tools;
using SyreLio.View.Toolset.ViewModel;
using SyreLio.Workspace.Model;
using Common.Logging;
using SelectionChangedEventArgs = SyreLio.Core.UI.Selection.SelectionChangedEventArgs;

namespace SyreLio.View.Toolset
{
    /// <summary>
    /// Control that owns the four slot properties and rebuilds their contents when the activity,
    /// toolset, perspective or layout changes.
    /// </summary>
    public class ToolsetView : Control, INotifyPropertyChanged
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(ToolsetView));

        /// <summary>
        /// True only while the ToolsetModel setter assigns CurrentPerspective, so ChangeLayout
        /// tries cached views instead of reading the current slots; ChangeLayout then overwrites it
        /// with whether a cache was found.
        /// </summary>
        private bool _newToolset = false;

        /// <summary>
        /// Set when a toolset is attached, so the next LayoutUpdated applies the main tool's
        /// enabled state to the WinForms hosts once and then clears it.
        /// </summary>
        private bool _needUpdateHostVisiblity = false;
        /// <summary>
        /// View model that holds the perspective, layout and main tool size; it is also the
        /// DataContext once InitializeScreendividers has run.
        /// </summary>
        private ToolsetVM _vm;

        /// <summary>
        /// Layout of the slots, TwoTools by default; ChangeLayout and CurrentPerspective keep it in
        /// step with the perspective and the view model.
        /// </summary>
        public static readonly DependencyProperty LayoutTypeProperty =
            DependencyProperty.Register("LayoutType",
            typeof(ToolLayout), typeof(ToolsetView),
            new FrameworkPropertyMetadata(ToolLayout.TwoTools),
            new ValidateValueCallback(OnValidateValueCallback));

        /// <summary>
        /// Slot properties hold either a ToolWithToolbar or a WindowsFormsHost wrapping a WinForms
        /// IToolView; ViewChangedCallback runs whenever a slot's content is replaced.
        /// </summary>
        public static readonly DependencyProperty ToolView1Property =
            DependencyProperty.Register("ToolView1",
            typeof(object), typeof(ToolsetView),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ViewChangedCallback)),
            new ValidateValueCallback(OnValidateToolViewCallback));

        public static readonly DependencyProperty ToolView2Property =
            DependencyProperty.Register("ToolView2",
            typeof(object), typeof(ToolsetView),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ViewChangedCallback)),
            new ValidateValueCallback(OnValidateToolViewCallback));

        public static readonly DependencyProperty ToolView3Property =
            DependencyProperty.Register("ToolView3",
            typeof(object), typeof(ToolsetView),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ViewChangedCallback)),
            new ValidateValueCallback(OnValidateToolViewCallback));

        public static readonly DependencyProperty ToolView4Property =
            DependencyProperty.Register("ToolView4",
            typeof(object), typeof(ToolsetView),
            new FrameworkPropertyMetadata(new PropertyChangedCallback(ViewChangedCallback)),
            new ValidateValueCallback(OnValidateToolViewCallback));




        /// <summary>
        /// Points the default style key at this type, so the control takes its template from the
        /// theme style keyed by ToolsetView.
        /// </summary>
        static ToolsetView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(ToolsetView),
                new FrameworkPropertyMetadata(typeof(ToolsetView)));
        }

        /// <summary>
        /// Runs mapped-with-key command.
        /// </summary>
        /// <param name="e">Key event args.</param>
        protected override void OnPreviewKeyDown(KeyEventArgs e)
        {
            base.OnPreviewKeyDown(e);
            // Only the first slot gets key commands, and only after the base handler has run.
            RunCommands(ToolView1, e.Key);
        }

        private void RunCommands(object toolView, Key key)
        {
            // A WinForms view hosted in a WindowsFormsHost is not a ToolWithToolbar, so keys are
            // ignored for it.
            ToolWithToolbar toolWithToolbar = toolView as ToolWithToolbar;
            if (toolWithToolbar != null)
            {
                toolWithToolbar.RunCommandByKey(key);
            }
        }

        public ToolLayout LayoutType
        {
            get
            {
                return (ToolLayout)GetValue(LayoutTypeProperty);
            }
            set
            {
                SetValue(LayoutTypeProperty, value);
            }
        }

        /// <summary>
        /// Accepts every value; no layout is rejected.
        /// </summary>
        private static bool OnValidateValueCallback(object value)
        {
            return true;
        }

        public object ToolView1
        {
            get
            {
                return GetValue(ToolView1Property);
            }
            set
            {
                SetValue(ToolView1Property, value);
            }
        }

        public object ToolView2
        {
            get
            {
                return GetValue(ToolView2Property);
            }
            set
            {
                SetValue(ToolView2Property, value);
            }
        }

        public object ToolView3
        {
            get
            {
                return GetValue(ToolView3Property);
            }
            set
            {
                SetValue(ToolView3Property, value);
            }
        }

        public object ToolView4
        {
            get
            {
                return GetValue(ToolView4Property);
            }
            set
            {
                SetValue(ToolView4Property, value);
            }
        }

        private static bool OnValidateToolViewCallback(object value)
        {
            return true;
        }

        /// <summary>
        /// When a slot's content is replaced, unsubscribes this control from the outgoing view's
        /// tool model, so a model leaving the slot no longer calls back for size or activation
        /// changes. A slot that was empty before has no old value and nothing is detached.
        /// </summary>
        private static void ViewChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if (e.OldValue != null)
            {
                ToolsetView toolsetView = d as ToolsetView;
                // Resolves the old content whether it was a ToolWithToolbar or a host whose child
                // is an IToolView.
                IToolView toolView = toolsetView.TryGetToolView(e.OldValue);
                if (toolView != null && toolView.ToolModel != null)
                {
                    toolsetView.RemoveToolModelEvents(toolView.ToolModel);
                }
            }
        }
        /// <summary>
        /// Views per slot for each toolset, keyed by toolset name; StoreToolsetTools fills it when
        /// the control switches away from a toolset and LoadToolsetTools reads it when the toolset
        /// returns.
        /// </summary>
        private Dictionary<string, List<IToolView>> _toolsetViews = new Dictionary<string, List<IToolView>>();

        /// <summary>
        /// The old tools before changing the pespective, and tools array another way.
        /// </summary>
        private List<IToolView> _oldTools = new List<IToolView>();

        /// <summary>
        /// To prevent loop-time instancing views, we use these as avaliable ones.
        /// </summary>
        private List<IToolView> _newTools = new List<IToolView>();

        /// <summary>
        /// Builds the control, optionally taking over another instance's caches, model state and
        /// slot contents. When old is given, its ToolsetModel and that model's CurrentPerspective
        /// must not be null, or this throws.
        /// </summary>
        public ToolsetView(ToolsetView old)
        {
            if (old != null)
            {
                this._toolsetViews = old._toolsetViews;
                this._newToolset = old._newToolset;
                this._oldTools = old._oldTools;
                this._newTools = old._newTools;
                this._needUpdateHostVisiblity = old._needUpdateHostVisiblity;
                this._vm = old._vm;

                _toolsetModel = old.ToolsetModel;
                // The perspective goes into the view model copied from old, before
                // InitializeScreendividers below replaces _vm with a fresh one.
                _vm.CurrentPerspective = old.ToolsetModel.CurrentPerspective;
                LayoutType = old.ToolsetModel.CurrentPerspective.ToolLayout;

                // Assigning the slots fires ViewChangedCallback, but a new instance's slots start
                // empty, so nothing is detached.
                ToolView1 = old.ToolView1;
                ToolView2 = old.ToolView2;
                ToolView3 = old.ToolView3;
                ToolView4 = old.ToolView4;
            }

            this.LayoutUpdated += ToolsetView_LayoutUpdated;

            this.Loaded += ToolsetView_Loaded;
            // Creates the view model and DataContext before SetupWorkspace, because the
            // ToolsetModel setter and ChangeLayout both read them.
            InitializeScreendividers();
            // Attaches to the current activity, which cascades through ActivityModel, ToolsetModel
            // and CurrentPerspective into the first ChangeLayout.
            SetupWorkspace();

            // Wired after InitializeScreendividers, so the view model receiving size changes is
            // the one in DataContext.
            SizeChanged += _vm.OnSizeChanged;
        }

        /// <summary>
        /// Detaches the handlers SetToolView attached to a tool model; a null model is ignored.
        /// </summary>
        private void RemoveToolModelEvents(IToolModel toolModel)
        {
            if (toolModel != null)
            {
                toolModel.ToolSizeChanged -= MainTool_toolSizeChanged;
                toolModel.ActiveChanged -= toolModel_ActiveChanged;
            }
        }

        void ToolsetView_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Runs after each layout pass. It applies any pending host visibility and resizes the
        /// views when the control's actual size differs from the last size seen.
        /// </summary>
        void ToolsetView_LayoutUpdated(object sender, EventArgs e)
        {
            if (_needUpdateHostVisiblity)
            {
                ToolModel_IsEnabledChanged(this, EventArgs.Empty);
                _needUpdateHostVisiblity = false;
            }

            // The cached size starts at 0, so the first pass with a real size always triggers a
            // resize.
            if (_ActualHeight != ActualHeight || _ActualWidth != ActualWidth)
            {
                _ActualHeight = ActualHeight;
                _ActualWidth = ActualWidth;

                // On the dispatcher thread the resize runs at once; otherwise it is marshalled to
                // the dispatcher at SystemIdle priority, after a 10 ms sleep.
                if (Dispatcher.CheckAccess())
                {
                    ResizeViews();
                }
                else
                {
                    Dispatcher.Invoke((Action)(() =>
                    {
                        Thread.Sleep(10);
                        ResizeViews();
                    }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                }
            }
        }

        /// <summary>
        /// Creates the view model and makes it the binding source for the template.
        /// </summary>
        private void InitializeScreendividers()
        {
            _vm = new ToolsetVM();
            DataContext = _vm;
        }

        private void SetupWorkspace()
        {
            // Follows later activity switches; the current activity is taken once right away.
            MainModel.Instance.ActivityChanged += ActivityChanged;
            ActivityModel = MainModel.Instance.CurrentActivity;
        }

        /// <summary>
        /// Last actual size handled by ToolsetView_LayoutUpdated, used to detect real size changes.
        /// </summary>
        private double _ActualHeight;
        private double _ActualWidth;

        #region Activity Model

        private IActivityModel _activityModel;

        /// <summary>
        /// The Activity that participates
        /// </summary>
        public IActivityModel ActivityModel
        {
            get
            {
                return _activityModel;
            }
            // Moves the toolset-change subscription from the previous activity to the new one,
            // then adopts the new activity's current toolset. Setting null only detaches, and
            // ToolsetModel stays as it was.
            set
            {
                if (_activityModel != null)
                {
                    _activityModel.CurrentToolsetChangeEvent -= CurrentToolsetChanged;
                }
                _activityModel = value;
                if (_activityModel != null)
                {
                    _activityModel.CurrentToolsetChangeEvent += CurrentToolsetChanged;
                    ToolsetModel = _activityModel.CurrentToolset;
                }
            }
        }

        #endregion

        #region Toolset Model

        /// <summary>
        /// Toolset being shown; every slot index maps to an entry of its Tools list.
        /// </summary>
        private IToolsetModel _toolsetModel;
        /// <summary>
        /// Set by ResizeViews before CalculateMainToolMaxSize, which does nothing while it is
        /// false.
        /// </summary>
        private bool _need2CalculateMainToolMaxSize = false;

        public IToolsetModel ToolsetModel
        {
            get
            {
                return _toolsetModel;
            }
            // Switches the control to another toolset. The order matters: the outgoing toolset is
            // unsubscribed and its views stored while _toolsetModel still points at it, then the
            // new model is published, subscribed and laid out. Setting null only detaches and
            // stores.
            set
            {
                if (this._toolsetModel != null)
                {
                    this._toolsetModel.PerspectiveChangeEvent -= CurrentPerspectiveChanged;
                    this._toolsetModel.PerspectiveLayoutChangeEvent -= PerspectiveLayoutChanged;
                    this._toolsetModel.PerspectiveToolsChangeEvent -= PerspectiveToolsChanged;
                    if (this._toolsetModel.MainTool != null)
                    {
                        this._toolsetModel.MainTool.IsEnabledChanged -= ToolModel_IsEnabledChanged;
                    }

                    // Only the first two tree selection models of the main tool are followed; any
                    // further ones are ignored.
                    if (_toolsetModel.MainTool != null && _toolsetModel.MainTool.TreeSelectionModels.Count > 0)
                    {
                        _toolsetModel.MainTool.TreeSelectionModels[0].SelectionChanged -= OnSelectionModelTargetChanged;

                        if (_toolsetModel.MainTool.TreeSelectionModels.Count > 1)
                        {
                            _toolsetModel.MainTool.TreeSelectionModels[1].SelectionChanged -= OnSelectionModelTargetChanged;
                        }
                    }

                    // Must run before _toolsetModel is overwritten, because it keys the cache by
                    // the outgoing toolset's name and reads its Tools.
                    this.StoreToolsetTools();
                }
                // The view model gets the new toolset before CurrentPerspective is assigned, so
                // ChangeLayout reads a layout that matches it.
                ToolsetVM vm = this.DataContext as ToolsetVM;
                if (vm != null)
                {
                    vm.ToolsetModel = value;
                }
                this._toolsetModel = value;
                this.OnPropertyChanged("ToolsetModel");

                if (_toolsetModel != null)
                {
                    _toolsetModel.PerspectiveChangeEvent += CurrentPerspectiveChanged;
                    _toolsetModel.PerspectiveLayoutChangeEvent += PerspectiveLayoutChanged;
                    _toolsetModel.PerspectiveToolsChangeEvent += PerspectiveToolsChanged;
                    if (_toolsetModel.MainTool != null)
                    {
                        _toolsetModel.MainTool.IsEnabledChanged += ToolModel_IsEnabledChanged;
                    }

                    if (_toolsetModel.MainTool != null && _toolsetModel.MainTool.TreeSelectionModels.Count > 0)
                    {
                        _toolsetModel.MainTool.TreeSelectionModels[0].SelectionChanged += OnSelectionModelTargetChanged;
                        // Sends the current selection of the first tree model to the target
                        // selection right away; the second model only reports later changes.
                        SetTargetForSelectionModel(_toolsetModel.MainTool.TreeSelectionModels[0]);

                        if (_toolsetModel.MainTool.TreeSelectionModels.Count > 1)
                        {
                            _toolsetModel.MainTool.TreeSelectionModels[1].SelectionChanged += OnSelectionModelTargetChanged;
                        }
                    }
                    // The flag makes this perspective assignment reuse views cached for this
                    // toolset name, not the previous toolset's slot contents; it is reset so later
                    // layout changes reuse slot contents again.
                    this._newToolset = true;
                    this.CurrentPerspective = _toolsetModel.CurrentPerspective;
                    this._newToolset = false;

                    // Host visibility is applied on the next layout pass, not here.
                    _needUpdateHostVisiblity = true;
                }
            }
        }

        /// <summary>
        /// Collapses every WindowsFormsHost in this control's visual tree while the main tool is
        /// disabled and shows them again once it is enabled. When hosts exist, _toolsetModel and
        /// its MainTool must not be null.
        /// </summary>
        void ToolModel_IsEnabledChanged(object sensder, EventArgs e)
        {
            List<WindowsFormsHost> children = VisualHelper.GetVisualChildCollection<WindowsFormsHost>(this);
            if (children != null && children.Count > 0)
            {
                if (!_toolsetModel.MainTool.IsEnabled)
                {
                    foreach (var child in children)
                    {
                        child.Visibility = Visibility.Collapsed;
                    }
                }
                else
                {
                    foreach (var child in children)
                    {
                        child.Visibility = Visibility.Visible;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards a change in a main-tool tree selection to the shared target selection, keyed by
        /// the selection model's name, with the node turned into a directory by the toolset.
        /// Changes from other sender types or with no item are ignored.
        /// </summary>
        public void OnSelectionModelTargetChanged(object obj, SelectionChangedEventArgs e)
        {
            if (e.Item != null && obj is SelectionModel<TreeNodeModel>)
            {
                // Single selection replaces the target; in multi-select the node is added when
                // selected and removed when deselected.
                if (!e.InMultiSelect)
                {
                    // The cast requires the toolset to be the concrete ToolsetModel class,
                    // otherwise it throws InvalidCastException.
                    MainModel.Instance.TargetSelection.SetTargetForSelectionModel(((SelectionModel<TreeNodeModel>)obj).SelectionModelName, ((SyreLio.Activity.Model.Toolset.ToolsetModel)this._toolsetModel).GetNodeDirectory((TreeNodeModel)e.Item));
                }
                else
                {
                    if (e.Selected)
                    {
                        MainModel.Instance.TargetSelection.SetTargetInMultiForSelectionModel(((SelectionModel<TreeNodeModel>)obj).SelectionModelName, ((SyreLio.Activity.Model.Toolset.ToolsetModel)this._toolsetModel).GetNodeDirectory((TreeNodeModel)e.Item));
                    }
                    else
                    {
                        MainModel.Instance.TargetSelection.RemoveTargetInMultiForSelectionModel(((SelectionModel<TreeNodeModel>)obj).SelectionModelName, ((SyreLio.Activity.Model.Toolset.ToolsetModel)this._toolsetModel).GetNodeDirectory((TreeNodeModel)e.Item));
                    }
                }
            }
        }

        /// <summary>
        /// Sends the existing selection once when a toolset is attached. Multi-select models and
        /// models with nothing selected send nothing.
        /// </summary>
        private void SetTargetForSelectionModel(SelectionModel<TreeNodeModel> selectionModel)
        {
            if (selectionModel != null && !selectionModel.IsMultiSelect)
            {
                if (selectionModel.SelectedItem != null)
                {
                    MainModel.Instance.TargetSelection.SetTargetForSelectionModel(selectionModel.SelectionModelName, ((SyreLio.Activity.Model.Toolset.ToolsetModel)this._toolsetModel).GetNodeDirectory(selectionModel.SelectedItem));
                }
            }
        }

        /// <summary>
        /// Snapshots which view shows each slot of the outgoing toolset, so the views can be put
        /// back if that toolset returns. It uses the current LayoutType and looks each model up
        /// among the four slots.
        /// </summary>
        private void StoreToolsetTools()
        {
            List<IToolView> tools;
            // A list already stored under this name is reused and cleared. It holds one entry per
            // slot the current layout shows, in slot order, with null for a slot without a tool model.
            if (this._toolsetViews.ContainsKey(this._toolsetModel.Name))
            {
                tools = this._toolsetViews[this._toolsetModel.Name];
                tools.Clear();
            }
            else
            {
                tools = new List<IToolView>();
            }
            // The loop indexes Tools up to the layout's maximum tool count, so Tools must have at
            // least that many entries.
            for (int i = 0; i < ToolsLayoutCount.GetMaxToolcount(LayoutType); i++)
            {
                IToolModel toolModel=this.ToolsetModel.Tools[i];
                if (toolModel != null)
                {
                    // Null when the model is not in any slot, so the stored list can hold null for
                    // a model that has no view shown.
                    IToolView toolView=this.GetToolViewByModel(toolModel);
                    tools.Add(toolView);
                }
                else
                {
                    tools.Add(null);
                }
            }
            // Covers the new-list case; for a reused list it reassigns the same object.
            this._toolsetViews[this._toolsetModel.Name] = tools;
        }

        /// <summary>
        /// Appends the cached views for the current toolset name to _newTools and returns true, or
        /// returns false when the name was never stored. _newTools is expected to have been cleared
        /// by ChangeLayout.
        /// </summary>
        private bool LoadToolsetTools()
        {
            if (this._toolsetViews.ContainsKey(this._toolsetModel.Name))
            {
                foreach (var item in this._toolsetViews[this._toolsetModel.Name])
                {
                    this._newTools.Add(item);
                }
                return true;
            }
            else
            {
                return false;
            }
        }

        #endregion

        /// <summary>
        /// Perspective kept in the view model. Setting a non-null value takes its layout and
        /// rebuilds the slots; setting null only stores null.
        /// </summary>
        public IPerspective CurrentPerspective
        {
            get
            {
                return _vm.CurrentPerspective;
            }
            set
            {
                _vm.CurrentPerspective = value;
                if (_vm.CurrentPerspective != null)
                {
                    LayoutType = _vm.CurrentPerspective.ToolLayout;
                    log.Debug(string.Format("ToolLayout = {0}", _vm.CurrentPerspective.ToolLayout));
                    ChangeLayout();
                }
            }
        }

        /// <summary>
        /// Rebuilds the slots for the current toolset and layout. It records the present slot
        /// contents (or loads cached views for a returning toolset), refills the slots, and then
        /// updates tool visibility.
        /// </summary>
        private void ChangeLayout()
        {
            // Without a factory no view can be borrowed or returned, so nothing changes.
            if (ToolViewFactory.Instance == null) // not safe disposed if calcelled
            {
                return;
            }
            var _vm = this.DataContext as ToolsetVM;

            if (_vm != null)
            {
                // The view model's layout takes precedence over the one CurrentPerspective just
                // assigned.
                LayoutType = _vm.ToolLayout;
            }
            _newTools.Clear();
            _oldTools.Clear();

            // The count uses the layout just assigned, so slots beyond the new layout's maximum
            // are not recorded. For a new toolset nothing is recorded, so the previous toolset's
            // views are neither reused nor returned; they stay cached under its name.
            if (!_newToolset)
            {
                for (int i = 0; i < ToolsLayoutCount.GetMaxToolcount(LayoutType); i++)
                {
                    var toolView = this.GetToolView(i);
                    this._oldTools.Add(toolView);
                }
            }
            if (_newToolset)
            {
                // Stays true only if cached views exist. A new toolset without a cache falls
                // through to SetToolsVisibleMode below with an empty _oldTools, which makes every
                // tool visible and hides none.
                _newToolset = LoadToolsetTools();
            }

            ChangeDividerControl();

            if (!_newToolset)
            {
                _ = EASApplicationContext.Instance.CurrentSettingsModel.VisualizationSettings.ColorScheme;

                SetToolsVisibleMode();
            }

        }

        /// <summary>
        /// Shows the cached tool models of the current toolset and hides those of oldName. If both
        /// names are the same, the hide runs last and wins.
        /// </summary>
        public void SetVisibleToolModels(string oldName)
        {
            this.SetToolsetVisibility(this._toolsetModel.Name, true);
            this.SetToolsetVisibility(oldName, false);
        }

        /// <summary>
        /// Sets Visible on every cached view's tool model for the named toolset; an empty or
        /// unknown name is skipped.
        /// </summary>
        private void SetToolsetVisibility(string toolsetName, bool visible)
        {
            if (!string.IsNullOrEmpty(toolsetName) && this._toolsetViews.ContainsKey(toolsetName))
            {
                foreach (var toolView in this._toolsetViews[toolsetName])
                {
                    if (toolView != null && toolView.ToolModel != null)
                    {
                        toolView.ToolModel.Visible = visible;
                    }
                }
            }
        }

        /// <summary>
        /// Sets tool visibility from the difference between the models shown before the change and
        /// the tools of MainModel's current toolset. Example: shown before [A, B], tools now [B,
        /// C]: C is made visible, B is dropped from the name list, and A remains and is hidden.
        /// </summary>
        private void SetToolsVisibleMode()
        {
            // Names of the models that were in the slots before the layout change; empty slots and
            // views without a model are skipped.
            var oldToolViewNames = this._oldTools.Where(tool => (tool != null && tool.ToolModel != null)).Select(tool => tool.ToolModel.Name).ToList();

            foreach (var t in MainModel.Instance.CurrentActivity.CurrentToolset.Tools)
            {
                if (t != null)
                {
                    if (!oldToolViewNames.Contains(t.Name))
                    {
                        if (!t.Visible)
                        {
                            t.Visible = true;
                        }
                    }
                    else
                    {
                        // Removes every occurrence of a name still in use, so only names of tools
                        // that left remain.
                        for (int i = oldToolViewNames.Count() - 1; i >= 0; i--)
                        {
                            if (oldToolViewNames[i] == t.Name)
                            {
                                oldToolViewNames.RemoveAt(i);
                            }
                        }
                    }
                }
            }

            // Only models still visible are hidden; ToList materialises the set first, so changing
            // Visible cannot alter which models the filter yields.
            var toolModelsToHide = this._oldTools.Where(t => (t != null && t.ToolModel != null && oldToolViewNames.Contains(t.ToolModel.Name) && t.ToolModel.Visible)).Select(t => t.ToolModel);

            foreach (var toolModel in toolModelsToHide.ToList())
            {
                toolModel.Visible = false;
            }
        }

        /// <summary>
        /// Single entry point for repopulating the slots.
        /// </summary>
        private void ChangeDividerControl()
        {
            RefreshDividerControl();
        }

        // this function is to refresh tools in grid without re-instancing the views
        // thus may helps a lot for the loading-effeciency of the target controller tool.
        private void RefreshDividerControl()
        {
            // not ToList() for performance
            var oldTools = _oldTools.GetRange(0, _oldTools.Count());

            // One pass per entry of Tools. Indices above 3 have no slot, so SetToolView configures
            // the view but places it nowhere.
            for (int i = 0; i < _toolsetModel.Tools.Count; i++)
            {
                var tm = _toolsetModel.Tools[i];
                // A slot without a tool model gets the empty view.
                if (tm == null)
                {
                    SetToolView(null, i);
                }
                else
                {
                    bool toolLoaded = false;

                    // Reuses a view that was already shown for a model with the same name, in
                    // whatever slot it was, e.g. B moving from slot 1 to slot 0.
                    for (int j = 0; j < oldTools.Count; j++)
                    {
                        if (oldTools[j] != null && oldTools[j].ToolModel != null && oldTools[j].ToolModel.Name.Equals(tm.Name))
                        {
                            IToolView toolView = oldTools[j];
                            this.SetToolView(toolView, i);

                            toolLoaded = true;  // marked as loaded
                            // Cleared so the same view cannot fill two slots and is not returned
                            // to the factory below.
                            oldTools[j] = null; // something to be cleaned later
                            break;
                        }
                    }
                    if (!toolLoaded)
                    {
                        IToolView toolView = null;
                        // Next choice is the view cached for this index when a returning toolset
                        // was loaded; failing that, the factory lends a view for the tool's ID.
                        if (this._newTools != null && this._newTools.Count > i && this._newTools[i] != null)
                        {
                            toolView = this._newTools[i];
                        }
                        else
                        {
                            Stopwatch sw = new Stopwatch();
                            sw.Start();
                            toolView = ToolViewFactory.Instance.BorrowToolView(_toolsetModel.Tools[i].ID);
                            sw.Stop();
                        }
                        this.SetToolView(toolView, i);
                    }
                }
            }
            // Old views that no slot took are given back: their model is deactivated and the view
            // is returned to the factory. In the example above, A's view ends here.
            for (int k = 0; k < oldTools.Count; k++)
            {
                if (oldTools[k] != null)
                {
                    ToolsetModel.DeactivateTool((oldTools[k].ToolModel));
                    IToolView toolView = oldTools[k];
                    ToolViewFactory.Instance.ReturnToolView(toolView);
                }
            }
        }

        /// <summary>
        /// Finds which slot currently shows the given model, checking slots 1 to 4 in order by
        /// reference. Returns null when none does or when the DataContext is not a ToolsetVM.
        /// </summary>
        private IToolView GetToolViewByModel(IToolModel toolModel)
        {
            IToolView toolview = null;
            ToolsetVM _vm = this.DataContext as ToolsetVM;
            if (_vm != null)
            {
                toolview = TryGetToolView(ToolView1, toolModel);
                if (toolview != null)
                    return toolview;
                toolview = TryGetToolView(ToolView2, toolModel);
                if (toolview != null)
                    return toolview;
                toolview = TryGetToolView(ToolView3, toolModel);
                if (toolview != null)
                    return toolview;
                toolview = TryGetToolView(ToolView4, toolModel);
                if (toolview != null)
                    return toolview;
            }
            return null;
        }

        /// <summary>
        /// Returns the slot content as an IToolView only if it shows exactly this model. The
        /// content may be a ToolWithToolbar or a WindowsFormsHost whose child implements IToolView.
        /// </summary>
        private IToolView TryGetToolView(object toolView, IToolModel toolModel)
        {
            IToolView view = null;

            ToolWithToolbar toolWithToolbar = toolView as ToolWithToolbar;
            if (toolWithToolbar != null && toolWithToolbar.ToolModel == toolModel)
            {
                view = toolWithToolbar;
            }

            if (view == null)
            {
                WindowsFormsHost windowsFormsHost = toolView as WindowsFormsHost;
                if (windowsFormsHost != null)
                {
                    IToolView child = windowsFormsHost.Child as IToolView;
                    if (child != null && child.ToolModel == toolModel)
                    {
                        view = child;
                    }
                }
            }
            return view;
        }

        /// <summary>
        /// Same unwrapping as above without the model check; empty slots and other content give
        /// null.
        /// </summary>
        private IToolView TryGetToolView(object toolView)
        {
            IToolView view = null;

            ToolWithToolbar toolWithToolbar = toolView as ToolWithToolbar;
            if (toolWithToolbar != null)
            {
                view = toolWithToolbar;
            }
            if (view == null)
            {
                WindowsFormsHost windowsFormsHost = toolView as WindowsFormsHost;
                if (windowsFormsHost != null)
                {
                    IToolView child = windowsFormsHost.Child as IToolView;
                    if (child != null)
                    {
                        view = child;
                    }
                }
            }
            return view;
        }

        /// <summary>
        /// Maps a slot index 0 to 3 onto ToolView1 to ToolView4; any other index gives null.
        /// </summary>
        private IToolView GetToolView(int indx)
        {
            switch(indx)
            {
                case 0:return TryGetToolView(ToolView1);
                case 1:return TryGetToolView(ToolView2);
                case 2:return TryGetToolView(ToolView3);
                case 3:return TryGetToolView(ToolView4);
                default:return null;
            }
        }

        /// <summary>
        /// Puts a view into slot index after binding it to the toolset: model, tree models,
        /// toolbar, events and activation. WinForms views are wrapped in a new WindowsFormsHost.
        /// Tools must have an entry at index.
        /// </summary>
        private void SetToolView(IToolView toolView, int index)
        {
            var sw = new Stopwatch();
            sw.Start();

            string name = string.Empty;
            if (toolView != null && toolView.ToolModel != null)
            {
                name = toolView.ToolModel.Name;
            }
            log.Debug(string.Format("Setting toolView {0}, @=[{1}]", name, index));

            // A null view is replaced by the class factory's empty view, so a slot never stays
            // empty because of a missing view.
            if (toolView == null)
            {
                toolView = ClassFactory.Instance.GetObject("EmptyToolView") as IToolView;
            }

            if (toolView != null)
            {
                var tm = _toolsetModel.Tools[index];
                // The model is replaced only if it is missing or its hash code differs from the
                // slot's model.
                if (toolView.ToolModel == null)
                {
                    toolView.ToolModel = tm;
                }
                else if (toolView.ToolModel.GetHashCode() != tm.GetHashCode())
                {
                    toolView.ToolModel = tm;
                }
                // A view needing one tree model gets the toolset's first one, so TreeModels must
                // not be empty for such a view.
                if (toolView is IToolViewWithTreeModel)
                {
                    (toolView as IToolViewWithTreeModel).TreeModel = this._toolsetModel.TreeModels[0];
                }
                if (toolView is IToolViewWithTreeModels)
                {
                    (toolView as IToolViewWithTreeModels).TreeModels = this._toolsetModel.TreeModels;
                }
                // Toolbar views learn their toolset and slot index, and each toolbar item is
                // pointed at the view's model.
                if (toolView is ToolWithToolbar)
                {
                    ToolWithToolbar tool = toolView as ToolWithToolbar;
                    tool.ToolsetModel = this.ToolsetModel;  // feature #132 related
                    tool.PanelID = index;
                    if (tool.ToolStripItemModels != null)
                    {
                        foreach (var toolItem in tool.ToolStripItemModels)
                        {
                            toolItem.ToolModel = toolView.ToolModel;
                        }
                    }
                }
                if (tm != null)
                {
                    // Detached again by ViewChangedCallback when this view's content leaves its
                    // slot.
                    tm.ActiveChanged += toolModel_ActiveChanged;
                    if (tm.IsMainTool)
                    {
                        // Removing before adding keeps exactly one size subscription even when the
                        // main tool is placed repeatedly.
                        tm.ToolSizeChanged -= MainTool_toolSizeChanged;
                        tm.ToolSizeChanged += MainTool_toolSizeChanged;

                        // An unrestricted main tool may take any size; a restricted one is sized
                        // by CalculateMainToolMaxSize.
                        if (!tm.IsRestrictToMaxSize)
                        {
                            _vm.SetMainToolMaxSize(new Size(double.MaxValue, double.MaxValue));
                        }
                    }
                    // Every model placed in a slot is made active; RefreshDividerControl
                    // deactivates models whose views are returned.
                    if (!tm.Active)
                    {
                        ToolsetModel.ActivateTool(tm);
                    }
                }
                else
                {
                    // A slot with no tool model shows the toolbar's tool selector instead.
                    ToolWithToolbar refTool = toolView as ToolWithToolbar;
                    if (refTool != null)
                    {
                        refTool.ActivateToolSelector();
                    }
                }
            }

            object slotContent = toolView;

            {
                // WPF slots cannot hold a WinForms control directly, so a fresh host is created on
                // each placement.
                if (toolView is System.Windows.Forms.Control)
                {                                
                    var windowsFormsHost = new WindowsFormsHost();
                    var control = toolView as System.Windows.Forms.Control;
                    windowsFormsHost.Child = control;
                    slotContent = windowsFormsHost;
                }
            }
            switch (index)
            {
                case 0:
                    // The outgoing content is cleaned before the new value is assigned; the
                    // assignment then fires ViewChangedCallback.
                    CleanToolView(ToolView1);
                    ToolView1 = slotContent;
                    break;
                case 1:
                    CleanToolView(ToolView2);
                    ToolView2 = slotContent;
                    break;
                case 2:
                    CleanToolView(ToolView3);
                    ToolView3 = slotContent;
                    break;
                case 3:
                    CleanToolView(ToolView4);
                    ToolView4 = slotContent;
                    break;
                default:
                    break;

            }
            sw.Stop();
            if (toolView != null)
            {
                var m = toolView.ToolModel;
            }
        }

        /// <summary>
        /// Disposes a slot's WindowsFormsHost. The WinForms child is detached first, so disposing
        /// the host does not dispose the control and the view can be hosted again later.
        /// </summary>
        private void CleanToolView(object toolView)
        {
            {
                if (toolView != null)
                {
                    WindowsFormsHost host = toolView as WindowsFormsHost;
                    if (host != null)
                    {
                        var form = host.Child;
                        host.Child = null;
                        host.Dispose();
                    }
                }
            }

        }

        void toolModel_ActiveChanged(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A change in the main tool's size asks for a new maximum size.
        /// </summary>
        void MainTool_toolSizeChanged(object sender, ToolSizeChangedEventArgs e)
        {
            ResizeViews();
        }

        #region INotifyPropertyChanged Members

        private void RaisePropertyChanged(string propertyName)
        {
        }

        #endregion




        /// <summary>
        /// Recalculates the main tool's maximum size only once the control is loaded, since the
        /// measuring needs a live element and actual sizes.
        /// </summary>
        private void ResizeViews()
        {
            if (this.IsLoaded)
            {
                _need2CalculateMainToolMaxSize = true;
                CalculateMainToolMaxSize();
            }
        }

        /// <summary>
        /// Works out the maximum size of the main tool, read from ToolView1, and passes it to the
        /// view model. A toolbar tool is measured without limits and capped at a fraction of this
        /// control; a hosted WinForms tool uses the control's current size as it is.
        /// </summary>
        private void CalculateMainToolMaxSize()
        {
            if (_need2CalculateMainToolMaxSize)
            {
                if (ToolsetModel == null || ToolsetModel.MainTool == null)
                {
                    return;
                }
                var mainTool = ToolsetModel.MainTool;

                // An unrestricted main tool gets an unbounded size, the same as in SetToolView.
                if (!mainTool.IsRestrictToMaxSize)
                {
                    _vm.SetMainToolMaxSize(new Size(double.MaxValue, double.MaxValue));
                }
                else
                {
                    ToolWithToolbar tool1 = ToolView1 as ToolWithToolbar;
                    if (tool1 != null)
                    {
                        FrameworkElement innerTool = tool1.InnerTool as FrameworkElement;
                        if (innerTool != null)
                        {
                            // Measuring against infinity gives the tool's natural desired size.
                            var size = new Size(double.PositiveInfinity, double.PositiveInfinity);
                            tool1.InvalidateMeasure();
                            tool1.Measure(size);
                            var desiredSize = tool1.DesiredSize;

                            // Room is added for both scrollbars so the content fits without
                            // clipping.
                            desiredSize.Width += SystemParameters.VerticalScrollBarWidth;
                            desiredSize.Height += SystemParameters.HorizontalScrollBarHeight;

                            // Capped at the fraction MaxSizeInParent of this control. Example:
                            // ActualWidth 1000, fraction 0.5, desired width 620 plus a scrollbar
                            // of 17 gives min(500, 637) = 500.
                            desiredSize.Height = Math.Min(ActualHeight * mainTool.MaxSizeInParent.Height, desiredSize.Height);
                            desiredSize.Width = Math.Min(ActualWidth * mainTool.MaxSizeInParent.Width, desiredSize.Width);

                            _vm.SetMainToolMaxSize(desiredSize);
                        }
                    }
                    else if (ToolView1 is WindowsFormsHost)
                    {
                        WindowsFormsHost wfh = ToolView1 as WindowsFormsHost;
                        if (wfh != null)
                        {
                            System.Windows.Forms.Control control = wfh.Child;
                            if (control != null)
                            {
                                // The hosted control's current pixel size is used with no cap.
                                _vm.SetMainToolMaxSize(new Size(control.Size.Width, control.Size.Height));
                            }
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Rebinds to whatever activity MainModel now reports as current; the event arguments are
        /// not used.
        /// </summary>
        private void ActivityChanged(object sender, ActivityChangeEventArgs args)
        {
            ActivityModel = MainModel.Instance.CurrentActivity;
        }

        /// <summary>
        /// The activity switched toolsets; the setter stores the old toolset's views and lays out
        /// the new one.
        /// </summary>
        private void CurrentToolsetChanged(IToolsetModel oldModel, IToolsetModel newModel)
        {
            ToolsetModel = newModel;
        }

        /// <summary>
        /// The toolset switched perspectives; the setter rebuilds the layout.
        /// </summary>
        private void CurrentPerspectiveChanged(IPerspective newPerspective, IPerspective oldPerspective)
        {
            CurrentPerspective = newPerspective;
        }

        /// <summary>
        /// Layout and tool-list changes rebuild with _newToolset false, so the views in the slots
        /// are reused by name.
        /// </summary>
        private void PerspectiveLayoutChanged(object sender, LayoutEventArgs e)
        {
            ChangeLayout();
        }

        private void PerspectiveToolsChanged(object sender, EventArgs args)
        {
            ChangeLayout();
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Raised only by the ToolsetModel setter.
        /// </summary>
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
