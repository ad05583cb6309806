/*
 * Tracks the configurator's pending parameter edits, the names of parameters that failed or are
 * invalid, and whether Apply and Revert are allowed. Assigning the failed or invalid maps or
 * either flag raises a matching event, so listeners can refresh. Replacing ChangedParams raises
 * nothing. Parameter-applied, failed and invalid notifications can also be raised directly through
 * the public On methods.
 */
using System;
using System.Collections.Generic;
using SyreLio.Tools.Model;
using SyreLio.Target.Model;
using Common.Logging;
namespace SyreLio.GmasConfigurator.ViewModel
{
    public class GmasConfiguratorParamsModel
    {
        public event EventHandler CanApplyChangedEvent;
        public event EventHandler CanRevertChangedEvent;
        public event ParameterUpdated ParameterAppliedEvent;
        public event EventHandler FailedParamsChangedEvent;
        public event EventHandler InvalidParamsChangedEvent;

        /// <summary>
        /// Starts as an empty container, so readers of ChangedParams get an empty container rather
        /// than null until something replaces it.
        /// </summary>
        private GMASParametersContainer _changedParams = new GMASParametersContainer();
        /// <summary>
        /// Both maps are protected, so subclasses can edit them in place; in-place edits raise no
        /// event, while the public OnFailedParamsChanged and OnInvalidParamsChanged can be called
        /// to notify.
        /// </summary>
        protected Dictionary<string, string> _failedParamsNames = new Dictionary<string, string>();
        protected Dictionary<string, string> _invalidParamsNames = new Dictionary<string, string>();

        private bool _canApply = false;
        private bool _canRevert = false;

        private Dictionary<string, List<string>> _pagesParamNames;

        #region ctor

        public GmasConfiguratorParamsModel()
        {
        }

        #endregion

        #region Properties

        public GMASParametersContainer ChangedParams
        {
            get { return _changedParams; }
            set { _changedParams = value; }
        }

        public Dictionary<string, string> FailedParamsNames
        {
            get
            {
                return _failedParamsNames;
            }
            set
            {
                _failedParamsNames = value;
                // The event fires on every assignment, even when the same instance or null is
                // assigned again.
                OnFailedParamsChanged();
            }
        }

        public Dictionary<string, string> InvalidParamsNames
        {
            get
            {
                return _invalidParamsNames;
            }
            set
            {
                _invalidParamsNames = value;
                OnInvalidParamsChanged();
            }
        }

        public Boolean CanApply
        {
            get { return _canApply; }
            set
            {
                // There is no equality check, so setting CanApply to its current value still
                // raises CanApplyChangedEvent.
                _canApply = value;
                OnCanApplyChanged();
            }
        }

        public Boolean CanRevert
        {
            get { return _canRevert; }
            set
            {
                _canRevert = value;
                OnCanRevertChanged();
            }
        }

        public Dictionary<string, List<string>> PagesParamNames
        {
            get { return _pagesParamNames; }
            private set { _pagesParamNames = value; }
        }       

        #endregion

        #region Events

        private void OnCanApplyChanged()
        {
            // With no subscribers the call does nothing.
            if (CanApplyChangedEvent != null)
            {
                CanApplyChangedEvent(this, EventArgs.Empty);
            }
        }

        private void OnCanRevertChanged()
        {
            if (CanRevertChangedEvent != null)
            {
                CanRevertChangedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Not triggered by any setter here; it wraps the name and value in
        /// ParameterChangedEventArgs for ParameterAppliedEvent subscribers.
        /// </summary>
        public void OnParameterApplied(string paramName, object value)
        {
            if (ParameterAppliedEvent != null)
            {
                ParameterAppliedEvent(this, new ParameterChangedEventArgs(paramName, value));
            }
        }

        public void OnFailedParamsChanged()
        {
            if (FailedParamsChangedEvent != null)
            {
                FailedParamsChangedEvent(this, EventArgs.Empty);
            }
        }
        
        public void OnInvalidParamsChanged()
        {
            if (InvalidParamsChangedEvent != null)
            {
                InvalidParamsChangedEvent(this, EventArgs.Empty);
            }
        }

        #endregion
    }
}
