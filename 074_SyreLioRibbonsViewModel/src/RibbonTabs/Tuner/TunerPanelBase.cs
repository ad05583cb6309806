/*
 * Keeps IsEnabled in step with a TunerToolModel and its selected drive: the panel is enabled only
 * when the tool model is enabled and the selected drive, if there is one, is not tuning. Assigning
 * ToolModel moves the event subscriptions from the previous model to the new one. When the
 * selected target changes, the drive's PropertyChanged handler moves from the old target to the
 * new drive. Derived panels can override Name, IsVisibility and the page-change hook, and the
 * setters of IsVisibility and IsEnabled raise PropertyChanged for bindings.
 */
using SyreLio.Target.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Tuner.Model;
using System.ComponentModel;
using SyreLio.Target.Model.TargetDevices;

namespace SyreLio.Ribbons.ViewModel.RibbonTabs.Tuner
{
    /// <summary>
    /// Provides a base functionality for tuner panels
    /// </summary>
    public class TunerPanelBase : INotifyPropertyChanged
    {
        private bool _isVisibility;
        private IList<string> _myPageIDs;
        private TunerToolModel _toolModel;
        private bool _isEnabled;

        /// <summary>
        /// Gets or sets the item visibility
        /// </summary>
        public virtual bool IsVisibility
        {
            get { return _isVisibility; }
            set
            {
                _isVisibility = value;
                OnPropertyChanged("IsVisibility");
            }
        }

        /// <summary>
        /// Get the panel name
        /// </summary>
        public virtual string Name
        {
            // The base panel has no name, so derived panels override this to supply one.
            get { return string.Empty; }
        }

        /// <summary>
        /// List of page idites which are available on that ribbon, another pages will be hidden
        /// </summary>
        public IList<string> MyPageIDs
        {
            get { return _myPageIDs; }
            set { _myPageIDs = value; }
        }


        /// <summary>
        /// Gets or sets the tuner tool model
        /// </summary>
        public TunerToolModel ToolModel
        {
            get { return _toolModel; }
            set
            {
                // The old model is detached before being replaced, so it no longer calls this
                // panel's handlers after the switch.
                if (_toolModel != null)
                {
                    UnsubscribeToolModelEvents();
                }

                _toolModel = value;

                // Null is accepted and leaves the panel with no subscriptions. IsEnabled is not
                // recalculated here; it changes only when one of the subscribed events fires.
                if (_toolModel != null)
                {
                    SubscribeToolModelEvents();
                }
            }
        }

        /// <summary>
        /// Gets or sets the is enabled
        /// </summary>
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                _isEnabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        /// <summary>
        /// Subscribes to tool model events
        /// </summary>
        protected virtual void SubscribeToolModelEvents()
        {
            _toolModel.CurrentPageChangeEvent += toolModel_CurrentPageChanged;
            ToolModel.VisibleChanged += ToolModel_VisibleChanged;
            ToolModel.SelectedTargetChanged += ToolModel_SelectedTargetChanged;
            // Only a drive that is selected right now is hooked here; drives selected later are
            // hooked in ToolModel_SelectedTargetChanged.
            if (ToolModel.SelectedDrive != null)
            {
                ToolModel.SelectedDrive.PropertyChanged += SelectedTarget_PropertyChanged;
            }
        }

        /// <summary>
        /// Unsubscribes from tool model events
        /// </summary>
        protected virtual void UnsubscribeToolModelEvents()
        {
            _toolModel.CurrentPageChangeEvent -= toolModel_CurrentPageChanged;
            ToolModel.VisibleChanged -= ToolModel_VisibleChanged;
            ToolModel.SelectedTargetChanged -= ToolModel_SelectedTargetChanged;
            if (ToolModel.SelectedDrive != null)
            {
                ToolModel.SelectedDrive.PropertyChanged -= SelectedTarget_PropertyChanged;
            }
        }

        /// <summary>
        /// A change in the tool model's visibility recalculates IsEnabled, not IsVisibility.
        /// </summary>
        private void ToolModel_VisibleChanged(object sender, EventArgs e)
        {
            SetIsEnabled();
        }

        protected virtual void ToolModel_SelectedTargetChanged(object sender, TargetSelectionEventArgs eventArgs)
        {
            // The old target is detached only when it is a SingleAxisTargetModel. Any other type
            // fails the cast to null and is skipped.
            if (eventArgs != null && eventArgs.OldTarget != null)
            {
                var oldTarget = eventArgs.OldTarget as SingleAxisTargetModel;
                if (oldTarget != null)
                {
                    oldTarget.PropertyChanged -= SelectedTarget_PropertyChanged;
                }
            }
            // Attaches to the newly selected drive and then recalculates, so the state reflects
            // the new drive at once.
            if (ToolModel.SelectedDrive != null)
            {
                ToolModel.SelectedDrive.PropertyChanged += SelectedTarget_PropertyChanged;
            }
            SetIsEnabled();
        }

        private void SelectedTarget_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only TuningInProgress affects the enabled state, so every other property name is
            // ignored.
            switch (e.PropertyName)
            {
                case "TuningInProgress":
                    SetIsEnabled();
                    break;
            }
        }

        private void SetIsEnabled()
        {
            // For example, with the tool enabled and the drive tuning the result is false; with
            // the tool enabled and no drive it is true; with the tool disabled it is false
            // whatever the drive is doing.
            IsEnabled = ToolModel.IsEnabled && (ToolModel.SelectedDrive == null || !ToolModel.SelectedDrive.TuningInProgress);
        }

        /// <summary>
        /// This is an empty hook that derived panels override to react to page changes.
        /// </summary>
        protected virtual void toolModel_CurrentPageChanged(object sender, EventArgs args)
        {
        }

        #region INotifyPropertyChanged Members

        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        ///<summary>
        /// Raises the PropertyChanged event.
        ///</summary>
        ///<param name="propertyName"></param>
        public void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local means a handler removed between the null check and
            // the call cannot cause a null dereference.
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(propertyName));
        }

        #endregion
    }
}
