using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;

using Common.Logging;

using SyreLio.Core.Base.Elements;
using SyreLio.Core.Base.Threading;
using SyreLio.Core.Model;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Tuner.Model.Properties;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// This is the basic page model.
    /// </summary>
    public class ParametersPageModel : NamedElement, INotifyPropertyChanged, IPageModel, IParametersPageModel
    {
        /// <summary>
        /// The rebuild tree event.
        /// </summary>
        public event RebuildTree RebuildTreeEvent;

        /// <summary>
        /// Whether the parameters should be applied on the drive.
        /// </summary>
        public virtual bool IsApplayToDrive
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the page should be Idle after parameters are changed by the user.
        /// </summary>
        public virtual bool KeepIdleWhenParameterChanged
        {
            get { return false; }
        }

        #region Implementation of IPageModel

        /// <summary>
        /// Indicates wether the page is selected.
        /// </summary>
        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // PropertyChanged is raised on every set, even when the value is unchanged.
                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        /// <summary>
        /// Indicates wether the page is enabled.
        /// </summary>
        public bool Enabled
        {
            get { return _enabled; }
            set
            {
                if (_enabled != value)
                {
                    _enabled = value;

                    // Changing Enabled rebuilds the tree instead of raising PropertyChanged.
                    // SetEnabled changes the value without any event.
                    if (RebuildTreeEvent != null)
                    {
                        RebuildTreeEvent(this);
                    }
                }
            }
        }

        /// <summary>
        /// Indicates whether the current page is on idle state.
        /// </summary>
        public bool IsIdle
        {
            get { return _isIdle; }
            set
            {
                if (_isIdle != value)
                {
                    _isIdle = value;

                    // The idle-pages parameter is a tool-wide mask with one bit per page at
                    // position ID. A clear bit means idle and a set bit means not idle, which is
                    // the same reading Revert uses. The mask is read from the best available
                    // source so that bits written by other pages are kept.
                    int oldIdlePages = ToolModel.GetBestParamValueAsInteger(ToolModel.IdlePagesParamName);
                    if (_isIdle)
                    {
                        ModelUtils.ClearBit(ref oldIdlePages, ID);
                    }
                    else
                    {
                        ModelUtils.SetBit(ref oldIdlePages, ID);
                    }

                    // This goes through the page's own update path, so the failed and invalid
                    // flags are recomputed. The mask is sent to the drive only when it is one of
                    // this page's ParamsNames and IsApplayToDrive is true.
                    SafelyUpdateParamByFullName(ToolModel.IdlePagesParamName, oldIdlePages);

                    RaisePropertyChanged("IsIdle");
                    RaisePropertyChanged("IconIndex");
                }
            }
        }




        /// <summary>
        /// Indicates wether the page is dirty, i.e. one of its parameters has changed.
        /// </summary>
        public bool IsDirty
        {
            get { return _isDirty; }
            set
            {
                if (_isDirty != value)
                {
                    _isDirty = value;

                    RaisePropertyChanged("IsDirty");
                    RaisePropertyChanged("IconIndex");
                }
            }
        }

        /// <summary>
        /// Indicates wether the page is navigable.
        /// </summary>
        public bool Navigable
        {
            get { return _navigable; }
            // No change notification is raised for Navigable.
            set { _navigable = value; }
        }

        /// <summary>
        /// The headline of the page.
        /// </summary>
        public string Headline
        {
            get
            {
                // A missing resource leaves _headline null, so the lookup is repeated on every
                // access. The key is the page Name followed by "_Headline".
                if (_headline == null)
                {
                    _headline = Resources.ResourceManager.GetString(string.Format("{0}_Headline", Name));
                }
                return _headline;
            }
        }

        /// <summary>
        /// The index of the icon of the current node.
        /// </summary>
        public int IconIndex
        {
            get
            {
                int index;
                // Failure or invalid input wins over dirty, dirty wins over idle, and the
                // remaining case is index 2. Every setter that feeds this raises IconIndex as
                // well.
                if (HasFailedParam || HasInvalidParam)
                {
                    index = 1;
                }
                else if (IsDirty)
                {
                    index = 3;
                }
                else if (IsIdle)
                {
                    index = 0;
                }
                else
                {
                    index = 2;
                }
                return index;
            }
        }

        #endregion // of implementation of IPageModel.

        /// <summary>
        /// Contains the names of all of the parameters which are relevant to the current page.
        /// </summary>
        public List<string> ParamsNames
        {
            get { return _paramsNames; }
            set { _paramsNames = value; }
        }

        /// <summary>
        /// Contains the names of all of the properties which are relevant to the current page.
        /// </summary>
        public List<string> PropertyNames
        {
            get { return _propertyNames; }
            set { _propertyNames = value; }
        }


        /// <summary>
        /// Indicates whether one of the page parameters has failed to be updates on the drive.
        /// </summary>
        public bool HasFailedParam
        {
            get { return _hasFailedParam; }
            set
            {
                if (_hasFailedParam != value)
                {
                    _hasFailedParam = value;

                    UpdateSatatusBar();

                    RaisePropertyChanged("HasFailedParam");
                    RaisePropertyChanged("IconIndex");
                }
            }
        }

        /// <summary>
        /// Indicates whether one of the page properties is invalid.
        /// </summary>
        public bool HasInvalidParam
        {
            get { return _hasInvalidParam; }
            set
            {
                if (_hasInvalidParam != value)
                {
                    _hasInvalidParam = value;

                    UpdateSatatusBar();

                    RaisePropertyChanged("HasInvalidParam");
                    RaisePropertyChanged("IconIndex");
                }
            }
        }

        /// <summary>
        /// Collection of names of params which have failed to  updates on the drive.
        /// </summary>
        public HashSet<string> FailedParamsNames
        {
            get
            {
                if (ToolModel == null || _paramsNames == null)
                {
                    return new HashSet<string>();
                }

                // The result is a new set: the tool-wide failures limited to this page's names.
                // Changing it does not affect the tool model.
                var containFailed = new HashSet<string>(ToolModel.TargetParamsModel.FailedParamsNames.Keys);
                containFailed.IntersectWith(_paramsNames);

                return containFailed;
            }
        }

        public virtual HashSet<string> InvalidParamsNames
        {
            get
            {
                if (_propertyNames == null)
                {
                    return new HashSet<string>();
                }

                // Invalid entries are matched against PropertyNames, not ParamsNames.
                var containInvalid = new HashSet<string>(InvalidProperties.Keys);
                containInvalid.IntersectWith(_propertyNames);

                return containInvalid;
            }
        }

        public virtual Dictionary<string, string> InvalidProperties
        {
            get { return _invalidProperties; }
            set { _invalidProperties = value; }
        }


        /// <summary>
        /// Returns all of the pages whose are contained in the current page (if any).
        /// </summary>
        public List<IPageModel> Pages
        {
            get { return _pages; }
            set { _pages = value; }
        }

        public IList<IPageModel> EnabledPages
        {
            get
            {
                if (_pages != null)
                {
                    // Returns a new list of the enabled child pages. The result is null, not
                    // empty, when Pages is null.
                    var pages = _pages.Where(p => p.Enabled);

                    return pages.ToList();
                }

                return null;
            }
        }

        /// <summary>
        /// Indicates whether the current page model represents the current page AND all of its ancestor pages.
        /// </summary>
        public bool IsCurrentPage
        {
            get { return _isCurrentPage; }
            set
            {
                if (_isCurrentPage != value)
                {
                    // OnPageExit runs while the page still counts as current. OnPageEnter runs
                    // only after the flag and its notification are updated.
                    if (_isCurrentPage)
                    {
                        OnPageExit();
                    }

                    _isCurrentPage = value;

                    RaisePropertyChanged("IsCurrentPage");

                    if (_isCurrentPage)
                    {
                        OnPageEnter();
                        // This runs after OnPageEnter so the message reflects any failures from
                        // the apply done on entry. HasFailedParam only posts when its value
                        // actually changes.
                        UpdateSatatusBar();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the tool model of the tool of the current page.
        /// </summary>
        public ParametersToolModelWithPages ToolModel
        {
            get { return _toolModel; }
            set
            {
                if (!ReferenceEquals(_toolModel, value))
                {
                    // The field is assigned before the handlers are moved. The reference check
                    // keeps a repeated assignment from subscribing twice.
                    var oldValue = _toolModel;

                    _toolModel = value;

                    if (oldValue != null)
                    {
                        oldValue.ChangedParamUpdatedEvent -= ChangedParamUpdated;
                        oldValue.VisibleChanged -= OnVisibleChanged;
                        oldValue.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
                    }

                    if (_toolModel != null)
                    {
                        _toolModel.ChangedParamUpdatedEvent += ChangedParamUpdated;
                        _toolModel.VisibleChanged += OnVisibleChanged;
                        ToolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
                    }

                    RaisePropertyChanged("ToolModel");

                    // The old value is passed on so overrides can move their own subscriptions, as
                    // the base class does with ParameterAppliedEvent.
                    OnToolModelChange(oldValue);
                }
            }
        }

        /// <summary>
        /// The index of the page.
        /// </summary>
        public int ID
        {
            get { return _id; }
            set { _id = value; }
        }



        /// <summary>
        /// Posts the page status to the status bar.
        /// </summary>
        private void UpdateSatatusBar()
        {
            // ToolModel must be set before the failed or invalid flags change, since this
            // dereferences it. Messages are posted only for the current page of a docked tool.
            if (!ToolModel.IsFloating && IsCurrentPage)
            {

                if (HasFailedParam || HasInvalidParam)
                {
                    EASApplicationContext.Instance.StatusModel.PostDefaultMessage(StatusModel.StatusEnum.ERROR,
                                                                                  Resources.Invalid_Param_Error);
                }
                else
                {
                    EASApplicationContext.Instance.StatusModel.PostDefaultMessage(StatusModel.StatusEnum.INFO,
                                                                                  Headline + " Page");
                }
            }
        }

        protected virtual void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // Only single-axis targets are wired up; any other target type is ignored on both
            // sides.
            var oldTarget = eventArgs.OldTarget as SingleAxisTargetModel;
            var newTarget = eventArgs.NewTarget as SingleAxisTargetModel;

            if (oldTarget != null)
            {
                oldTarget.UpToDateParamsContainer.ParameterUpdatedEvent -= CheckParamUpdated;
                oldTarget.ResetCalledEvent -= ResetCalled;
            }
            if (newTarget != null)
            {
                newTarget.UpToDateParamsContainer.ParameterUpdatedEvent += CheckParamUpdated;
                newTarget.ResetCalledEvent += ResetCalled;
            }

  
        }

        private void CheckParamUpdated(object sender, ParameterChangedEventArgs args)
        {
            // Drive updates are ignored for names the user has pending in ChangedParams, and while
            // units are in progress. Accepted updates run through DispatchService.Invoke.
            if (!ToolModel.ChangedParams.Contains(args.Name, args.Index) && !ToolModel.SelectedDrive.UnitsInProgress)
            {
                DispatchService.Invoke(() => ParamUpdated(args));
            }
        }

        protected virtual void ResetCalled(object sender, EventArgs e)
        {

        }

        protected virtual void ParamUpdated(ParameterChangedEventArgs args)
        {
 
        }

        /// <summary>
        /// Sets the enable flag of the page model to the specified value.
        /// </summary>
        /// <param name="enabled">The enable flag.</param>
        public void SetEnabled(bool enabled)
        {
            // The RebuildTreeEvent raised by the Enabled setter is skipped here.
            _enabled = enabled;
        }

        /// <summary>
        /// Returns a value from the "best" source available.
        /// </summary>
        public bool GetBestParamValue(string fullName, out object val)
        {
            if (ToolModel == null)
            {
                val = null;
                return false;
            }
            return ToolModel.GetBestParamValue(fullName, out val);
        }

        /// <summary>
        /// Safely updates the specified parameter.
        /// Returns wether the update was successful.
        /// </summary>
        public bool SafelyUpdateParam(string paramName, int indx, object value)
        {
            if (ToolModel == null)
            {
                return false;
            }

            string fullName = paramName.ToUpper();
            if (indx >= 0)
            {
                // A negative index means a scalar parameter. For example, "gain" with index 2
                // becomes "GAIN[2]", and with index -1 it stays "GAIN".
                fullName = string.Format("{0}[{1}]", fullName, indx);
            }

            return SafelyUpdateParamByFullName(fullName, value);
        }

        /// <summary>
        /// Safely updates the specified parameter (by full name i.e. PARAM[0] ).
        /// Returns wether the update was successful.
        /// </summary>
        public bool SafelyUpdateParamByFullName(string paramName, object value)
        {
            // Names are compared case-sensitively, so paramName must match the casing stored in
            // ParamsNames. SafelyUpdateParam upper-cases its name, but this method does not.
            bool sendCommand = IsApplayToDrive && ParamsNames.Contains(paramName);

            bool res = ToolModel.SafelyUpdateParamByFullName(paramName, value, sendCommand);
            // Both flags are recomputed after every update, even when nothing is sent to the
            // drive.
            HasFailedParam = FailedParamsCount() > 0;
            HasInvalidParam = InvalidParamsCount() > 0;

            if (sendCommand)
            {
                OnApplyEnded();
            }

            return res;
        }

        /// <summary>
        /// Callback after the changed parameters are applied to the drive.
        /// Sends the changed idle pages parameter to the drive.
        /// </summary>
        public virtual void OnApplyEnded()
        {
            var selectedDrive = ToolModel.SelectedDrive;

            // Send the Idle command as last command
            object idleValue = null;
            if (selectedDrive != null &&
                ToolModel.ChangedParams.GetValueByFullName(ToolModel.IdlePagesParamName,
                                                           ref idleValue))
            {
                string failedParamName;
                // The idle mask is sent only after the page parameters, so the drive sees the page
                // leave idle after its values. On failure the entry stays in ChangedParams and the
                // next OnApplyEnded sends it again.
                if (!selectedDrive.SendParamCheckErr(ToolModel.IdlePagesParamName, idleValue, out failedParamName, false, 1000))
                {
                    log.Error(failedParamName);
                }
                else
                {
                    ToolModel.ChangedParams.RemoveByFullName(ToolModel.IdlePagesParamName, true);
                }
            }
        }

        /// <summary>
        /// Applies the changed parameters on the drive that are related to the current page.
        /// Returns a value indicating whether the operation was successful.
        /// </summary>
        public virtual bool ApplyChangedParams()
        {
            ToolModel.ParamChangingByTool = true;
            var target = ToolModel.SelectedTarget as SingleAxisTargetModel;
            // Earlier failures of this page are dropped first, so HasFailedParam below reflects
            // only this apply.
            ClearFailedParams();

            bool res = true;
            // If there is no connected single-axis target, nothing is sent and res stays true.
            // That clears HasFailedParam, but OnApplyEnded still runs.
            if (target != null && target.Connected)
            {
                // going over the parameters and sending them to the drive
                foreach (string curParamName in _paramsNames)
                {
                    object val = null;
                    // Only names with a pending value in ChangedParams are sent. The loop keeps
                    // going after a failure so every pending parameter is attempted.
                    if (ToolModel.ChangedParams.GetValueByFullName(curParamName, ref val) &&
                        !ToolModel.SendParamCheckErr(curParamName, val, false))
                    {
                        res = false;
                    }
                }
            }

            HasFailedParam = !res;
            OnApplyEnded();

            ToolModel.ParamChangingByTool = false;
            return res;
        }

        /// <summary>
        /// Reverts the page values to the original value according to the up to date param container.
        /// </summary>
        public void Revert()
        {
            ClearChangedParams();
            ClearFailedParams();

            object val = 0;
            if (ToolModel.SelectedDrive != null &&
                ToolModel.SelectedDrive.UpToDateParamsContainer.GetValueByFullName(ToolModel.IdlePagesParamName, ref val))
            {
                // The cast requires the container to hold a boxed int for the mask. Revert can
                // only move the page to idle; it never sets IsIdle to false.
                int idles = (int) val;
                if (!ModelUtils.GetBit(idles, ID))
                {
                    IsIdle = true;
                }
            }
        }

        /// <summary>
        /// Called when the tool model has changed.
        /// </summary>
        protected virtual void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            if (oldValue != null)
            {
                oldValue.ParameterAppliedEvent -= ParameterApplied;
            }

            if (ToolModel != null)
            {
                ToolModel.ParameterAppliedEvent += ParameterApplied;
            }
        }

        /// <summary>
        /// Handles the event when a parameter of axis drive had been sent to the drive.
        /// </summary>
        private void ParameterApplied(object sender, ParameterChangedEventArgs args)
        {
            // A page leaves idle when one of its own parameters is applied, unless the subclass
            // keeps it idle. Pages that apply to the drive do this only while they are the current
            // page.
            if (IsIdle && ParamsNames != null && ParamsNames.Contains(args.FullName) && !KeepIdleWhenParameterChanged)
            {
                if (!IsApplayToDrive || IsCurrentPage)
                {
                    IsIdle = false;
                }
            }
        }

        /// <summary>
        /// Callback for when the page is entered.
        /// (may not be selected...)
        /// </summary>
        public virtual void OnPageEnter()
        {
            if (IsApplayToDrive)
            {
                ApplyChangedParams();
            }
        }

        /// <summary>
        /// Callback for when the page is exited.
        /// </summary>
        public virtual void OnPageExit()
        {

        }

        /// <summary>
        /// Implementation of <see cref="INavigationPage.CanDeactivate"/>.
        /// </summary>
        public virtual bool CanDeactivate()
        {
            return true;
        }

        /// <summary>
        /// Implementation of <see cref="INavigationPage.Deactivate"/>.
        /// </summary>
        public virtual void Deactivate()
        {

        }

        /// <summary>
        /// Clears the changed parameters that are relevant to the page.
        /// </summary>
        public void ClearChangedParams()
        {
            if (ToolModel == null || _paramsNames == null)
            {
                return;
            }

            // remove the changed parameters values
            foreach (string curName in _paramsNames)
            {
                ToolModel.ChangedParams.RemoveByFullName(curName, false);
            }
        }

        /// <summary>
        /// Clears the failed parameters from the dictionary in the target params model.
        /// </summary>
        public void ClearFailedParams()
        {
            // When the tool-wide set is empty, this returns early and HasFailedParam is left as it
            // was. ToolModel must be non-null here.
            if (ToolModel.TargetParamsModel.FailedParamsNames.Count == 0 ||
                _paramsNames == null)
            {
                return;
            }

            foreach (string curParamName in _paramsNames)
            {
                ToolModel.TargetParamsModel.FailedParamsNames.Remove(curParamName);
            }

            HasFailedParam = false;
        }

        /// <summary>
        /// Handles the event when the visibility of the tool changed.
        /// </summary>
        private void OnVisibleChanged(object sender, EventArgs e)
        {
            // The flags are refreshed only for non-idle pages, and only when the tool is visible
            // and enabled.
            if (!IsIdle && _paramsNames != null &&
                ToolModel.Visible && ToolModel.IsEnabled)
            {
                HasFailedParam = FailedParamsCount() > 0;
                HasInvalidParam = InvalidParamsCount() > 0;
            }
        }

        /// <summary>
        /// Finds the number of parameters of this page that are invalid.
        /// </summary>
        public int InvalidParamsCount()
        {
            return InvalidParamsNames.Count;
        }



        /// <summary>
        /// Finds the number of parameters of this page that are failed.
        /// </summary>
        public int FailedParamsCount()
        {
            return FailedParamsNames.Count;
        }

        /// <summary>
        /// Updates the page when its source has changed.
        /// </summary>
        public virtual void UpdatePage(UpdateSource source)
        {
            // When the current page becomes visible again, its entry logic runs once more, which
            // may apply pending changes.
            if (source == UpdateSource.VisibilityChanged && IsCurrentPage)
            {
                OnPageEnter();
            }
        }

        /// <summary>
        /// Update the changed parameter in the model. 
        /// </summary>
        public virtual void ChangedParamUpdated(object sender, ParameterChangedEventArgs args)
        {
        }


        /// <summary>
        /// Finds the page model with the given name in the sub tree that starts from the current page model.
        /// </summary>
        public IPageModel GetPageModel(string name)
        {
            IPageModel child = null;
            // Pages must be non-null for the page this is called on; only each child's Pages is
            // checked before descending. The search is depth-first and returns the first match.
            // This page's own name is never compared.
            foreach (IPageModel curPageModel in Pages)
            {
                if (curPageModel.Name == name)
                {
                    return curPageModel;
                }

                if (curPageModel.Pages != null)
                {
                    child = curPageModel.GetPageModel(name);

                    if (child != null)
                    {
                        return child;
                    }
                }
            }
            return null;
        }
    
        /// <summary>
        /// Indicates whether the page may be left.
        /// </summary>
        public virtual bool CanLeavePage()
        {
            return true;
        }

        /// <summary>
        /// Block the change of changed params
        /// </summary>
        public void BlockParamsChange()
        {
            if (ToolModel != null)
            {
                ToolModel.ChangedParams.UpdateBlocked = true;
            }
        }

        /// <summary>
        /// Unblock the change of changed params
        /// </summary>
        public void UnblockParamsChange()
        {
            if (ToolModel != null)
            {
                ToolModel.ChangedParams.UpdateBlocked = false;
            }
        }

        /// <summary>
        /// Sends the parameter to the drive, even if up to date params contains the same value
        /// </summary>
        public void ForceUpdateParam(string fullName)
        {
            object value;
            if (ToolModel.GetBestParamValue(fullName, out value))
            {
                // Only names the drive's up-to-date container already holds are sent.
                if (!ToolModel.SelectedDrive.UpToDateParamsContainer.Contains(fullName))
                {
                    return;
                }

                // The stale failure entry is removed first, so the recomputed flag reflects only
                // this send.
                ToolModel.TargetParamsModel.FailedParamsNames.Remove(fullName);
                ToolModel.SendParamCheckErr(fullName, value, true);
                HasFailedParam = FailedParamsCount() > 0;
            }
        }

        public virtual void UnregisterToolModelEvents()
        {
            // This requires ToolModel and its SelectedDrive to be non-null. The drive handlers
            // were attached through the selected target when the selection changed.
            ToolModel.ChangedParamUpdatedEvent -= ChangedParamUpdated;
            ToolModel.VisibleChanged -= OnVisibleChanged;
            ToolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
            ToolModel.SelectedDrive.UpToDateParamsContainer.ParameterUpdatedEvent -= CheckParamUpdated;
            ToolModel.SelectedDrive.ResetCalledEvent -= ResetCalled;
            ToolModel.ParameterAppliedEvent -= ParameterApplied;
        }

        public virtual List<string> GetPageErrors(Dictionary<string, string> errorParamsNamesDic, HashSet<string> errorParamsNames)
        {
            var listErrors = new List<string>();

            foreach (var errorParamsName in errorParamsNames)
            {
                if (errorParamsNamesDic.ContainsKey(errorParamsName))
                {
                    // Entries have the form "NAME:  message", with two spaces. Names missing from
                    // the dictionary are skipped.
                    listErrors.Add(errorParamsName + ":  " + errorParamsNamesDic[errorParamsName]);
                }
            }

            return listErrors;
        }


        #region Private members.

        private static readonly ILog log = LogManager.GetLogger(typeof(ParametersPageModel));

        private bool _isSelected;

        private bool _isDirty;

        private string _headline;

        private List<string> _propertyNames;

        private bool _hasFailedParam;

        private bool _hasInvalidParam;

        private List<IPageModel> _pages;

        private bool _isCurrentPage;

        private ParametersToolModelWithPages _toolModel;

        private bool _enabled = true;

        /// <summary>
        /// Pages start out idle and enabled.
        /// </summary>
        private bool _isIdle = true;

        private bool _navigable = true;

        private List<string> _paramsNames = new List<string>();

        private Dictionary<string, string> _invalidProperties = new Dictionary<string, string>();

        private int _id = -1;

        #endregion // of Private members.

        #region Implementation of INPC

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }

        /// <summary>
        /// Raises PropertyChanged for the property that the expression reads, e.g. () => Model.
        /// </summary>
        public void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            RaisePropertyChanged(((System.Linq.Expressions.MemberExpression)property.Body).Member.Name);
        }

        public virtual bool CanApply
        {
            get { return false; }
        }

        #endregion
    }
}
