/*
 * Keeps a tree of parameter pages for a tuning tool, flattens it into an ordered list and a name
 * map, and tracks which leaf page is current. Assigning Pages walks the tree depth-first and makes
 * this tool the ToolModel of every page. Next and Prev then step through the flat list, skipping
 * entries that are not enabled, navigable ParametersPageModel pages. Update, visibility and
 * enabled notifications from the base tool are passed on to the current page or to every page,
 * refreshing their failed, invalid and idle flags. Apply, revert and dirty state come from
 * comparing the base's ChangedParams with each page's ParamsNames.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Target.Model;
using System.Windows;
using System.Windows.Threading;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Tools.Model;


namespace SyreLio.Tuner.Model
{
    public abstract class ParametersToolModelWithPages : ParametersToolModelExtended, IPageModel
    {

        #region Events
        /// <summary>
        /// Raised from OnCurrentPageChange, which the CurrentPage setter calls only when the page
        /// name changes or one side is null, so it does not fire on every assignment.
        /// </summary>
        public event EventHandler CurrentPageChangeEvent;

        /// <summary>
        /// Raised from SendParamCheckErr, and only after the base call returns true.
        /// </summary>
        public event ParameterUpdated ParameterAppliedEvent;
        #endregion

        #region Members

        /// <summary>
        /// Keyed by page Name across all tree levels; a later page with the same name overwrites
        /// the earlier entry, so this map can hold fewer pages than _orderedPages.
        /// </summary>
        private Dictionary<string, IPageModel> _pageDictionary = new Dictionary<string, IPageModel>();
        /// <summary>
        /// Pre-order flattening of the tree, where each page comes before its children: pages
        /// [A(A1, A2), B] give A, A1, A2, B.
        /// </summary>
        private List<IPageModel> _orderedPages = new List<IPageModel>();
        public Dictionary<string, IPageModel> PageDictionary { get { return _pageDictionary; } }
        private List<IPageModel> _pages;
        private IPageModel _currentPage;
        private Size _progressDialogSize = new Size(400, 520);
        private Dictionary<string, List<string>> _pagesParamNames;
        /// <summary>
        /// Set when the tool becomes visible while disabled; the page's OnPageEnter is then put off
        /// until IsEnabledChanged reports the tool enabled.
        /// </summary>
        private bool _needRunPageEnter;
        private IPageView _view;

        #endregion

        #region Constructors
        public ParametersToolModelWithPages()
            : base()
        {
            // Lets an OnPageEnter that was put off while the tool was disabled run once the tool
            // becomes enabled.
            IsEnabledChanged += ParametersToolModelWithPages_IsEnabledChanged;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Full name of the integer parameter whose bits, looked up by page ID, set each page's
        /// IsIdle in RefreshPageModelsStates.
        /// </summary>
        public abstract string IdlePagesParamName { get; }

        public Size ProgressDialogSize
        {
            get { return _progressDialogSize; }
            set { _progressDialogSize = value; }
        }

        public List<IPageModel> Pages
        {
            get { return _pages; }
            set
            {
                // Setting Pages rebuilds the flat list and the name map, and selects the first
                // page that is not a group if no page is current yet.
                _pages = value;
                BuildOrderedPages(_pages, true);
            }
        }

        /// <summary>
        /// Filters only the top-level pages, not their children; returns a new list on each read,
        /// or null while Pages is unset.
        /// </summary>
        public IList<IPageModel> EnabledPages
        {
            get
            {
                if (_pages != null)
                {
                    var pages = from p in _pages where p.Enabled == true select p;
                    return pages.ToList();
                }
                else
                    return null;
            }
        }

        public IPageModel CurrentPage
        {
            get { return _currentPage; }
            set
            {
                var pageChanged = false;
                var model = value;
                // A group page with a non-empty Pages list is refused silently, and the current
                // page stays as it was.
                if (model != null && (model.Pages != null && model.Pages.Count > 0))
                {
                    return;
                }
                if (_currentPage != value)
                {
                    if (_currentPage != null)
                    {
                        // Only a name difference counts as a change: a different instance with the
                        // same name is stored and raises the property notifications, but not
                        // OnCurrentPageChange.
                        if (model == null || _currentPage.Name != model.Name)
                        {
                            pageChanged = true;
                        }
                    }
                    else
                        if (model != null)
                    {
                        pageChanged = true;
                    }
                    _currentPage = model;
                    if (pageChanged)
                        OnCurrentPageChange();
                    OnPropertyChanged("Model");
                    OnPropertyChanged("CurrentPage");

                }
            }
        }

        /// <summary>
        /// Null when there is no current page or it is not a ParametersPageModel.
        /// </summary>
        public ParametersPageModel CurrentParametersPage
        {
            get
            {
                return this.CurrentPage as ParametersPageModel;
            }
        }

        public Dictionary<string, List<string>> PagesParamNames
        {
            get { return _pagesParamNames; }
            set { _pagesParamNames = value; }
        }

        #endregion

        #region Public Methods


        /// <summary>
        /// Size is a struct, so the stored field is changed in place here; the same change made
        /// through the ProgressDialogSize getter would only alter a copy.
        /// ChangeProgressDialogSize(300, 200) leaves a 300 x 200 size.
        /// </summary>
        public void ChangeProgressDialogSize(double width, double height)
        {
            _progressDialogSize.Height = height;
            _progressDialogSize.Width = width;
        }
  
        /// <summary>
        /// Leaves the current page as it is when no later page qualifies.
        /// </summary>
        public void Next()
        {
            ParametersPageModel model = this.GetNextPage();
            if (model != null)
                this.CurrentPage = model;
        }


        public ParametersPageModel GetNextPage()
        {
            if (_orderedPages == null || _orderedPages.Count == 0)
                return null;
            // With no current page the search starts at 0; a current page missing from the list
            // gives IndexOf -1, so it starts at 0 as well. When the current page is last, the
            // index equals Count and null is returned.
            int index = _currentPage == null ? 0 : _orderedPages.IndexOf(_currentPage) + 1;
            ParametersPageModel pageModel = null;
            while (index >= 0 && index < _orderedPages.Count)
            {

                pageModel = _orderedPages[index] as ParametersPageModel;

                if (pageModel != null && pageModel.Enabled && pageModel.Navigable)
                {

                    break;
                }

                index++;

            }
            // The loop leaves pageModel at the last entry it examined, so this test tells a break
            // on a match from running off the end. For [P1, P2 (disabled), P3] with P1 current, P2
            // is skipped and P3 returned.
            if (pageModel != null && pageModel.Enabled && pageModel.Navigable)
            {
                return pageModel;
            }
            return null;
        }

        public void Prev()
        {
            ParametersPageModel model = GetPrevPage();
            if (model != null)
                this.CurrentPage = model;

        }

        /// <summary>
        /// Searches backwards from just before the current page, or from the last entry when none
        /// is current. A current page missing from the list gives index -2, so the loop does not
        /// run and null is returned.
        /// </summary>
        public ParametersPageModel GetPrevPage()
        {
            if (_pages == null || _pages.Count == 0)
                return null;
            int index = _currentPage == null ? _orderedPages.Count - 1 : _orderedPages.IndexOf(_currentPage) - 1;
            ParametersPageModel pageModel = null;
            while (index >= 0 && index < _orderedPages.Count)
            {

                pageModel = _orderedPages[index] as ParametersPageModel;

                if (pageModel != null && pageModel.Enabled && pageModel.Navigable)
                {
                    break;
                }
                index--;
            }
            if (pageModel != null && pageModel.Enabled && pageModel.Navigable)
            {
                return pageModel;
            }
            return null;
        }

        /// <summary>
        /// ExtraInfo is set before the event is raised, so handlers see the new page's headline.
        /// The page is then refreshed with CurrentPageChanged, and Apply and Revert are recomputed
        /// for its parameters.
        /// </summary>
        public void OnCurrentPageChange()
        {
            this.ExtraInfo = GetExtraInfo();
            if (this.CurrentPageChangeEvent != null)
            {
                this.CurrentPageChangeEvent(this, new EventArgs());
            }
            CurrentParametersPage.UpdatePage(UpdateSource.CurrentPageChanged);
            UpdateApplyRevert();
        }

        /// <summary>
        /// Returns the current page's headline, or an empty string when no page is current.
        /// </summary>
        public virtual string GetExtraInfo()
        {
            string info = string.Empty;
            if (this.CurrentPage != null)
            {
                info = this.CurrentPage.Headline;
            }
            return info;
        }

        /// <summary>
        /// A page with a non-null Pages list is treated as a group: only its direct children are
        /// asked, not the group itself. The first refusal stops the walk. Each top-level page and
        /// child has to be a ParametersPageModel for the foreach casts.
        /// </summary>
        public override bool CanDeactivate()
        {
            if (Pages != null)
            {
                foreach (ParametersPageModel model in Pages)
                {
                    if (model.Pages == null)
                    {
                        if (!model.CanDeactivate())
                        {
                            return false;
                        }
                    }
                    else
                    {
                        foreach (ParametersPageModel subModel in model.Pages)
                        {
                            if (!subModel.CanDeactivate())
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same walk as CanDeactivate, asking CanLeavePage; any page that refuses keeps the tool
        /// from being hidden.
        /// </summary>
        public override bool CanUnVisible()
        {
            if (Pages != null)
            {
                foreach (ParametersPageModel model in Pages)
                {
                    if (model.Pages == null)
                    {
                        if (!model.CanLeavePage())
                        {
                            return false;
                        }
                    }
                    else
                    {
                        foreach (ParametersPageModel subModel in model.Pages)
                        {
                            if (!subModel.CanLeavePage())
                            {
                                return false;
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// The base is deactivated first, then every leaf page among the top-level pages and their
        /// direct children.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            if (Pages != null)
            {
                foreach (ParametersPageModel model in Pages)
                {
                    if (model.Pages == null)
                    {
                        model.Deactivate();
                    }
                    else
                    {
                        foreach (ParametersPageModel subModel in model.Pages)
                        {
                            subModel.Deactivate();
                        }
                    }
                }
            }

        }

        /// <summary>
        /// Depth-first search that checks a page before its descendants and recurses through each
        /// group's own GetPageModel; returns null when nothing matches. Pages has to be set, since
        /// the foreach reads it directly.
        /// </summary>
        public IPageModel GetPageModel(string name)
        {
            IPageModel result = null;
            foreach (IPageModel pageModel in Pages)
            {
                if (pageModel.Name == name)
                    return pageModel;
                if (pageModel.Pages != null)
                {
                    result = pageModel.GetPageModel(name);
                    if (result != null)
                        return result;
                }
            }
            return result;
        }

        #endregion

        #region IPageModel Members

        /// <summary>
        /// Seen as a page itself, the tool has no headline and reports itself as neither enabled
        /// nor navigable.
        /// </summary>
        public string Headline { get { return null; } }

        public bool Enabled { get { return false; } }

        public bool Navigable { get { return false; } }

        public bool IsDirty { get; set; }

        public bool IsSelected { get; set; }

        public bool IsCurrentPage { get; set; }

        public IPageView View
        {
            get { return _view; }
            set { _view = value; }
        }

        /// <summary>
        /// Leaving is never blocked at the tool level; the page-level checks are in CanUnVisible.
        /// </summary>
        public bool CanLeavePage()
        {
            return true;
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Mutually recursive with AddToOrderedPages. Only the top-level call clears the list, so
        /// child pages are appended after their parent.
        /// </summary>
        void BuildOrderedPages(List<IPageModel> pages, bool clear)
        {
            if (clear)
                _orderedPages.Clear();
            if (pages != null)
            {
                foreach (IPageModel page in pages)
                {
                    AddToOrderedPages(page);
                }
                // Group pages are skipped, since the CurrentPage setter ignores them.
                if (CurrentPage == null)
                    CurrentPage = _orderedPages.FirstOrDefault(p => p.Pages == null || p.Pages.Count == 0);

            }
        }

        /// <summary>
        /// Adds the page to the list and the name map, then sets its ToolModel to this tool. The
        /// cast result is used directly, so each page has to be a ParametersPageModel.
        /// </summary>
        void AddToOrderedPages(IPageModel pageModel)
        {
            ParametersPageModel parametersPageModel;
            _orderedPages.Add(pageModel);
            _pageDictionary[pageModel.Name] = pageModel;
            parametersPageModel = pageModel as ParametersPageModel;
            parametersPageModel.ToolModel = this;
            // The recursion runs after the parent is added, which gives the pre-order sequence
            // used by Next and Prev.
            BuildOrderedPages(pageModel.Pages, false);
        }

        protected override void DriveParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            base.DriveParamUpdated(sender, args);
            // Idle flags are recomputed only for an update to IdlePagesParamName that arrives
            // while ParamChangingByTool is false.
            if (!ParamChangingByTool && IdlePagesParamName != null && args.FullName.Equals(IdlePagesParamName))
                RefreshPageModelsStates();
        }

        /// <summary>
        /// The base handles the update first; only these three sources get extra page handling, and
        /// any other source gets none here.
        /// </summary>
        protected override void UpdateData(UpdateSource source)
        {
            UpdateSource us;
            base.UpdateData(source);
            switch (us = source)
            {
                case UpdateSource.RevertCalled:
                    this.RevertCurrentPage();
                    break;
                case UpdateSource.TargetConnection:
                    this.RefreshPageModelsStates(UpdateSource.TargetConnection);
                    break;
                case UpdateSource.SelectedTargetChanged:
                    TargetSelectionChanged();
                    break;
            }
        }

        /// <summary>
        /// Does nothing while the tool is disabled. The page refresh happens only while the tool is
        /// visible.
        /// </summary>
        void TargetSelectionChanged()
        {
            if (!IsEnabled)
                return;
            if (this.Visible)
                RefreshPageModelsStates(UpdateSource.SelectedTargetChanged);
            this.ExtraInfo = GetExtraInfo();
            if (this.Visible && this.CurrentParametersPage != null)
            {
                this.CurrentParametersPage.BlockParamsChange();
                // The finally block ensures UnblockParamsChange still runs when UpdatePage throws.
                try
                {
                    CurrentParametersPage.UpdatePage(UpdateSource.SelectedTargetChanged);
                }
                finally
                {
                    CurrentParametersPage.UnblockParamsChange();

                }
            }
        }

        /// <summary>
        /// Reads the idle mask once, then visits every page in the name map. With Unknown only
        /// HasFailedParam is recomputed. With SelectedTargetChanged the failed and invalid flags
        /// are recomputed; with any other source the failed list is cleared. Both of those then
        /// call UpdatePage.
        /// </summary>
        public void RefreshPageModelsStates(UpdateSource source = UpdateSource.Unknown)
        {
            if (!IsEnabled)
                return;
            int _idlePagesParamsValue = GetBestParamValueAsInteger(IdlePagesParamName);
            foreach (ParametersPageModel pageModel in PageDictionary.Values)
            {
                if (source != UpdateSource.Unknown)
                {
                    if (source == UpdateSource.SelectedTargetChanged)
                    {
                        pageModel.HasFailedParam = pageModel.FailedParamsCount() > 0;
                        pageModel.HasInvalidParam = pageModel.InvalidParamsCount() > 0;
                    }
                    else
                    {
                        pageModel.ClearFailedParams();
                    }
                    // For RevertCalled, the current page is blocked around each page's update, not
                    // the page being updated.
                    if (source == UpdateSource.RevertCalled)
                        CurrentParametersPage.BlockParamsChange();
                    try
                    {
                        pageModel.UpdatePage(source);
                    }
                    finally
                    {
                        if (source == UpdateSource.RevertCalled)
                            CurrentParametersPage.UnblockParamsChange();
                    }
                }
                else
                    pageModel.HasFailedParam = pageModel.FailedParamsCount() > 0;
                // Runs for every source: IsIdle is the negation of ModelUtils.GetBit on the mask
                // at the page's ID.
                pageModel.IsIdle = !ModelUtils.GetBit(_idlePagesParamsValue, pageModel.ID);

            }
        }

        /// <summary>
        /// After the base reset, all pages are refreshed as a revert, but only while the tool is
        /// visible and the call came from a reset or a load.
        /// </summary>
        public override void ResetParams(bool byReset, bool byLoad)
        {
            base.ResetParams(byReset, byLoad);
            if (this.Visible)
            {
                if (byReset || byLoad)
                {
                    RefreshPageModelsStates(UpdateSource.RevertCalled);
                }
            }
        }

        /// <summary>
        /// Apply and Revert are recomputed first. Showing the tool while enabled refreshes every
        /// page; showing it while disabled puts off the page enter; hiding it calls OnPageExit on
        /// the current page. The base is notified last. Nothing page-related happens when the
        /// current page is not a ParametersPageModel.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            UpdateApplyRevert();
            if (CurrentParametersPage != null)
            {
                if (Visible)
                {
                    if (IsEnabled)
                    {
                        RefreshPageModelsStates(UpdateSource.VisibilityChanged);
                    }
                    else
                    {
                        _needRunPageEnter = true;
                    }
                }
                else
                {
                    CurrentParametersPage.OnPageExit();
                }
            }
            base.OnVisibleChanged(e);
        }


        private void ParametersToolModelWithPages_IsEnabledChanged(object sender, EventArgs e)
        {
            // Clearing the flag makes each delayed page enter run once, even if the enabled state
            // toggles again.
            if (IsEnabled && _needRunPageEnter)
            {
                CurrentParametersPage.OnPageEnter();
                _needRunPageEnter = false;
            }
        }

        #endregion

        #region Methods overriding

        public bool SafelyUpdateParam(string paramName, int indx, object value)
        {
            // The name is upper-cased, also when indexed, for example "kp" with index 2 becomes
            // "KP[2]".
            string fullParamName = paramName.ToUpper();
            // A negative index leaves the plain name, so "kp" with -1 becomes "KP".
            if (indx >= 0)
            {
                fullParamName = string.Format("{0}[{1}]", fullParamName, indx);
            }
            return SafelyUpdateParamByFullName(fullParamName, value);

        }

        public override bool SafelyUpdateParamByFullName(string paramName, object value, bool applyToDrive = false)
        {
            bool result = base.SafelyUpdateParamByFullName(paramName, value, applyToDrive);
            // Dirty flags are recomputed only when the value is also applied to the drive.
            if (applyToDrive)
            {
                UpdateIsDirty();
            }

            return result;
        }

        public override bool SendParamCheckErr(string paramName, object value, bool refresh = false)
        {
            bool result = base.SendParamCheckErr(paramName, value, refresh);
            // Listeners get the same name and value that were sent, and only after a successful
            // send.
            if (result && ParameterAppliedEvent != null)
                ParameterAppliedEvent(this, new ParameterChangedEventArgs(paramName, value));
            return result;
        }

        /// <summary>
        /// Applies only the current page's changes, then recomputes Apply and Revert.
        /// </summary>
        public void Apply()
        {
            CurrentParametersPage.ApplyChangedParams();
            UpdateApplyRevert();
        }

        /// <summary>
        /// Lets each page whose ParamsNames include at least one changed parameter apply its own
        /// changes, then applies everything still changed through the base.
        /// </summary>
        public virtual void ApplyAll()
        {
            foreach (ParametersPageModel model in PageDictionary.Values)
            {
                if (model != null && model.ParamsNames != null && this.ChangedParams.ContainsAtLeastOne(model.ParamsNames))
                {
                    model.ApplyChangedParams();
                }
            }
            ApplyAllChangedParams();
        }

        /// <summary>
        /// The page reverts its values, then it is refreshed under a block, and Apply and Revert
        /// are recomputed.
        /// </summary>
        public void Revert()
        {
            CurrentParametersPage.Revert();
            this.RevertCurrentPage();
            UpdateApplyRevert();
        }

        private void RevertCurrentPage()
        {
            // Failed parameters are cleared before the refresh, so it does not show errors from
            // before the revert.
            CurrentParametersPage.ClearFailedParams();
            CurrentParametersPage.BlockParamsChange();
            try
            {
                CurrentParametersPage.UpdatePage(UpdateSource.RevertCalled);
            }
            finally
            {
                CurrentParametersPage.UnblockParamsChange();
            }
        }

        /// <summary>
        /// Skips pages with IsApplayToDrive set, and idle pages that have
        /// KeepIdleWhenParameterChanged set, so those keep their IsDirty value. Each other page is
        /// dirty when any of its ParamsNames is in ChangedParams.
        /// </summary>
        private void UpdateIsDirty()
        {
            foreach (ParametersPageModel model in PageDictionary.Values)
            {
                if (!model.IsApplayToDrive && ((!model.IsIdle) || !model.KeepIdleWhenParameterChanged))
                    model.IsDirty = ChangedParams.ContainsAtLeastOne(model.ParamsNames);
            }
        }

        public override void UpdateApplyRevert()
        {
            // The work runs through DispatchService.Invoke. While the tool is hidden nothing is
            // recomputed, the dirty flags included.
            SyreLio.Core.Base.Threading.DispatchService.Invoke(new Action(delegate()
            {
                if (!Visible)
                    return;
                // Revert is offered when the current page is not applied to the drive and has at
                // least one changed parameter; Apply also needs a selected, connected target.
                if (CurrentPage != null && CurrentParametersPage.IsApplayToDrive == false &&
                    CurrentParametersPage.ParamsNames != null && ChangedParams.ContainsAtLeastOne(CurrentParametersPage.ParamsNames))
                {
                    CanRevert = true;
                    CanApply = SelectedTarget != null && SelectedTarget.Connected;
                }
                else
                {
                    CanApply = false;
                    CanRevert = false;
                }
                UpdateIsDirty();
            }));
        }

        #endregion

        #region Types

        private delegate void VoidDelegate();
        #endregion
    }
}
