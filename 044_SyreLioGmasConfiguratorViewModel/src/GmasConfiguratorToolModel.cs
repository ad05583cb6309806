/*
 * Drives a tree of controller configuration pages for the selected controller target and its axes
 * or groups. Setting Pages flattens the tree into an ordered list for Next and Prev and into a
 * name dictionary for whole-tool passes, and CurrentPage tracks the page being shown. Edits reach
 * the shared changed-parameter container of ParamsModel through SafelyUpdateParamByFullName, and
 * every update or clear there re-runs UpdateApplyRevert to recompute the Apply and Revert buttons
 * and each page's dirty flag. Target selection and communication events, subscribed in the
 * constructor, resolve the controller, load its personality by version, set feature-dependent page
 * options and enable only the pages for the selected kind of target. ParamsModel and Pages have to
 * be assigned before those handlers and commands run, because they read them without null checks.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Controller.Action;
using SyreLio.Core.Base;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Interfaces;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.GmasConfigurator.Model;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using SyreLio.Workspace.Action;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using Microsoft.Practices.Prism.Events;
using SyreLio.Core.Base.Threading;

namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// Gmas Configurator Tool Model
    /// </summary>
    public class GmasConfiguratorToolModel : GmasParametersToolModelBase, IAlternateContext, IPageModel
    {
        #region Fields

        /// <summary>
        /// Controller target whose parameters are edited. It is set only through GmasTarget, so
        /// every assignment also reruns the user-units parameter renaming.
        /// </summary>
        private MaestroTargetModel _maestroTarget;
        private GmasConfiguratorParamsModel _paramsModel;
        /// <summary>
        /// Top-level pages as assigned. Most whole-tool passes walk only this level and the direct
        /// children of its pages.
        /// </summary>
        private List<IPageModel> _pages;
        /// <summary>
        /// Page being shown. The CurrentPage setter rejects pages that have child pages, so this is
        /// always a leaf page or null.
        /// </summary>
        private IPageModel _currentPage;

        /// <summary>
        /// Name-keyed index of every page in the tree, filled while the tree is flattened. A later
        /// page with the same name replaces an earlier one, and nothing in this class removes
        /// entries, so names from an earlier Pages assignment stay here.
        /// </summary>
        private readonly Dictionary<string, IPageModel> _pageDictionary = new Dictionary<string, IPageModel>();
        /// <summary>
        /// Depth-first pre-order list: each parent comes before its children. For a tree A{A1,A2},B
        /// it holds A, A1, A2, B, and GetNextPage and GetPrevPage step through it by index.
        /// </summary>
        private readonly List<IPageModel> _orderedPages = new List<IPageModel>(); // By order of appearance

        private PositionDisplayUnits _positionUnitsIndex;
        private VelocityDisplayUnits _velocityUnitsIndex;

        /// <summary>
        /// Shared by all instances. It records swallowed exceptions and missing personality data.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(GmasConfiguratorToolModel));

        /// <summary>
        /// Content element shown for the page. The setter raises PropertyChanged so a bound view
        /// refreshes.
        /// </summary>
        private FrameworkElement _pageContent;
        private IPageView _view;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public GmasConfiguratorToolModel()
        {
            // Re-resolves the controller and the enabled pages whenever the selected target
            // changes.
            SelectedTargetChanged += TargetSelectionChanged;
            // Both broadcasts are delivered on the UI thread, so the handlers may touch page
            // models and bound properties directly.
            Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(CommunicationEventHandler, ThreadOption.UIThread);
            Messenger.Instance.GetEvent<UpdateToolModelUIEvent>().Subscribe(OnUpdateMaestroInFatalError, ThreadOption.UIThread);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gmas Target
        /// </summary>
        public MaestroTargetModel GmasTarget
        {
            get { return _maestroTarget; }
            set
            {
                _maestroTarget = value;
                // Runs on every assignment, even when the same target is assigned again. It
                // returns at once for a null or disconnected target, so the parameter names stay
                // as they were until a connected target arrives.
                UpdateUserUnitskinematic();
            }
        }

        /// <summary>
        /// Maestro Personality
        /// </summary>
        public MaestroPersonality MaestroPersonality { get; set; }

        /// <summary>
        /// GmasConfigurator Params Model
        /// </summary>
        public GmasConfiguratorParamsModel ParamsModel
        {
            get { return _paramsModel; }
            set
            {
                // Unhooks the old container first, so a replaced model no longer triggers
                // UpdateApplyRevert or OnClear on this tool.
                if (_paramsModel != null)
                {
                    _paramsModel.ChangedParams.ParameterUpdatedEvent -= ChangedParamUpdated;
                    _paramsModel.ChangedParams.ParametersCleared -= ChangedParams_ParametersCleared;
                }
                _paramsModel = value;
                if (_paramsModel != null)
                {
                    _paramsModel.ChangedParams.ParameterUpdatedEvent += ChangedParamUpdated;
                    _paramsModel.ChangedParams.ParametersCleared += ChangedParams_ParametersCleared;
                    // A newly attached model starts with both buttons off until the next
                    // UpdateApplyRevert computes them from the pending changes.
                    _paramsModel.CanApply = false;
                    _paramsModel.CanRevert = false;
                }
            }
        }

        /// <summary>
        /// Changed Params
        /// </summary>
        public GMASParametersContainer ChangedParams
        {
            // Reads through ParamsModel. With ParamsModel still null, this getter throws
            // NullReferenceException.
            get { return ParamsModel.ChangedParams; }
        }

        /// <summary>
        /// All Gmas Config Pages
        /// </summary>
        public Dictionary<string, IPageModel> PageDictionary
        {
            get { return _pageDictionary; }
        }

        /// <summary>
        /// Pages
        /// </summary>
        public List<IPageModel> Pages
        {
            // The dictionary is only added to here, never cleared.
            get { return _pages; }
            set
            {
                _pages = value;
                // clear=true empties the ordered list once. The recursive calls pass false so
                // children add to the same list.
                BuildOrderedPages(_pages, true);
            }
        }

        /// <summary>
        /// Raised by OnUUCommandSelectionChangedEvent only while the current page is a
        /// GmasConfiguratorPageVM.
        /// </summary>
        public event EventHandler UUCommandSelectionChangedEvent;

        /// <summary> Get list of filtered pages. Filter - set .Enabled property to page </summary>
        public IList<IPageModel> EnabledPages
        {
            get
            {
                // Filters only the top-level pages, not their children, and builds a new list on
                // each read. Returns null before Pages is assigned.
                if (_pages != null)
                {
                    IEnumerable<IPageModel> enumerable = _pages.Where(p => p.Enabled);
                    return enumerable.ToList();
                }
                return null;
            }
        }

        /// <summary> Recursive helper for building ordered list </summary>
        private void BuildOrderedPages(List<IPageModel> pages, bool clear)
        {
            // Only the top-level call empties the list. The nested calls from AddToOrderedPages
            // pass false so they keep what was already added.
            if (clear)
            {
                _orderedPages.Clear();
            }
            // Leaf pages report a null child list, which ends the recursion here.
            if (pages != null)
            {
                foreach (IPageModel pageModel in pages)
                {
                    AddToOrderedPages(pageModel);
                }
            }
        }

        /// <summary> Recursive helper for building ordered list </summary>
        private void AddToOrderedPages(IPageModel pageModel)
        {
            // The parent is added before its children, which gives the pre-order that Next and
            // Prev rely on.
            _orderedPages.Add(pageModel);
            // The indexer overwrites an entry with the same name instead of throwing the way Add
            // would.
            _pageDictionary[pageModel.Name] = pageModel;
            var gmasPageModel = pageModel as GmasConfiguratorPageVM;
            if (gmasPageModel != null)
            {
                // Gives each configurator page a back-reference to this tool model.
                gmasPageModel.ToolModel = this;
            }
            // Recurses into the children with clear=false, so the whole subtree is added right
            // after its parent.
            BuildOrderedPages(pageModel.Pages, false);
        }

        /// <summary>
        /// Current Page
        /// </summary>
        public IPageModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                if (_currentPage != value)
                {
                    bool changedEvent = false;
                    var page = value;
                    // A page with children only groups other pages, so selecting it is ignored and
                    // the previous page stays current without any notification.
                    if ((page != null) && (page.Pages != null) && (page.Pages.Count > 0))
                        return;

                    if (_currentPage != null)
                    {
                        // Only a change of page name counts as a page change. A different instance
                        // with the same name is stored and re-registered, but OnCurrentPageChange
                        // is not called.
                        if (value == null || _currentPage.Name != page.Name)
                        {
                            changedEvent = true;
                        }

                        // Runs before _currentPage is replaced, so it detaches from the outgoing
                        // page.
                        UnregisterCurrentPageEvents();
                    }
                    else if (value != null)
                    {
                        // Going from no page to a page is always a change.
                        changedEvent = true;
                    }

                    // Stored before OnCurrentPageChange runs, so that method and its listeners
                    // read the new page.
                    _currentPage = page;

                    if (_currentPage != null)
                    {
                        RegisterCurrentPageEvents();
                    }

                    if (changedEvent)
                    {
                        // Updates the header text, notifies listeners, reloads the page and
                        // recomputes the buttons.
                        OnCurrentPageChange();
                    }

                    // Raised on every accepted assignment, even when the name did not change. The
                    // two notifications let bindings on Model and CurrentPage re-read.
                    OnUUCommandSelectionChangedEvent();
                    OnPropertyChanged("Model");
                    OnPropertyChanged("CurrentPage");
                }
            }
        }

        public void OnUUCommandSelectionChangedEvent()
        {
            // Does nothing when the current page is not a configurator page view model or when
            // there are no subscribers.
            if ((CurrentPage is GmasConfiguratorPageVM) && (UUCommandSelectionChangedEvent != null))
            {
                UUCommandSelectionChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// The current Gmas Configurator Page
        /// </summary>
        public GmasConfiguratorPageModel CurrentGmasConfiguratorPage
        {
            get
            {
                // Null when no page is current or the current page is not a
                // GmasConfiguratorPageVM. Revert and OnVisibleChanged dereference the result
                // directly.
                var page = CurrentPage as GmasConfiguratorPageVM;
                if (page != null)
                {
                    return page.Model;
                }
                return null;
            }
        }

        /// <summary>
        /// Position unit selection. The setter always raises PropertyChanged, even when the value
        /// is the same.
        /// </summary>
        public PositionDisplayUnits PositionUnitsIndex
        {
            get { return _positionUnitsIndex; }
            set { _positionUnitsIndex = value;
            OnPropertyChanged("PositionUnitsIndex");
            }
        }

        /// <summary>
        /// Velocity unit selection, with the same always-notify setter.
        /// </summary>
        public VelocityDisplayUnits VelocityUnitsIndex
        {
            get { return _velocityUnitsIndex; }
            set { _velocityUnitsIndex = value;
            OnPropertyChanged("VelocityUnitsIndex");
            }
        }

        /// <summary>
        /// Raised by OnCurrentPageChange after ExtraInfo has been updated to the new page's
        /// headline.
        /// </summary>
        public event EventHandler CurrentPageChangeEvent;

        /// <summary>
        /// Page Content
        /// </summary>
        public FrameworkElement PageContent
        {
            get { return _pageContent; }
            set
            {
                _pageContent = value;
                OnPropertyChanged("PageContent");
            }
        }

        /// <summary>
        /// Context
        /// </summary>
        public object Context
        {
            get
            {
                // Asks the class factory for a new tree view model on every read of this getter.
                var viewModel = ClassFactory.Instance.GetObject("GmasConfiguratorToolViewModel");
                var treeToolModel = viewModel as IGmasConfiguratorToolModelAggregator;
                if (treeToolModel != null)
                {
                    // Only an aggregator that also derives from TreeWithPagesVMBase gets this tool
                    // model attached. Other aggregators are returned without it.
                    var iTreeModel = treeToolModel as TreeWithPagesVMBase;
                    if (iTreeModel != null)
                    {
                        iTreeModel.ToolModel = this;
                    }
                }
                else
                {
                    Log.Error("Can not create [TreeWithPagesVMBase]");
                }
                // When the factory result is not an aggregator, the error is logged and null is
                // returned.
                return treeToolModel;
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Reset to 0 at the start of Apply and ApplyAll.
        /// </summary>
        public int GmasErrFirst { get; set; }

        public bool StatusICommand { get; set; }

        /// <summary>
        /// Apply Current Page Gmas Parameter
        /// </summary>
        public void Apply()
        {
            // The reset runs even when the current page is not a configurator page and nothing is
            // applied.
            GmasErrFirst = 0;
            if (CurrentPage is GmasConfiguratorPageVM)
                (CurrentPage as GmasConfiguratorPageVM).ApplyChangedParams();

            // Recomputes the buttons and dirty flags now that the applied parameters may have left
            // the changed container.
            UpdateApplyRevert();
        }

        /// <summary>
        /// Apply All Gmas Configurator Pages
        /// </summary>
        public void ApplyAll()
        {
            GmasErrFirst = 0;
            // Visits every page in the flattened tree, parents included, because it walks the
            // dictionary rather than Pages.
            foreach (GmasConfiguratorPageVM gmasConfiguratorPageVM in PageDictionary.Values)
            {
                // Pages without a parameter list have nothing to apply and are skipped.
                if (gmasConfiguratorPageVM != null && gmasConfiguratorPageVM.ParamNames != null)
                {
                    gmasConfiguratorPageVM.ApplyChangedParams();
                    // The dirty flag is checked against the group parameters name, which is
                    // "Global" for the controller itself, as in UpdateApplyRevert.
                    gmasConfiguratorPageVM.IsDirty = ChangedParams.ContainsAtLeastOne(GetGroupParametersName(SelectedTarget), gmasConfiguratorPageVM.Model.ParamNames);
                }
            }
            // Recomputes the buttons for the current page after all pages are applied.
            UpdateApplyRevert();
        }

        /// <summary>
        /// Revert Changed Gmas Parameter
        /// </summary>
        public void Revert()
        {
            // Affects only the current page. The changes of other pages stay pending, and
            // RevertAll is the method that clears everything.
            CurrentGmasConfiguratorPage.Revert();
            CurrentGmasConfiguratorPage.ClearFailedAndInvalidParams();
            // A failing reload is logged, and the button states and validation below still run.
            try
            {
                if (CurrentPage is GmasConfiguratorPageVM)
                    (CurrentPage as GmasConfiguratorPageVM).UpdatePage(UpdateSource.RevertCalled);
            }
            catch (Exception e)
            {
                Log.Error("Exception -", e);
            }
            UpdateApplyRevert();
            // Runs after the reload so validation sees the reverted values.
            UpdatePageModelsAfterRevert();
        }

        /// <summary>
        /// Revert All Changed Gmas Parameters
        /// </summary>
        public void RevertAll()
        {
            // Empties the whole changed container for every target and then resets every page
            // through OnClear.
            ChangedParams.ClearAll(false);
            OnClear();
        }

        #region Helper Methods

        private void OnClear()
        {
            // Both sets are emptied before the two notifications are raised, so bound views read
            // empty sets.
            ParamsModel.FailedParamsNames.Clear();
            ParamsModel.InvalidParamsNames.Clear();
            ParamsModel.OnInvalidParamsChanged();
            ParamsModel.OnFailedParamsChanged();
            // Visits every page in the flattened tree. Each page is reloaded and then marked
            // clean.
            foreach (GmasConfiguratorPageVM gmasConfiguratorPageVM in PageDictionary.Values)
            {
                // Exceptions are caught per page, so a failure on one page still lets the rest
                // reload and lose their dirty flag.
                try
                {
                    gmasConfiguratorPageVM.UpdatePage(UpdateSource.RevertCalled);
                    gmasConfiguratorPageVM.IsDirty = false;
                }
                catch (Exception ex)
                {
                    Log.Error("Exception ", ex);
                }
            }

            // Called both from RevertAll and from the container's ParametersCleared event.
            UpdateApplyRevert();
            UpdatePageModelsAfterRevert();
        }

        private void UpdatePageModelsAfterRevert()
        {
            // Walks two levels only: a top-level page without children, or each direct child of a
            // page that has children. The parent itself is not validated, and grandchildren are
            // not reached.
            foreach (GmasConfiguratorPageVM pageVM in Pages)
            {
                if (pageVM.Pages == null)
                {
                    UpdatePageModelAfterRevert(pageVM);
                }
                else
                {
                    foreach (GmasConfiguratorPageVM childPageVM in pageVM.Pages)
                    {
                        UpdatePageModelAfterRevert(childPageVM);
                    }
                }

            }
        }

        private void UpdatePageModelAfterRevert(GmasConfiguratorPageVM pageVM)
        {
            // Only pages already flagged invalid are validated again, so their flags reflect the
            // reverted values.
            if (pageVM.HasInvalidParam)
            {
                pageVM.Model.Validate();
            }
        }


        delegate void VoidDelegate();

        #endregion Helper Methods

        /// <summary>
        /// Goto Next Gmas Configurator Page
        /// </summary>
        public void Next()
        {
            // When there is no later page, the current page stays as it is.
            var gmasConfiguratorPageModel = GetNextPage();
            if (gmasConfiguratorPageModel != null)
            {
                CurrentPage = gmasConfiguratorPageModel;
            }
        }

        public GmasConfiguratorPageModel GetNextPage()
        {
            // Searches forward from the entry after the current page. With no current page it
            // starts at 0. A page missing from the list gives IndexOf -1, so the search also
            // starts at 0.
            if (_orderedPages == null || _orderedPages.Count == 0) return null;
            int index = _currentPage == null ? 0 : _orderedPages.IndexOf(_currentPage) + 1;
            var page = (GmasConfiguratorPageModel)null;
            // Skips entries that are not GmasConfiguratorPageModel, or that are disabled or not
            // navigable. For [P0,P1,P2,P3] with P1 current and P2 disabled, index 2 is skipped and
            // P3 is returned.
            while (index >= 0 && index < _orderedPages.Count)
            {
                page = _orderedPages[index] as GmasConfiguratorPageModel;
                if (page != null && page.Enabled && page.Navigable)
                    break;
                index++;
            }

            // Checked again because the loop also ends by running past the end and leaves the last
            // entry it looked at in page. If P3 in that example also failed, page would still hold
            // P3, and this check returns null.
            if (page != null && page.Enabled && page.Navigable)
                return page;
            else
                return null;
        }

        /// <summary> Goto previous page </summary>
        public void Prev()
        {
            var gmasConfiguratorPageModel = GetPrevPage();
            if (gmasConfiguratorPageModel != null)
            {
                CurrentPage = gmasConfiguratorPageModel;
            }
        }

        public GmasConfiguratorPageModel GetPrevPage()
        {
            // Guards on the top-level list, while the search uses the flattened list.
            if (_pages == null || _pages.Count == 0) return null;
            // With no current page the search starts at the last entry. A page missing from the
            // list gives -1 - 1 = -2, so the loop never runs and the result is null.
            int index = _currentPage == null ? _orderedPages.Count - 1 : _orderedPages.IndexOf(_currentPage) - 1;
            var page = (GmasConfiguratorPageModel)null;
            // Same skip rules as GetNextPage, walking toward index 0.
            while (index >= 0 && index < _orderedPages.Count)
            {
                page = _orderedPages[index] as GmasConfiguratorPageModel;
                if (page != null && page.Enabled && page.Navigable)
                    break;
                index--;
            }

            // Checked again because after index 0 the loop leaves the last failed entry in page.
            if (page != null && page.Enabled && page.Navigable)
                return page;
            else
                return null;
        }

        public void UpdateApplyRevert()
        {
            // The whole recomputation runs through DispatchService.Invoke, so callers on any
            // thread share one path.
            DispatchService.Invoke(new Action(() =>
            {

                // A hidden tool leaves the flags as they are. OnVisibleChanged calls this again
                // when the tool is shown.
                if (!Visible) return;

                try
                {
                    bool containsSelected = false;

                    if (SelectedTarget != null)
                    {
                        // Changes are stored under the group name: "Global" for the controller
                        // itself, otherwise the selected target's name.
                        var name = GetGroupParametersName(SelectedTarget);
                        containsSelected = ChangedParams.ContainsAtLeastOne(name, CurrentGmasConfiguratorPage.ParamNames);
                    }

                    // Revert needs at least one pending change among the current page's
                    // parameters. Apply also needs the selected target to be connected.
                    if (SelectedTarget != null && CurrentPage != null && CurrentGmasConfiguratorPage.ParamNames != null && containsSelected != false)
                    {
                        _paramsModel.CanRevert = true;
                        _paramsModel.CanApply = SelectedTarget != null && SelectedTarget.Connected;
                    }
                    else
                    {
                        _paramsModel.CanApply = false;
                        _paramsModel.CanRevert = false;
                        // On the group units page of a group, changes recorded under the group's
                        // reference axes count too. For group G1 with references R1 and R2, a
                        // pending change under R2 for a parameter of this page enables Revert.
                        if (SelectedTarget != null && SelectedTarget.TargetType == TargetType.Group
                            && CurrentGmasConfiguratorPage.ID == GmasConfiguratorPageModelID.GroupUnits)
                        {
                            var axesInGroup = GetAxisInGroup();

                            foreach (var axisName in axesInGroup)
                            {
                                if (ChangedParams.ContainsAtLeastOne(axisName, CurrentGmasConfiguratorPage.ParamNames))
                                {
                                    _paramsModel.CanRevert = true;
                                    _paramsModel.CanApply = SelectedTarget != null && SelectedTarget.Connected;
                                }
                            }

                        }
                    }

                    // Runs on both branches so the dirty flags in the tree match the container.
                    UpdateIsDirty();
                }
                catch (Exception e)
                {
                    Log.Error("Exception ", e);
                }
            }));
        }

        private void UpdateIsDirty()
        {
            // With no selected target the dirty flags are left untouched.
            if (SelectedTarget != null)
            {
                foreach (GmasConfiguratorPageVM gmasConfiguratorPageVM in PageDictionary.Values)
                {
                    if (gmasConfiguratorPageVM != null && gmasConfiguratorPageVM.Model != null)
                    {
                        // A page is dirty when any of its parameters has a pending change under
                        // the selected target's group name. Changes under other targets do not
                        // count.
                        gmasConfiguratorPageVM.IsDirty = ChangedParams.ContainsAtLeastOne(GetGroupParametersName(SelectedTarget), gmasConfiguratorPageVM.Model.ParamNames);
                    }
                }
            }
        }

        /// <summary>
        /// return AxisInGroup list when Selected Target is group
        /// </summary>
        /// <returns>parent Name </returns>
        public List<string> GetAxisInGroup()
        {
            // Needs SelectedTarget and GmasTarget to be set. Returns the names of the controller's
            // group-reference children whose GroupName equals the selected group's name.
            var groupName = SelectedTarget.Name;
            var children = new TargetModelsCollection();
            var workspace = MainModel.Instance.Workspace;
            // The children are collected into the collection passed by ref.
            workspace.Targets.GetMaestroChildren(GmasTarget.Name, ref children);
            var groupReferenceNames = new List<string>();
            foreach (TargetModel virtualTarget in children)
            {
                if (virtualTarget.TargetType == TargetType.GroupReference)
                {
                    var groupReferenceTargetModel = virtualTarget as GMASGroupsReferenceTargetModel;
                    if (groupReferenceTargetModel != null && groupReferenceTargetModel.GroupName.Equals(groupName))
                    {
                        groupReferenceNames.Add(groupReferenceTargetModel.Name);
                    }
                }
            }

            // Empty when the group has no references under this controller.
            return groupReferenceNames;
        }

        #region Event Handlers

        /// <summary>
        /// Communication Event Handler
        /// </summary>
        /// <param name="data"></param>
        private void CommunicationEventHandler(CommunicationEventData data)
        {
            // Events without a target are ignored, and so is every event while nothing is
            // selected.
            if (data.TargetModel == null || SelectedTarget == null) return;

            // Only events about the controller currently being configured are handled.
            if (data.TargetModel.Equals(GmasTarget))
            {
                if (data.CommunicationEventType == CommunicationEventType.Connect || data.CommunicationEventType == CommunicationEventType.RefreshValue)
                {
                    // Resolves the controller again from the selection: either the selection
                    // itself, or its parent found by name. The assignment also renames the
                    // user-units parameters now that the target may be connected.
                    if (SelectedTarget.IsMaestro())
                    {
                        GmasTarget = (MaestroTargetModel)SelectedTarget;
                    }
                    else if (!string.IsNullOrEmpty(SelectedTarget.ParentGMASName))
                    {
                        GmasTarget = (MaestroTargetModel)MainModel.Instance.Workspace.Targets.GetTarget(SelectedTarget.ParentGMASName);
                    }

                    if (GmasTarget != null)
                    {
                        // A controller whose version is "Unknown" gets the "Default" personality.
                        // Any other version looks up its own personality.
                        if (GmasTarget.Version.Equals("Unknown"))
                            MaestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, "Default") as MaestroPersonality;
                        else
                            MaestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, GmasTarget.Version) as MaestroPersonality;

                        if (MaestroPersonality == null)
                        {
                            Log.Error("GmasPersonality == null");
                        }
                        else
                        {
                            // On a refresh the cached parameter values of the controller are
                            // cleared, so fresh values are read afterward.
                            if (data.CommunicationEventType == CommunicationEventType.RefreshValue &&
                                GmasTarget.ParameterContainer != null && GmasTarget.ParameterContainer.Parameters != null)
                            {
                                GmasTarget.ParameterContainer.ClearAll(true);
                            }
                            // Sets the feature-dependent options on the pages from the personality
                            // that was just loaded.
                            FastReferenceVelocitySupport();
                            ModuloMaestroDriveSupport();
                            PiManager2Support();
                            // Asks the actions repository for the fetch action and runs it for the
                            // controller when it is available.
                            var action = ActionsRepository.Instance.GetIAction(typeof(FetchMaestroTargetsAction)) as
                            IActionBaseExt<MaestroTargetModel>;
                            if (action != null)
                                action.Execute(_maestroTarget);
                        }
                    }
                    else
                    {
                        Log.Error("GmasTarget == null");
                    }
                    // Pending edits are dropped on every connect and refresh, whether or not the
                    // personality was found.
                    ResetParams();
                    if (Visible)
                        RefreshPageModelsStates(UpdateSource.TargetConnection);
                }

                // Disconnect skips the reload above but still recomputes the buttons, so Apply
                // turns off once the target is no longer connected.
                if (Visible)
                {
                    if (data.CommunicationEventType == CommunicationEventType.Connect
                       || data.CommunicationEventType == CommunicationEventType.Disconnect
                       || data.CommunicationEventType == CommunicationEventType.RefreshValue)
                    {
                        UpdateAfterConnectionChanged();
                    }
                }
            }
        }

        private void UpdateAfterConnectionChanged()
        {
            // Recomputes the buttons and then reloads only the current page with the connection
            // source.
            DispatchService.Invoke(new Action(() =>
            {
                UpdateApplyRevert();
                if (CurrentGmasConfiguratorPage != null)
                    CurrentGmasConfiguratorPage.UpdatePage(UpdateSource.TargetConnection);
            }));
        }

        /// <summary>
        /// is called every time when the changed params list is changed
        /// </summary>
        /// <param name="sender">Call From paramList</param>
        /// <param name="args"></param>
        public void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            // Runs on every add, change or removal in the changed container, so the buttons and
            // dirty flags follow each edit.
            UpdateApplyRevert();
        }

        private void ChangedParams_ParametersCleared(object sender, EventArgs e)
        {
            // A clear on the container resets the failed and invalid marks and reloads every page.
            OnClear();
        }

        #endregion Event Handlers

        public override bool SafelyUpdateParamByFullName(string paramName, object value)
        {
            // The group name scopes the pending change: "Global" for the controller, else the
            // target name.
            var name = GetGroupParametersName(SelectedTarget);
            object paramValue;
            // When the new value matches the best known value, any pending change and any failed
            // mark for it are removed. The method then returns false, since nothing new was
            // recorded.
            if (GetBestParamValue(paramName, out paramValue) && ValuesEquals(paramValue, value))
            {
                ChangedParams.RemoveByFullName(name, paramName, false);
                ParamsModel.FailedParamsNames.Remove(paramName);
                ParamsModel.OnFailedParamsChanged();
                return false;
            }

            // Returns true only when a change was actually recorded.
            if (!UpdateParamByFullName(paramName, value, name))
            {
                return false;
            }

            return true;
        }

        private bool UpdateParamByFullName(string paramName, object value, string selectedName)
        {
            // Without a controller there is nowhere to record the change.
            if (GmasTarget == null)
            {
                return false;
            }
            object paramValue = null;
            // Parsed as "no container, or stored value equals the new value". In both cases the
            // edit is treated as undoing a change, so the entry under this name and its failed and
            // invalid marks are removed.
            if (GmasTarget.ParameterContainer == null
                || GmasTarget.ParameterContainer.GetValueByFullName(selectedName, paramName, ref paramValue) && ValuesEquals(paramValue, value))
            {
                ChangedParams.Parameters.Remove(paramName);
                ParamsModel.FailedParamsNames.Remove(paramName);
                ParamsModel.OnFailedParamsChanged();
                ParamsModel.InvalidParamsNames.Remove(paramName);

                return false;
            }

            // The personality definition takes precedence. The controller's own extra parameters
            // are used only for names the personality does not define.
            if (MaestroPersonality.ParametersDictionary.ContainsKey(paramName))
            {
                var mParam = MaestroPersonality.ParametersDictionary[paramName] as MaestroParameter;
                // The change is recorded together with its parameter definition and the selected
                // target's type.
                ChangedParams.UpdateParamByFullName(selectedName, paramName, value, mParam, SelectedTarget.TargetType);
                ParamsModel.FailedParamsNames.Remove(paramName);
                ParamsModel.OnFailedParamsChanged();
            }
            else
            {
                MaestroParameter param = null;
                if (GmasTarget.ParameterContainer.ExtraParameters.ContainsKey(paramName))
                {
                    param = GmasTarget.ParameterContainer.ExtraParameters[paramName];
                }

                if (param != null)
                {
                    ChangedParams.UpdateParamByFullName(selectedName, paramName, value, param, SelectedTarget.TargetType);
                    ParamsModel.FailedParamsNames.Remove(paramName);
                    ParamsModel.OnFailedParamsChanged();
                }
                else
                {
                    // Names found in neither place are logged and rejected without touching the
                    // container.
                    Log.Debug("No paramName-" + paramName);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Compares against the value stored for the given axis using plain Equals, not
        /// ValuesEquals. A string and a number are therefore always treated as different here.
        /// </summary>
        public override bool SafelyUpdateParamByFullName(string axesName, string paramName, object value)
        {
            object paramValue;
            if (GetBestParamValue(axesName, paramName, out paramValue) && paramValue.Equals(value))
            {
                return false;
            }

            // The change is recorded under the axis name instead of the selected target's group
            // name.
            if (!UpdateParamByFullName(paramName, value, axesName))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// value1 must not be null. Equal values return true at once. Otherwise a string containing
        /// "0x" is compared as a hex Int32, and any other type mismatch is compared after
        /// converting value2 to value1's type.
        /// </summary>
        private bool ValuesEquals(object value1, object value2)
        {
            if (value1.Equals(value2))
            {
                return true;
            }

            var valueType = value1.GetType();
            var valueType2 = value2.GetType();
            try
            {
                // A string containing "0x" never reaches the general conversion branch below, even
                // when its hex parse fails.
                if (value2 is string && (value2 as string).Contains("0x"))
                {
                    Int32 hexValue;
                    StringHelper.TryParseHexInt32(value2 as string, out hexValue);
                    if (value1.Equals(hexValue))
                    {
                        return true;
                    }
                }
                else if (valueType != valueType2)
                {
                    // Uses the invariant culture. For value1 = 1.5 (double) and value2 = "1.5",
                    // the string converts to 1.5 and compares equal.
                    if (value1.Equals(Convert.ChangeType(value2, valueType, CultureInfo.InvariantCulture)))
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                // Conversion failures, such as format, cast or overflow exceptions, are logged and
                // count as not equal.
                Log.Error("Exception ", e);
                return false;
            }

            // Same types that are not equal fall through to here.
            return false;
        }

        /// <summary>
        /// Get Page Model by page name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public IPageModel GetPageModel(string name)
        {
            // Searches depth-first in tree order through Pages, letting each page search its own
            // subtree. The first name match wins, so a parent shadows a child with the same name.
            foreach (IPageModel pageModel in Pages)
            {
                if (pageModel.Name == name)
                {
                    return pageModel;
                }

                if (pageModel.Pages != null)
                {
                    var childPageModel = pageModel.GetPageModel(name);
                    if (childPageModel != null)
                    {
                        return childPageModel;
                    }
                }
            }

            // Null when no page in the tree has this name.
            return null;
        }

        /// <summary>
        /// Check if the page can be left
        /// </summary>
        /// <returns> always true </returns>
        public bool CanLeavePage()
        {
            return true;
        }

        /// <summary>
        /// Check if the tool page can be deactivated
        /// </summary>
        /// <returns>True - can deactivate, False - cannot deactivate, because of invalid parameters</returns>
        public override bool CanDeactivate()
        {
            // Checks two levels, like UpdatePageModelsAfterRevert: leaf top-level pages, or the
            // direct children of a page with children. The first page that refuses stops the
            // check.
            foreach (GmasConfiguratorPageVM pageVM in Pages)
            {
                if (pageVM.Pages == null)
                {
                    if (!pageVM.Model.CanDeactivate())
                    {
                        return false;
                    }
                }
                else
                {
                    foreach (GmasConfiguratorPageVM childPageVM in pageVM.Pages)
                    {
                        if (!childPageVM.Model.CanDeactivate())
                        {
                            return false;
                        }
                    }
                }
            }
            return true;
        }

        #region IPageModel Members

        /// <summary>
        /// These members let the tool model itself act as an IPageModel.
        /// </summary>
        public string Headline { get; private set; }

        public bool Enabled { get; private set; }

        public bool Navigable { get; private set; }

        public bool IsDirty { get; set; }

        public bool IsSelected { get; set; }

        public bool IsCurrentPage { get; set; }

        public IPageView View
        {
            // View is a plain stored reference with no notification.
            get { return _view; }
            set { _view = value; }
        }

        public override string HelpKey
        {
            get
            {
                // Matches on the exact runtime type, so a subclass of any of these page view
                // models gets the default key. Requires a current page.
                if (CurrentPage.GetType() == typeof(AxisFeedbackPageVM))
                    return "GMASAxesConfigurator_UserUnits";
                else if (CurrentPage.GetType() == typeof(LimitsAndProtectionsPageVM))
                    return "GMASAxesConfigurator_LimitsAndProtections";
                else if (CurrentPage.GetType() == typeof(MotionLimitsModulusPageVM))
                    return "GMASAxesConfigurator_MotionLimitsandModulus";
                else if (CurrentPage.GetType() == typeof(SettlingWindowPageVM))
                    return "GMASAxesConfigurator_SettlingWindow";
                else if (CurrentPage.GetType() == typeof(FastReferenceSettingPageVM))
                    return "GMASAxesConfigurator_FastReference";
                else if (CurrentPage.GetType() == typeof(ErrorPoliciesPageVM))
                    return "GMASAxesConfigurator_ErrorPolicies";
                else
                    return "GMASAxesConfiguratorToolModel";
            }
        }
        #endregion IPageModel Members
        #endregion Public Methods

        #region private Function

        private void RegisterCurrentPageEvents()
        {
        }
        private void UnregisterCurrentPageEvents()
        {
        }

        /// <summary>
        /// update that the toolModel is shown
        /// </summary>
        /// <param name="e"></param>
        protected override void OnVisibleChanged(EventArgs e)
        {
            // Runs first. While the tool is hidden it returns at once, and once shown it computes
            // the buttons.
            UpdateApplyRevert();
            if (_currentPage != null)
            {
                // Showing reloads every page from the target. Hiding gives the current page a
                // chance to run its exit logic.
                if (Visible)
                {
                    RefreshPageModelsStates(UpdateSource.VisibilityChanged);
                }
                else
                {
                    CurrentGmasConfiguratorPage.OnPageExit();
                }
            }
            // The base handler runs last, after the pages have been updated.
            base.OnVisibleChanged(e);
        }

        /// <summary>
        /// Is called when the current page is select
        /// </summary>
        public void OnCurrentPageChange()
        {
            // In order: the header text, the listeners, a reload of the new page, and then the
            // buttons for it.
            SetExtraInfo();
            if (CurrentPageChangeEvent != null)
            {
                CurrentPageChangeEvent(this, EventArgs.Empty);
            }

            if (CurrentGmasConfiguratorPage != null)
                CurrentGmasConfiguratorPage.UpdatePage(UpdateSource.CurrentPageChanged);
            UpdateApplyRevert();
        }

        public void SetExtraInfo()
        {
            // Empty when the current page is not a configurator page.
            string extraInfo = String.Empty;
            if (CurrentGmasConfiguratorPage != null)
            {
                extraInfo = CurrentGmasConfiguratorPage.Headline;
            }
            ExtraInfo = extraInfo;
        }
        /// <summary>
        /// Selected Target Changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="eventArgs"></param>
        public void TargetSelectionChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // Clearing the selection is ignored, so the pages keep their last state.
            if (eventArgs.NewTarget == null) return;
            Log.Debug("New Target select - " + eventArgs.NewTarget.Name);

            if (eventArgs.OldTarget != null)
            {
                // Failed and invalid marks belong to the previous target, so every page drops them
                // when switching from another target.
                foreach (GmasConfiguratorPageVM page in PageDictionary.Values)
                {
                    page.Model.ClearFailedAndInvalidParams();
                }
            }

            if (eventArgs.NewTarget != null)
            {
                if (eventArgs.OldTarget != null)
                {
                    // Compares controllers, using the parent name or else the target's own name.
                    // Axis A1 and group G1 both under controller C1 compare equal, so pending
                    // changes are kept. Moving to a target under another controller drops them.
                    var currentTarget = eventArgs.OldTarget.ParentGMASName != string.Empty ? eventArgs.OldTarget.ParentGMASName : eventArgs.OldTarget.Name;
                    var newTarget = eventArgs.NewTarget.ParentGMASName != string.Empty ? eventArgs.NewTarget.ParentGMASName : eventArgs.NewTarget.Name;
                    if (currentTarget != newTarget)
                    {
                        ChangedParams.ClearAll(false);
                    }
                }

                SetExtraInfo();
                // Resolves the controller the same way as the communication handler.
                if (SelectedTarget.IsMaestro())
                {
                    GmasTarget = (MaestroTargetModel)SelectedTarget;
                }
                else if (!string.IsNullOrEmpty(SelectedTarget.ParentGMASName))
                {
                    GmasTarget = (MaestroTargetModel)MainModel.Instance.Workspace.Targets.GetTarget(SelectedTarget.ParentGMASName);
                }

                if (GmasTarget != null)
                {
                    if (GmasTarget.Version.Equals("Unknown"))
                        MaestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, "Default") as MaestroPersonality;
                    else
                        MaestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Gmas, GmasTarget.Version) as MaestroPersonality;

                    if (MaestroPersonality == null)
                    {
                        Log.Error("GmasPersonality == null");
                    }
                    else
                    {
                        // Fast reference and modulo options are set only when an axis or group is
                        // selected. The PI manager options are set for every selection.
                        if (!eventArgs.NewTarget.IsMaestro())
                        {
                            FastReferenceVelocitySupport();
                            ModuloMaestroDriveSupport();
                        }
                        PiManager2Support();
                    }
                }
                else
                {
                    Log.Error("GmasTarget == null");
                }

                // Network drive axes enable the axis pages, groups the group pages and the
                // controller the controller pages. Any other target type leaves the enable states
                // as they were.
                if (eventArgs.NewTarget.TargetType == TargetType.DriveNGGMASNetwork || eventArgs.NewTarget.TargetType == TargetType.DriveSimpleIQGMASNetwork)
                {
                    NecessaryPagesEnabled(TypePageEnum.Axis);
                }

                if (eventArgs.NewTarget.TargetType == TargetType.Group)
                {
                    NecessaryPagesEnabled(TypePageEnum.Group);
                }

                if (eventArgs.NewTarget.IsMaestro())
                {
                    NecessaryPagesEnabled(TypePageEnum.Gmas);
                }
            }
            // A hidden tool is reloaded later by OnVisibleChanged.
            if (Visible)
            {
                UpdatePages();
            }

            UpdateApplyRevert();
        }

        /// <summary>
        /// Set Pi Manager Support
        /// </summary>
        private void PiManager2Support()
        {
            // Only top-level pages are visited. The casts below assume the Global and
            // ErrorPolicies pages carry models of those types.
            if (_pages != null)
            {
                bool pimanager;
                foreach (GmasConfiguratorPageVM pageVM in _pages)
                {
                    // The feature is read from the target, not from the personality, and is
                    // queried again for each page.
                    pimanager = GmasTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2);
                    // For the Global page, GlobalErrorPoliciesVisibility ends as "Hidden" in every
                    // case. With the feature present the ternary gives "Hidden". Without it
                    // "Visible" is overwritten with "Hidden". A CAN controller sets "Hidden"
                    // again.
                    if (pageVM.ID == GmasConfiguratorPageModelID.Global)
                    {
                        ((GlobalPageModel)pageVM.Model).GlobalErrorPoliciesEnabled = pimanager;
                        ((GlobalPageModel)pageVM.Model).GlobalErrorPoliciesVisibility = pimanager == true ? "Hidden" : "Visible";
                        if (pimanager == false)
                        {
                            ((GlobalPageModel)pageVM.Model).GlobalErrorPoliciesVisibility = "Hidden";
                        }
                        ((GlobalPageModel)pageVM.Model).EtherCatVisibility = GmasTarget.IsCanMaestro() ? "Hidden" : "Visible";
                        // EtherCatVisibility ends "Hidden" for a CAN controller and "Visible"
                        // otherwise.
                        if (GmasTarget.IsCanMaestro())
                        {
                            ((GlobalPageModel)pageVM.Model).EtherCatVisibility = "Hidden";
                            ((GlobalPageModel)pageVM.Model).GlobalErrorPoliciesVisibility = "Hidden";
                        }
                        else
                        {
                            ((GlobalPageModel)pageVM.Model).EtherCatVisibility = "Visible";
                        }
                    }
                    // On the error policies page, the global policies are enabled and hidden when
                    // the feature is present, and disabled and visible when it is absent.
                    if (pageVM.ID == GmasConfiguratorPageModelID.ErrorPolicies)
                    {
                        ((ErrorPoliciesPageModel)pageVM.Model).GlobalErrorPoliciesEnabled = pimanager;
                        ((ErrorPoliciesPageModel)pageVM.Model).GlobalErrorPoliciesVisibility = pimanager == true ? "Hidden" : "Visible";
                    }
                }
            }
        }
        /// <summary>
        /// Set Fast Reference Support
        /// </summary>
        private void FastReferenceVelocitySupport()
        {
            // False when no personality is loaded.
            var fastReferenceVelocity = MaestroPersonality != null && MaestroPersonality.ContainesFeature(NotationConventions.MaestroFeatureVersion_FastReferenceVelocitySupport);

            if (_pages != null)
            {
                // Only the top-level fast reference page receives the mode.
                foreach (GmasConfiguratorPageVM pageVM in _pages)
                {
                    if (pageVM.ID == GmasConfiguratorPageModelID.FastReferenceSetting)
                    {
                        ((FastReferenceSettingPageVM)pageVM).UpdateFastReferenceMode(fastReferenceVelocity);
                    }
                }
            }
        }

        private void ModuloMaestroDriveSupport()
        {
            // False when no personality is loaded. The network-target rule below can still turn it
            // off.
            var moduloDrive = MaestroPersonality != null && MaestroPersonality.ContainesFeature(NotationConventions.HOME_ATTAINED_BIT_STATUS_REGISTER);

            var ntmTarget = SelectedTarget as GMASNetworkTargetModel;
            // Modulo support applies only to network targets that are Gallerex drives; other
            // network targets always get false.
            if (ntmTarget != null && !ntmTarget.IsGallerexDrive)
            {
                moduloDrive = false;
            }

            // Only the top-level motion limits page receives the result.
            if (_pages != null)
            {
                foreach (GmasConfiguratorPageVM pageVM in _pages)
                {
                    if (pageVM.ID == GmasConfiguratorPageModelID.MotionLimitsModulus)
                    {
                        ((MotionLimitsModulusPageVM)pageVM).UpdateModuloGMASDriveSupport(moduloDrive);
                    }
                }
            }
        }

        public void Reload()
        {
            // Clears the marks on every page in the flattened tree before reloading and validating
            // the top-level pages.
            foreach (GmasConfiguratorPageVM page in PageDictionary.Values)
            {
                page.Model.ClearFailedAndInvalidParams();
            }
            UpdatePages();
        }

        /// <summary>
        /// All of disturbed types pages enable others disable
        /// </summary>
        /// <param name="typePage">type Page for enable</param>
        private void NecessaryPagesEnabled(TypePageEnum typePage)
        {
            // The ordered list is rebuilt from Pages so Next and Prev keep walking the page tree.
            _orderedPages.Clear();
            // Clearing first and then building with clear=false has the same effect as
            // BuildOrderedPages(_pages, true).
            BuildOrderedPages(_pages, false);
            if (_pages != null)
            {
                foreach (GmasConfiguratorPageVM pageVM in _pages)
                {
                    // Selecting an axis also runs the object mapping on the fast reference page.
                    if (pageVM.ID == GmasConfiguratorPageModelID.FastReferenceSetting && typePage == TypePageEnum.Axis)
                    {
                        ((FastReferenceSettingPageModel)pageVM.Model).SetObject2005Mapped();
                    }

                    // Only top-level pages are switched. Child pages keep their own Enabled state.
                    if (pageVM.TypePage() == typePage)
                    {
                        pageVM.Enabled = true;
                    }
                    else
                    {
                        pageVM.Enabled = false;
                    }
                    // A CAN controller never gets the error policies page, whatever kind of target
                    // is selected.
                    if (pageVM.ID == GmasConfiguratorPageModelID.ErrorPolicies)
                    {
                        if (GmasTarget.IsCanMaestro())
                        {
                            pageVM.Enabled = false;
                        }
                    }
                }
            }
        }

        private void UpdatePages()
        {
            // Without a selection nothing is reloaded.
            if (SelectedTarget == null) return;
            foreach (GmasConfiguratorPageVM pageVM in Pages)
            {
                // Each top-level page is reloaded and then validated. An exception on one page is
                // logged and the loop goes on.
                try
                {
                    pageVM.UpdatePage(UpdateSource.SelectedTargetChanged);
                    pageVM.Model.Validate();
                }
                catch (Exception e)
                {
                    Log.Error("Exception -", e);
                }
            }
        }

        /// <summary>
        /// the function update all page from the target
        /// </summary>
        public void RefreshPageModelsStates(UpdateSource source = UpdateSource.Unknown)
        {
            // The default Unknown source only reloads the top-level pages. A known source also
            // clears the marks on every page in the flattened tree and reloads each one with that
            // source.
            Log.Debug("RefreshPageModelsStates Update All Page");
            UpdatePages();
            foreach (GmasConfiguratorPageVM gmasConfiguratorPageVM in PageDictionary.Values)
            {
                if (source != UpdateSource.Unknown)
                {
                    gmasConfiguratorPageVM.Model.ClearFailedAndInvalidParams();

                    try
                    {
                        gmasConfiguratorPageVM.UpdatePage(source);
                    }
                    catch (Exception e)
                    {
                        Log.Error("Exception -", e);
                    }
                }
            }

            Log.Debug(" END Update All Page");
        }

        /// <summary>
        /// clear all the params
        /// </summary>
        public void ResetParams()
        {
            // Drops all pending changes, the current page's failed marks and every invalid mark.
            // The changed container's clear can also notify OnClear through ParametersCleared.
            ChangedParams.ClearAll(false);
            if (CurrentGmasConfiguratorPage != null)
                CurrentGmasConfiguratorPage.ClearFailedParams();
            ParamsModel.InvalidParamsNames.Clear();
        }

        #endregion

        private void UpdateUserUnitskinematic()
        {
            // Renaming depends on the target's features, which are only checked for a connected
            // controller.
            if (_maestroTarget == null || !_maestroTarget.Connected)
                return;

            foreach (GmasConfiguratorPageVM pageVM in Pages)
            {
                if (pageVM != null && pageVM.ParamNames != null)
                {
                    // Only the Global and group units pages carry the user-units parameter, and
                    // only top-level pages are visited.
                    if (pageVM.ID == GmasConfiguratorPageModelID.Global || pageVM.ID == GmasConfiguratorPageModelID.GroupUnits)
                    {
                        // With the PI manager feature the page uses the velocity name. Without it
                        // the page uses the kinematics name. Running the method again leaves the
                        // names unchanged.
                        if (_maestroTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PI_MANAGER2))
                        {
                            // Every matching entry in the parameter list is renamed in place.
                            for (int i = 0; i < pageVM.ParamNames.Count; i++)
                            {
                                if (pageVM.ParamNames[i].Equals("USER_UNITS_KINEMATICS"))
                                {
                                    pageVM.ParamNames[i] = "USER_UNITS_VELOCITY";
                                }
                            }
                            foreach (var keyValuePair in pageVM.ParamPropertyNames)
                            {
                                if (keyValuePair.Key.Equals("USER_UNITS_KINEMATICS"))
                                {
                                    var value = keyValuePair.Value;
                                    // The key is renamed by removing it and adding it again with
                                    // the same value. The break right after is required, because
                                    // changing a Dictionary while enumerating it makes the next
                                    // MoveNext throw InvalidOperationException.
                                    pageVM.ParamPropertyNames.Remove(keyValuePair.Key);
                                    pageVM.ParamPropertyNames.Add("USER_UNITS_VELOCITY", value);
                                    break;
                                }
                            }
                        }
                        else
                        {
                            // Reverse direction of the rename above, with the same in-place list
                            // update and the same break after the dictionary change.
                            for (int i = 0; i < pageVM.ParamNames.Count; i++)
                            {
                                if (pageVM.ParamNames[i].Equals("USER_UNITS_VELOCITY"))
                                {
                                    pageVM.ParamNames[i] = "USER_UNITS_KINEMATICS";
                                }
                            }
                            foreach (var keyValuePair in pageVM.ParamPropertyNames)
                            {
                                if (keyValuePair.Key.Equals("USER_UNITS_VELOCITY"))
                                {
                                    var value = keyValuePair.Value;
                                    pageVM.ParamPropertyNames.Remove(keyValuePair.Key);
                                    pageVM.ParamPropertyNames.Add("USER_UNITS_KINEMATICS", value);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        public string GetGroupParametersName(TargetModel target)
        {
            // Empty for no target, "Global" for the controller, and the target's own name for an
            // axis or group.
            if (target == null)
                return string.Empty;

            if (target.IsMaestro())
                return "Global";

            return target.Name;
        }


        /// <summary>
        /// check is targetModell is In Fatal Error
        /// </summary>
        /// <param name="toolModel"></param>
        private void OnUpdateMaestroInFatalError(IToolModel toolModel)
        {
            Log.Debug("OnUpdateMaestroInFatalError Start");

            // Acts only on a broadcast with a null tool model. A broadcast naming a specific tool
            // model is ignored here.
            if (toolModel == null)
            {
                Log.Debug("(toolModel == null) ");
                string paramName = "IS_FATAL_ERROR";
                MaestroParameter isFatalError;

                // Both the fatal-error and the last-system-error definitions must exist in the
                // personality. If either is missing or has another type, the error is logged and
                // nothing is read.
                if (MaestroPersonality.ParametersDictionary.ContainsKey(paramName))
                {
                    isFatalError = MaestroPersonality.ParametersDictionary[paramName] as MaestroParameter;

                    if (isFatalError == null)
                    {
                        Log.Error("No in GmasPersonality parameters-" + paramName);
                        return;
                    }
                }
                else
                {
                    Log.Error("No in ParametersDictionary parameters-" + paramName);
                    return;
                }

                paramName = "LAST_SYSTEM_ERROR";
                MaestroParameter lastSystemError;
                if (MaestroPersonality.ParametersDictionary.ContainsKey(paramName))
                {
                    lastSystemError = MaestroPersonality.ParametersDictionary[paramName] as MaestroParameter;

                    if (lastSystemError == null)
                    {
                        Log.Error("No in GmasPersonality parameters-" + paramName);
                        return;
                    }
                }
                else
                {
                    Log.Error("No in ParametersDictionary parameters-" + paramName);
                    return;
                }

                // Only the top-level Global page is considered. It is cast to GlobalPageVM with a
                // GlobalPageModel.
                foreach (GmasConfiguratorPageVM pageVM in Pages)
                {
                    if (pageVM != null && pageVM.ParamNames != null)
                    {
                        if (pageVM.ID == GmasConfiguratorPageModelID.Global)
                        {
                            Log.Debug("(GmasConfiguratorPageModelID.Global) ");
                            GlobalPageVM page = (GlobalPageVM)pageVM;
                            GlobalPageModel pageModel = (GlobalPageModel)page.Model;
                            for (int i = 0; i < pageModel.ParamNames.Count; i++)
                            {
                                string name = pageModel.ParamNames[i];
                                // Once the page lists the fatal-error parameter, both values are
                                // read from the controller under "Global" and the page view model
                                // and model are reloaded.
                                if (name.Equals("IS_FATAL_ERROR"))
                                {
                                    Log.Debug("(GmasConfiguratorPageModelID.Global) ");
                                    GmasTarget.ReadParameterValue("Global", isFatalError, false);
                                    //to get the last system error
                                    GmasTarget.ReadParameterValue("Global", lastSystemError, false);

                                    // A name listed twice would repeat the reads and reloads.
                                    page.UpdatePage(UpdateSource.SelectedTargetChanged);
                                    pageModel.UpdatePage(UpdateSource.SelectedTargetChanged);
                                }
                            }
                        }

                    }
                }
            }
        }
    }
}
