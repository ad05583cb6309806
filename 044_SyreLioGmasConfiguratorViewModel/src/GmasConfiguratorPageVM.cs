/*
 * Serves as the WPF view model for one configurator page and forwards its parameter names, tool
 * model and state to a page model, which must be assigned before ToolModel, ParamNames or
 * ParamPropertyNames because their setters write through to it. UpdatePage is the refresh path: it
 * reads drive parameters through the command repository under a wait cursor, lets the model update
 * itself, then runs the connection hook. ApplyCommand writes parameters back the same way. Status
 * flags for dirty, failed and invalid parameters feed IconIndex, and each change raises
 * PropertyChanged so bound views can refresh the icon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using Common.Logging;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.WPF.TreeWithPages;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System.Windows.Input;
using SyreLio.Controller.Command;
using System.Windows;
using SyreLio.GmasConfigurator.ViewModel.Model;
using SyreLio.Core.Base.Threading;

namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// This is the ViewModel of each one of the pages of the GmasConfigurator tool.   
    /// </summary>
    public class GmasConfiguratorPageVM : NamedElement, INotifyPropertyChanged, IPageModel
    {
        private static readonly ILog Log = LogManager.GetLogger(typeof(GmasConfiguratorPageVM));
        private bool _navigable = true;
        private GmasConfiguratorPageModelID _id = GmasConfiguratorPageModelID.Unknown;

        #region Properties

        private GmasConfiguratorToolModel _toolModel;
        public GmasConfiguratorToolModel ToolModel
        {
            get
            {
                return this._toolModel;
            }

            set
            {
                // The setter dereferences _model, so assigning a tool model before Model is set
                // throws a NullReferenceException.
                this._toolModel = value;
                this._model.ToolModel = ToolModel;
                this.Model.ToolModel = ToolModel;
            }
        }
             

        public GmasConfiguratorPageModelID ID
        {
            get
            {
                return this._id;
            }

            set
            {
                this._id = value;
            }
        }

        /// <summary>
        /// Property of the Model View
        /// </summary>
        protected GmasConfiguratorPageModel _model;
        public GmasConfiguratorPageModel Model
        {
            get
            {
                return this._model;
            }
            set
            {
                // Reassigning the same instance is a no-op, so RegisterModelEvents runs once for
                // each distinct model. A null value would throw on the next line.
                if (this._model != value)
                {
                    this._model = value;
                    // The new model receives whatever tool model this page already holds, which
                    // may still be null.
                    this._model.ToolModel = this.ToolModel;
                    RegisterModelEvents();
                }
            }
        }

        /// <summary>
        /// list of properties to monitor for changes
        /// </summary>
        protected List<string> _propertyNames;
        public List<string> PropertyNames
        {
            get
            {
                return this._propertyNames;
            }
            set
            {
                this._propertyNames = value;
            }
        }


        /// <summary>
        /// list of parameters
        /// </summary>
        protected List<string> _paramNames;
        public List<string> ParamNames
        {
            get
            {
                return this._paramNames;
            }
            set
            {
                this._paramNames = value;
                // The page's Name is copied along with the list, so the model has both whenever
                // parameter names are assigned.
                this._model.Name = this.Name;
                this._model.ParamNames = this.ParamNames;
            }
        }

        /// <summary>
        /// Dictionary with parameters names as keys and their corresponding property names as values (used in case a parameter needs to match with propery with a different name)
        /// </summary>
        protected Dictionary<string, string> _paramPropertyNames;
        public Dictionary<string, string> ParamPropertyNames
        {
            get
            {
                return this._paramPropertyNames;
            }
            set
            {
                this._paramPropertyNames = value;
                this._model.ParamPropertyNames = this.ParamPropertyNames;
                // PropertyNames is rebuilt from the dictionary values in enumeration order, so it
                // always mirrors the mapping. For example, {"P1":"Speed","P2":"Speed"} gives
                // ["Speed","Speed"], because duplicates are kept. A null dictionary throws here,
                // after the model has already received it.
                this._propertyNames = new List<string>();
                foreach (KeyValuePair<string,string> pair in _paramPropertyNames)
                {
                    _propertyNames.Add(pair.Value);

                }
                this._model.PropertyNames = this._propertyNames;
            }
        }



        private string _headline;
        public string Headline
        {
            get
            {
                // The lookup key is built from Name: a page named "Axis" reads "Axis_Headline".
                // ResourceManager returns null for a missing key, so in that case the lookup is
                // repeated on every get instead of being cached.
                if (this._headline == null)
                {
                    this._headline = SyreLio.GmasConfigurator.ViewModel.Properties.Resources.ResourceManager.GetString(string.Format("{0}_Headline", Name));
                }
                return this._headline;
            }
        }

        /// <summary>
        /// Property of the Model View
        /// </summary>
        public bool Enabled
        {
            get
            {
                return this.Model.Enabled;
            }
            set
            {
                this.Model.Enabled = value;
            }
        }

        /// <summary>
        /// Property of the Model View
        /// </summary>
        public bool Navigable
        {
            get
            {
                return this._navigable;
            }
            set
            {
                this._navigable = value;
            }
        }

        private bool _isDirty;
        public bool IsDirty
        {
            get
            {
                return this._isDirty;
            }
            set
            {
                // Only a real change notifies the model and raises events. IconIndex is raised too
                // because its value depends on IsDirty.
                if (this._isDirty != value)
                {
                    this._isDirty = value;
                    this.Model.OnStatusChanged();
                    RaisePropertyChanged("IsDirty");
                    RaisePropertyChanged("IconIndex");
                }
            }
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get
            {
                return this._isSelected;
            }
            set
            {
                this._isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }

        private bool _isCurrentPage;
        public bool IsCurrentPage
        {
            get
            {
                return this._isCurrentPage;
            }

            set
            {
                // The order matters: the model leaves the old page before the flag flips and
                // enters the new page after it. Setting true calls only OnPageEnter, setting false
                // calls only OnPageExit, and setting the current value calls neither.
                if (this._isCurrentPage != value)
                {
                    if(this._isCurrentPage)
                    {
                        this.Model.OnPageExit();
                    }
                    this._isCurrentPage = value;
                    if (this._isCurrentPage)
                    {
                        this.Model.OnPageEnter();
                    }
                }
            }
        }

        private List<IPageModel> _pages;
        public List<IPageModel> Pages
        {
            get
            {
                return this._pages;
            }

            set
            {
                this._pages = value;
            }
        }

        public IList<IPageModel> EnabledPages
        {
            get
            {
                // Each get builds a new list from a filtered snapshot, so later edits to Pages do
                // not reach lists already returned. It returns null, not an empty list, when Pages
                // is unset.
                if (null != this._pages)
                {
                    IEnumerable<IPageModel> enabledPages =
                        from p in this._pages
                        where p.Enabled
                        select p;

                    return enabledPages.ToList();
                }

                return null;
            }
        }

        /// <summary>
        /// Get page model by name.
        /// </summary>
        public IPageModel GetPageModel(string name)
        {
            return this.Model.GetPageModel(name);
        }

        /// <summary>
        /// Can the page navigate to the next/prev page?
        /// </summary>
        /// <returns></returns>
        public bool CanLeavePage()
        {
            // Navigation away from the page is never blocked at this level.
            return true;
        }


        public Dictionary<string, string> InvalidProperties
        {
            get
            {
                return this.Model.InvalidProperties;
            }
            set
            {
                this.Model.InvalidProperties = value;
            }
        }

        public int InvalidParamsCount()
        {
            // This counts the model's InvalidParamsNames list, not the entries in
            // InvalidProperties.
            return this.Model.InvalidParamsNames.Count;
        }
        #endregion //properties

        #region Methods

        #region virtual methods
        /// <summary>
        /// Called from the Model setter each time a different model is assigned. Derived pages can
        /// override it to subscribe to model events.
        /// </summary>
        protected virtual void RegisterModelEvents()
        {
        }


        protected virtual void UnRegisterModelEvents()
        { }

        /// <summary>
        /// Pages report Axis unless a derived class overrides this.
        /// </summary>
        public virtual TypePageEnum TypePage()
        {
            return TypePageEnum.Axis;
        }
        /// <summary>
        /// apply command to every page type
        /// </summary>
        public void ApplyCommand()
        {
            ICommand command;
            // Group-unit pages use their own write command. Every other page uses the generic
            // parameter write, and both receive this page as the command parameter.
            if (this.ID == GmasConfiguratorPageModelID.GroupUnits)
            {
                 command = CommandRepository.Instance.GetCommand("GmasConfiguratorWriteGroupParametersCommand");
                 
            }
            else 
            {
                // The flag is cleared only when both the page and its model are the fast-reference
                // types; other pages skip this step.
                if (this is FastReferenceSettingPageVM && this.Model is FastReferenceSettingPageModel)
                {
                    ((this.Model as FastReferenceSettingPageModel)).IsUpdate = false;
                }
                command = CommandRepository.Instance.GetCommand("WriteParametersCommand");
             }

            // If the repository has no command under that name, nothing is written and no error is
            // raised.
            if (command != null)
            {
                command.Execute(this);
            }
        }

        public virtual void GetDriveData(UpdateSource source)
        {
            // Disabled pages never read from the drive, whatever the source.
            if (!this.Enabled)
            {
                return;
            }
            // Only target selection, target connection and revert trigger a read. Any other source
            // returns without touching the drive.
            switch (source)
            {
                case UpdateSource.SelectedTargetChanged:
                case UpdateSource.TargetConnection:
                case UpdateSource.RevertCalled:
                    break;

                default:
                    return;
            }
                        
            ICommand command = CommandRepository.Instance.
                    GetCommand("ReadParametersCommand");
            if (command != null)
            {
                command.Execute(this);
            }
        }

        public bool SafelyUpdateParamByFullName(string paramName, object value)
        {
             // Delegates to the tool model, so ToolModel must be set before this is called.
             bool paramUpdated = this.ToolModel.SafelyUpdateParamByFullName(paramName, value); 
             return paramUpdated;
        }

        /// <summary>
        /// check whether the slected axis is connected or not
        /// </summary>
        public bool IsConnected
        {
            get
            {
                // Returns false, rather than throwing, when either the tool model or its selected
                // target is missing.
                return ToolModel != null && ToolModel.SelectedTarget != null && ToolModel.SelectedTarget.Connected;
            }
        }

        /// <summary>
        /// key = parameter name. 
        /// value = property name.
        /// </summary>
        private Dictionary<string, string> _propertyNamesList;
        private Dictionary<string, string> PropertyNamesList
        {
            get
            {
                return _propertyNamesList;
            }
            set
            {
                _propertyNamesList = value;
            }
        }

        public int IconIndex
        {
            get
            {
                int status;
                // Failures and invalid values take precedence over unsaved edits: a page that is
                // both dirty and invalid shows 1, dirty alone shows 3, and a clean page shows 2.
                if (HasFailedParam || HasInvalidParam)
                {
                    status = 1;
                }
                else if (IsDirty)
                {
                    status = 3;
                }
                else
                {
                    status = 2;
                }
                return status;
            }
        }

        private bool _hasFailedParam;
        public bool HasFailedParam
        {
            get
            {
                return _hasFailedParam;
            }
            private set
            {
                // Notifications fire on every assignment, even when the value is unchanged, and
                // include IconIndex because the icon depends on this flag.
                _hasFailedParam = value;
                RaisePropertyChanged("HasFailedParam");
                RaisePropertyChanged("IconIndex");
            }
        }

        private bool _hasInvalidParam;
        public bool HasInvalidParam
        {
            get
            {
                return _hasInvalidParam;
            }
            private set
            {
                // As with HasFailedParam, every set raises both this property and IconIndex.
                _hasInvalidParam = value;
                RaisePropertyChanged("HasInvalidParam");
                RaisePropertyChanged("IconIndex");
            }
        }

        #endregion

        public bool ApplyChangedParams()
        {
            // The result is always true: it does not reflect whether a write command was found or
            // succeeded.
            ApplyCommand();
            return true;
        }

        /// <summary>
        /// Update the values of this page accroding to recevied Data from Host.
        /// Updates the model according to update of model data.
        /// </summary>
        /// <param name="source"></param>
        public void UpdatePage(UpdateSource source)
        {
            // IsConnected is re-announced only on the page currently shown.
            if (this.Model.IsCurrentPage)
            {
                this.Model.OnPropertyChanged("IsConnected");
            }
            // The model sees this flag set for the duration of the drive read only. The finally
            // block clears it even if the read throws, so later edits are not mistaken for
            // configurator-driven ones.
            this.Model.ParamChangingByGmasConfigurator = true;
            try
            {
                // No read happens while the tool model is missing or hidden, but the model's own
                // UpdatePage below still runs.
                if (ToolModel != null && ToolModel.Visible)
                {
                    WaitGetDriveData(source);
                }
            }
            finally
            {
                this.Model.ParamChangingByGmasConfigurator = false;
            }

            this.Model.UpdatePage(source);




            // The connection hook runs after the model update and only for these two sources, not
            // for revert.
            if (source == UpdateSource.TargetConnection || source == UpdateSource.SelectedTargetChanged)
            {
                this.OnConnectedChanged();
            }
        }

        /// <summary>
        /// This hook is empty by default; derived pages can override it to react to connection or
        /// target changes.
        /// </summary>
        protected virtual void OnConnectedChanged()
        {
           
        }


        delegate void WaitGetDriveDataDelegate(UpdateSource source);

        void WaitGetDriveData(UpdateSource source)
        {
            Action action = delegate()
            {
                // Mouse.OverrideCursor applies to the whole WPF application, not just this page.
                Mouse.OverrideCursor = Cursors.Wait;
                try
                {
                    GetDriveData(source);
                }
                finally
                {
                    Mouse.OverrideCursor = null;
                }
            };
            // DispatchService.Invoke runs the read on the UI thread and blocks the caller until it
            // finishes. The wait cursor is therefore shown for exactly the length of the read, and
            // the finally block restores it even on failure.
            DispatchService.Invoke(action);
        }
        protected virtual void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // The as casts ignore targets that are not single-axis models, so switching to or from
            // another kind of target changes only the side that matches.
            SingleAxisTargetModel oldTarget = eventArgs.OldTarget as SingleAxisTargetModel;
            SingleAxisTargetModel newTarget = eventArgs.NewTarget as SingleAxisTargetModel;
            if (oldTarget != null)
            {
                // Detaching from the old target before attaching to the new one stops parameter
                // updates and resets from a deselected target reaching this page.
                oldTarget.UpToDateParamsContainer.ParameterUpdatedEvent -= ParamUpdated;
                oldTarget.ResetCalledEvent -= ResetCalled;
            }
            if (newTarget != null)
            {
                newTarget.UpToDateParamsContainer.ParameterUpdatedEvent += ParamUpdated;
                newTarget.ResetCalledEvent += ResetCalled;
            }
        }

        /// <summary>
        /// Overridable handler that receives the selected target's reset event. It does nothing
        /// here.
        /// </summary>
        protected virtual void ResetCalled(object sender, EventArgs e)
        {
            
        }

        /// <summary>
        /// Overridable handler that receives parameter updates from the selected target's
        /// up-to-date container. It is empty here.
        /// </summary>
        protected virtual void ParamUpdated(object sender, ParameterChangedEventArgs args)
        {

        }


        public void FailedParamsChangedEvent(object sender, EventArgs e)
        {
            // The flag is recomputed from the model's list instead of being toggled, so it stays
            // correct however many events arrive. Its setter then updates the icon.
            this.HasFailedParam = this.Model.FailedParamsNames.Count > 0;
        }

        public void InvalidParamsEvent(object sender, EventArgs e)
        {
            // Like the failed-parameter handler, this derives the flag from whether the model's
            // invalid list is non-empty.
            this.HasInvalidParam = this.Model.InvalidParamsNames.Count > 0;
        }

        #endregion //methods

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;
        public void RaisePropertyChanged(string name)
        {
            // The null check covers the case where no view has subscribed yet.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
        #endregion
    }
}
