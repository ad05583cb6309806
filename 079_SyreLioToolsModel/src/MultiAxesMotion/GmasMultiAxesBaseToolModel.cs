/*
 * Keeps two lists in step for a multi-axis view of a GMAS controller: AxesList holds the
 * controller's ds402 axes and groups behind a shared "None" placeholder, and DesignList holds the
 * shown axis models, each pointing at one AxesList entry. AddTargetNames rebuilds AxesList from
 * the connected controller and assigns entries in order, while SetMaestroInfoFromWS fills it from
 * supplied lists. AddAxisToList and SetParameters wire each axis model's events to handlers here,
 * and axisMotionToolModel_RemovedEvent unwires them. Powering a group runs on its own thread, and
 * group status or Operational communication events refresh the shown axis models.
 */
#region Using directives

using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using SyreLio.Communication.Base;
using SyreLio.Core.Base.Prism;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.ToolSettings;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model.Properties;
using Microsoft.Practices.Prism.Events;
#endregion

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    /// <summary>
    /// Base model for GMAS devices.
    /// </summary>
    public abstract class GmasMultiAxesBaseToolModel : MultiAxesMotionBaseToolModel
    {
        #region Events

        /// <summary>
        /// Occurs when DesignList collection changed
        /// </summary>
        public event EventHandler DesignListCollectionChanged;

        /// <summary>
        /// Occurs when Set Default Axes
        /// </summary>
        public event EventHandler SetDefaultAxesEvent;

        /// <summary>
        /// Occurs when Targets Names Changed
        /// </summary>
        public event EventHandler TargetsNamesChanged;
        #endregion

        #region Event's Handlers

        /// <summary>
        /// axis_s the group status change event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="GmasAxisMotionBaseToolModel"/> instance containing the event data.</param>
        void axis_GroupStatusChangeEvent(object sender, EventArgs e)
        {
            // Only a GMASGroupTargetModel sender is handled; any other sender, or none, is
            // ignored.
            var selectedGroup = sender as GMASGroupTargetModel;

            if (selectedGroup == null)
            {
                return;
            }

            // Collects the shown GMAS axis models whose selected target matches an axis of the
            // group by name, ignoring case; an axis shown in several columns is added once for
            // each column.
            var selectedGroupInDesignList = new List<GmasAxisMotionBaseToolModel>();

            // searching each axis of group in DesignList
            foreach (var axis in selectedGroup.Axes.Values)
            {
                foreach (var item in DesignList)
                {
                    if (item.SelectedTarget != null && string.Compare(item.SelectedTarget.Name, axis.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                    {
                        var axesMotion = item as GmasAxisMotionBaseToolModel;
                        if (axesMotion != null)
                        {
                            selectedGroupInDesignList.Add(axesMotion);
                        }
                    }
                }
            }

            // Any group status change ends the power-group indication on the group's shown axes,
            // which PowerGroup sets while it powers an axis.
            selectedGroupInDesignList.ForEach(a => a.IsPowerGroup = false);

            // The group state is compared as a whole value, not as bits: only a state exactly
            // equal to GroupDisabledState or GroupErrorStopState counts as not enabled, and every
            // other value counts as enabled.
            var enable = (int)selectedGroup.CurrentStatus.GroupState != GroupDisabledState &&
                         (int)selectedGroup.CurrentStatus.GroupState != GroupErrorStopState;
            // For a group that is not enabled, each matched model clears IsEnableInGroup, status
            // models directly and tool models through their StatusToolModel.
            if (!enable)
            {
                foreach (var item in selectedGroupInDesignList)
                {
                    var model = item as GmasAxisStatusModel;
                    if (model != null)
                    {
                        model.IsEnableInGroup = false;
                    }

                    var toolModel = item as GmasAxisMotionToolModel;
                    if (toolModel != null)
                    {
                        toolModel.StatusToolModel.IsEnableInGroup = false;
                    }
                }
            }
            
            // In an enabled group every matched axis shows EnableInGroup; otherwise
            // AxisGroupStatus falls back to the axis's own state, and AxisStatus values other than
            // the three listed leave it unchanged.
            foreach (var item in selectedGroupInDesignList)
            {
                // if group enabled disable others axes(note: maestro sets axes as disables if group is disabled).
                if (enable)
                {
                    item.AxisGroupStatus = AxisGroupState.EnableInGroup;
                }
                else
                {
                    // if group disable enabled axis get back original status
                    // else group disable disabled axis get disabled state 
                    switch (item.AxisStatus)
                    {
                        case AxisState.Disabled:
                            item.AxisGroupStatus = AxisGroupState.Disabled;
                            break;

                        case AxisState.Disconnected:
                            item.AxisGroupStatus = AxisGroupState.Disconnected;
                            break;

                        case AxisState.Enable:
                            item.AxisGroupStatus = AxisGroupState.Enable;
                            break;
                    }
                }
            }

            // Refreshes every shown GMAS axis model, not only the group's. Status models refresh
            // themselves, and all other GMAS axis models are treated as tool models and refresh
            // through StatusToolModel.
            for (var i = 0; i < DesignList.Count; i++)
            {
                if (DesignList[i] is GmasAxisMotionBaseToolModel)
                {
                    var item = DesignList[i] as GmasAxisMotionBaseToolModel;

                    if (item is GmasAxisStatusModel)
                    {
                        (item as GmasAxisStatusModel).RefreshParametersOnce();
                    }
                    else
                    {
                        (item as GmasAxisMotionToolModel).StatusToolModel.RefreshParametersOnce();
                    }
                }
            }
        }
        #endregion

        #region Fields

        /// <summary>
        /// Group state value of a disabled group
        /// </summary>
        private const int GroupDisabledState = 65536;

        /// <summary>
        /// Group state value of a group stopped on error
        /// </summary>
        private const int GroupErrorStopState = 16384;

        /// <summary>
        /// Axis status bit of a disabled axis
        /// </summary>
        private const uint AxisDisabledMask = 512u;

        /// <summary>
        /// Axis status bit of an axis stopped on error
        /// </summary>
        private const uint AxisErrorStopMask = 1024u;

        /// <summary>
        /// The none target
        /// </summary>
        private GMASNetworkTargetModel _noneTarget;

        /// <summary>
        /// The is change (check loop)
        /// </summary>
        public bool IsChange = false;

        /// <summary>
        /// The is in connecting
        /// </summary>
        public bool IsInConnecting = false;
        
        /// <summary>
        /// Cached tool settings, resolved lazily by the SettingsModel getter.
        /// </summary>
        private GamsAxesMotionToolSettingsModel _settingsModel;

        /// <summary>
        /// Backs ShowTorque.
        /// </summary>
        private bool _showTorque;
        #endregion

        #region C'tor
        /// <summary>
        /// Initializes a new instance of the <see cref="GmasMultiAxesBaseToolModel"/> class.
        /// </summary>
        public GmasMultiAxesBaseToolModel()
        {
            // Every add, remove, move or reset in DesignList raises DesignListCollectionChanged
            // through this handler.
            DesignList.CollectionChanged += DesignList_CollectionChanged;
            // One placeholder instance named "None", with id -1 and axis handle -1, is put at
            // index 0 of each list ClearAxesList builds, so AxesList[0] stands for no axis
            // selected.
            _noneTarget = new GMASNetworkTargetModel("None", -1);
            _noneTarget.SetAxisHandle(-1);
        }
        #endregion

        #region Properties

        /// <summary>
        /// Gets the settings model.
        /// </summary>
        /// <value>
        /// The settings model.
        /// </value>
        public override ToolSettingsModel SettingsModel
        {
            get
            {
                // The settings are looked up on first use in the current settings model under this
                // tool's ID; an entry of another type counts as missing.
                if (_settingsModel == null)
                {
                    var settingsModel = EASApplicationContext.Instance.CurrentSettingsModel;
                    
                    if (settingsModel.ToolSettings.ContainsKey(ID))
                    {
                        _settingsModel = settingsModel.ToolSettings[ID] as GamsAxesMotionToolSettingsModel;
                    }

                    // A missing or mismatched entry is replaced by new settings whose folders are
                    // reset from the user file settings. The new object is stored under ID, so
                    // later lookups find it.
                    if (_settingsModel == null)
                    {
                        _settingsModel = new GamsAxesMotionToolSettingsModel();
                        _settingsModel.ResetFolders(settingsModel.UserFilesSettings);
                        settingsModel.ToolSettings[ID] = _settingsModel;
                    }
                }
                
                return _settingsModel;
            }
            set
            {
                // Only a GamsAxesMotionToolSettingsModel is kept; any other value stores null, so
                // the next get looks up or creates the settings again.
                _settingsModel = value as GamsAxesMotionToolSettingsModel;
            }
        }

        /// <summary>
        /// Gets or sets the show torque.
        /// </summary>
        /// <value>
        /// The show torque.
        /// </value>
        public bool ShowTorque
        {
            get
            {
                return _showTorque;
            }

            set
            {
                // PropertyChanged is raised only when the value actually changes.
                if (_showTorque != value)
                {
                    _showTorque = value;
                    OnPropertyChanged("ShowTorque");
                }
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the selected axis changed event of an axis model.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public abstract void axisModel_SelectedAxisChanged(object sender, EventArgs e);

        /// <summary>
        /// Clears the axes list.
        /// </summary>
        protected void ClearAxesList()
        {
            // Assigns a new list rather than clearing the old one, so anyone still holding the old
            // collection keeps its entries; the new list holds only the None placeholder.
            AxesList = new ObservableCollectionEx<TargetModel>
                {
                    _noneTarget
                };
        }

        /// <summary>
        /// Called when [selected target changed].
        /// </summary>
        /// <param name="e">The <see cref="TargetSelectionEventArgs"/> instance containing the event data.</param>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            // IsChange is true only while AddTargetNames runs, marking the target assignments it
            // makes as coming from this rebuild; the base handler runs after the rebuild finishes.
            IsChange = true;
            AddTargetNames();
            IsChange = false;
            base.OnSelectedTargetChanged(e);
        }

        /// <summary>
        /// Raises the <see cref="E:ActiveChanged"/> event.
        /// </summary>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        protected override void OnActiveChanged(EventArgs e)
        {
            base.OnActiveChanged(e);

            // Communication events are subscribed while the tool is active and unsubscribed when
            // it becomes inactive, so an inactive tool does no refresh work.
            if (Active)
            {
                Messenger.Instance.GetEvent<CommunicationEvent>().Subscribe(GmasMultiAxesBaseToolModel_CommunicationEvent);
            }
            else
            {
                Messenger.Instance.GetEvent<CommunicationEvent>().Unsubscribe(GmasMultiAxesBaseToolModel_CommunicationEvent);
            }
        }

        /// <summary>
        /// Instances the recived on CommunicationEvent
        /// </summary>
        /// <param name="data">The <see cref="CommunicationEventData"/> instance containing the event data.</param>
        private void GmasMultiAxesBaseToolModel_CommunicationEvent(CommunicationEventData data)
        {
            // Only an Operational event from the currently selected controller triggers a refresh.
            // Status models refresh directly, and tool models refresh through their StatusToolModel.
            if (data.TargetModel != null && data.TargetModel == SelectedTarget && data.CommunicationEventType == CommunicationEventType.Operational)
            {
                foreach (var item in DesignList)
                {
                    var statusModel = item as GmasAxisStatusModel;
                    if (statusModel != null)
                    {
                        statusModel.RefreshParametersOnce();
                        // continue keeps a status model from also being tested as a tool model.
                        continue;
                    }

                    var toolModel = item as GmasAxisMotionToolModel;
                    if (toolModel != null)
                    {
                        toolModel.StatusToolModel.RefreshParametersOnce();
                    }
                }
            }
        }

        /// <summary>
        /// Raises the design list collection changed.
        /// </summary>
        public void RaiseDesignListCollectionChanged()
        {
            // The sender passed to subscribers is the selected target, not this model, and the
            // event args are null; nothing is raised when there are no subscribers.
            if (DesignListCollectionChanged != null)
            {
                DesignListCollectionChanged(SelectedTarget, null);
            }
        }

        /// <summary>
        /// Raises the set default axes event.
        /// </summary>
        public void RaiseSetDefaultAxesEvent()
        {
            if (SetDefaultAxesEvent != null)
            {
                // Here the sender is this model, with null event args.
                SetDefaultAxesEvent(this, null);
            }
        }

        /// <summary>
        /// Raises the targets names changed.
        /// </summary>
        public void RaiseTargetsNamesChanged(MaestroTargetModel maestroTarget)
        {
            // The sender is the controller passed in, with null args, the same shape
            // AddTargetNames uses when it raises the event directly.
            if (this.TargetsNamesChanged != null)
            {
                this.TargetsNamesChanged(maestroTarget, null);
            }
        }

        /// <summary>
        /// Adds the axis to list.
        /// </summary>
        /// <param name="axisMotion">The axis motion.</param>
        /// <param name="target">The target.</param>
        /// <param name="reconfigBulkRead">if set to <c>true</c> [reconfig bulk read].</param>
        public override void AddAxisToList(AxisMotionBaseToolModel axisMotion, TargetModel target = null, bool reconfigBulkRead = true)
        {
            (axisMotion as GmasAxisMotionBaseToolModel).SelectedAxisTypeChangedEvent += axisModel_SelectedAxisTypeChangedEvent;

            // With a selected target, the axis is bound to it as a Maestro controller, which is
            // null when the target is of another type. With no selected target, AxesList is reset
            // to the None placeholder before the base class adds the axis.
            if (SelectedTarget != null)
            {
                (axisMotion as GmasAxisMotionBaseToolModel).GmasTarget = SelectedTarget as MaestroTargetModel;
            }
            else
            {
                ClearAxesList();
            }
           
            // The base implementation receives the same target and bulk-read flag.
            base.AddAxisToList(axisMotion, target, reconfigBulkRead);
        }

        /// <summary>
        /// Sets the parameters.
        /// </summary>
        /// <param name="axisMotion">The axis motion.</param>
        public override void SetParameters(AxisMotionBaseToolModel axisMotion)
        {
            // A non-GMAS axis model returns before the base runs, so it gets neither the base
            // parameters nor the event wiring.
            var axis = axisMotion as GmasAxisMotionBaseToolModel;
            if (axis == null)
            {
                return;
            }

            base.SetParameters(axisMotion);

            // Group-status changes are taken from the status tool model for full tool models and
            // from the model itself otherwise; axisMotionToolModel_RemovedEvent detaches the same
            // handlers along the same branches.
            axis.PowerGroupEvent += axisModel_PowerGroupEvent;

            if (axis is GmasAxisMotionToolModel)
            {
                (axis as GmasAxisMotionToolModel).StatusToolModel.GroupStatusChangeEvent += axis_GroupStatusChangeEvent;
            }
            else
            {
                axis.GroupStatusChangeEvent += axis_GroupStatusChangeEvent;
            }

            axis.SelectedAxisChanged += axisModel_SelectedAxisChanged;
        }

        /// <summary>
        /// Gmas the multi axes base tool model_ axes list changed.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Reviewed. Suppression is OK here.")]
        protected void AddTargetNames()
        {
            // maestroTarget is null when there is no selected target or it is not a
            // MaestroTargetModel. TargetsNamesChanged is raised before the rebuild and again at
            // the end.
            var maestroTarget = SelectedTarget as MaestroTargetModel;
            if (TargetsNamesChanged != null)
            {
                TargetsNamesChanged(maestroTarget, null);
            }

            // Every shown axis model is pointed at the current controller, even when the lists
            // below are not rebuilt.
            DesignList.ToList().ForEach(a => (a as GmasAxisMotionBaseToolModel).GmasTarget = maestroTarget);
            // AxesList is rebuilt only for a controller that is connected and in operational mode;
            // otherwise the current AxesList is kept.
            if (SelectedTarget is MaestroTargetModel && (SelectedTarget as MaestroTargetModel).Connected
                                                     && (SelectedTarget as MaestroTargetModel).IsOperationalMode)
            {
                // All shown axes are first reset to the None placeholder, so none keeps an entry
                // from the old list.
                ClearAxesList();
                DesignList.ToList()
                          .ForEach(a => { a.SelectedTarget = AxesList[0]; });

                // Axes are added sorted by name, and only those whose device type is ds402. Each
                // is tagged with the controller name, which the ownership check below relies on.
                if (maestroTarget.Axes != null)
                {
                    foreach (var item in maestroTarget.Axes.OrderBy(x => x.Name))
                    {
                        item.ParentGMASName = maestroTarget.Name;
                        var networkTarget = (GMASNetworkTargetModel)item;
                        if (networkTarget.DeviceType == DeviceTypeEnum.ds402)
                        {
                            AxesList.Add(networkTarget);
                        }
                    }
                }

                // Groups follow the axes, sorted by name, and every group is added.
                if (maestroTarget.Groups != null)
                {
                    foreach (var item in maestroTarget.Groups.OrderBy(x => x.Name))
                    {
                        item.ParentGMASName = maestroTarget.Name;
                        AxesList.Add(item);
                    }
                }
            }

            // Targets are assigned automatically only when every entry other than None belongs to
            // this controller. A single foreign entry returns at once, which skips the assignment,
            // the bulk-read flag and the closing event.
            if (maestroTarget != null)
            {
                foreach (var item in AxesList)
                {
                    if (item.Name != Resources.NoneName && item.ParentGMASName != maestroTarget.Name)
                    {
                        return;
                    }
                }

                // j starts at 1 to skip None, and the shown axes take entries in order until
                // either list runs out. For example, with three shown axes and an AxesList of
                // None, A1 and A2, the axes get A1 and A2, and the third keeps its current target.
                var j = 1;
                for (var i = 0; i < DesignList.Count; i++)
                {
                    if (j >= AxesList.Count)
                    {
                        break;
                    }

                    DesignList[i].SelectedTarget = AxesList[j++];
                }

                // The targets were reassigned, so the controller's bulk read has to be configured
                // again.
                maestroTarget.IsBulkReadNeedBeConfigured = true;
            }

            if (TargetsNamesChanged != null)
            {
                TargetsNamesChanged(maestroTarget, null);
            }
        }
        #endregion
        #region Visible Tool Changed
        /// <summary>
        /// Visibles the tool chagned.
        /// </summary>
        public void VisibleToolChagned()
        {
                // Runs the same rebuild as a target change, with IsChange set around it, but does
                // not call the base target-change handler.
                IsChange = true;
                AddTargetNames();
                IsChange = false;
        }
        #endregion

        /// <summary>
        /// Sets the maestro info from WS.
        /// </summary>
        /// <param name="targetList">The target list.</param>
        /// <param name="groups">The groups.</param>
        /// <param name="isWhileSelectedTargetChanged">if set to <c>true</c> [is while selected target changed].</param>
        /// <returns>is Conntected</returns>
        public bool SetMaestroInfoFromWS(List<TargetModel> targetList, List<TargetModel> groups, bool isWhileSelectedTargetChanged)
        {
            // Starts from a list holding only None and points every shown axis at it, so the lists
            // are rebuilt from the supplied lists rather than from the controller.
            ClearAxesList();
            DesignList.ToList().ForEach(a => { a.SelectedTarget = AxesList[0]; });

            // Bulk read is flagged for reconfiguration even when targetList is null and false is
            // returned.
            var targetWithBulkRead = SelectedTarget as IBulkReadClient;
            if (targetWithBulkRead != null)
            {
                targetWithBulkRead.IsBulkReadNeedBeConfigured = true;
            }

            if (targetList == null)
            {
                return false;
            }

            // Entries are sorted by name, and those that are GMASNetworkTargetModel get axis
            // handle -1. Each is tagged with the selected target's name and is added only when its
            // device type is ds402.
            foreach (var item in
                targetList.OrderBy(x => x.Name).Select(item => item as GMASNetworkTargetModel))
            {
                if (item != null)
                {
                    item.SetAxisHandle(-1);
                }

                item.ParentGMASName = SelectedTarget.Name;
                if (item.DeviceType == DeviceTypeEnum.ds402)
                {
                    AxesList.Add(item);
                }
            }

            // Every group is added after the axes, sorted by name and tagged the same way.
            foreach (var item in groups.OrderBy(x => x.Name))
            {
                item.ParentGMASName = SelectedTarget.Name;
                AxesList.Add(item);
            }

            // Targets are assigned through AddTargetNames only when this is called during a target
            // change; true is returned once the lists are filled, whatever the flag.
            if (isWhileSelectedTargetChanged)
            {
                AddTargetNames();
            }

            return true;
        }

        /// <summary>
        /// Events rised when axis moption Removeds the event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        public override void axisMotionToolModel_RemovedEvent(object sender, EventArgs e)
        {
            // The base handling runs first, and non-GMAS senders stop after it. The handlers
            // detached below mirror those attached in AddAxisToList and SetParameters.
            base.axisMotionToolModel_RemovedEvent(sender, e);

            var axis = sender as GmasAxisMotionBaseToolModel;
            if (axis == null)
            {
                return;
            }

            axis.SelectedAxisTypeChangedEvent -= axisModel_SelectedAxisTypeChangedEvent;
            axis.PowerGroupEvent -= axisModel_PowerGroupEvent;
            if (axis is GmasAxisMotionToolModel)
            {
                (axis as GmasAxisMotionToolModel).StatusToolModel.GroupStatusChangeEvent -= axis_GroupStatusChangeEvent;
            }
            else
            {
                axis.GroupStatusChangeEvent -= axis_GroupStatusChangeEvent;
            }
            axis.SelectedAxisChanged -= axisModel_SelectedAxisChanged;
        }

        /// <summary>
        /// Always writes CurrentNumOfColumns and returns false whenever the value had to be
        /// changed. Unparsable text keeps the current count. A count outside 1 to
        /// MultiAxisMaxNumOfColumns is replaced by PreviousNumOfColumns, or by the default when the
        /// previous count is negative or above the maximum.
        /// </summary>
        public bool IsLegalNumOfAxesValue(string NumOfAxes_text)
        {
            bool ans = true;
            int NumAxesInt = CurrentNumOfColumns;
            try
            {
                NumAxesInt = int.Parse(NumOfAxes_text);
            }
            catch
            {
                NumAxesInt = CurrentNumOfColumns;
            }
            CurrentNumOfColumns = NumAxesInt;

            GeneralSettings settingsApp = EASApplicationContext.Instance.DefaultSettingsModel.GeneralSettings;
            if ((CurrentNumOfColumns > settingsApp.MultiAxisMaxNumOfColumns) || (CurrentNumOfColumns < 1))
            {
                ans = false;
                if (PreviousNumOfColumns < 0 || PreviousNumOfColumns > settingsApp.MultiAxisMaxNumOfColumns)
                {
                    CurrentNumOfColumns = settingsApp.MultiAxisDefaultNumOfColumns;
                }
                else
                {
                    CurrentNumOfColumns = PreviousNumOfColumns;
                }
            }
            // The count is clipped so the shown range ends within AxesList. For example, with None
            // plus four entries (Count 5), StartFromAxis 2 and a count of 4, 2 + 4 = 6 > 5, so the
            // count becomes 3, showing entries 2 to 4, and false is returned.
            if (StartFromAxis + CurrentNumOfColumns > AxesList.Count)
            {
                ans = false;
                CurrentNumOfColumns = AxesList.Count - StartFromAxis;
            }
            return ans;
        }

        /// <summary>
        /// Always writes StartFromAxis and returns false whenever the value had to be changed.
        /// Unparsable text or 0 keeps the current start; the column count is left as it is.
        /// </summary>
        public bool IsLegalStartAxisValue(string startFromAxis_Text)
        {
            bool ans = true;
            int startAxisInt = 1;
            try
            {
                startAxisInt = int.Parse(startFromAxis_Text);
            }
            catch
            {
                startAxisInt = StartFromAxis;
            }
            if (startAxisInt == 0)
            {
                ans = false;
                startAxisInt = StartFromAxis;
            }
            else if (startAxisInt + CurrentNumOfColumns > AxesList.Count)
            {
                // The start is pulled back so the columns fit. For example, with Count 5, three
                // columns and input 4, 4 + 3 = 7 > 5, so numColDisplay is 3, the start becomes 5 -
                // 3 = 2, and false is returned. Capping at Count - 1 keeps the start at 1 when
                // there are more columns than entries after None.
                ans = false;
                int numColDisplay = Math.Min(CurrentNumOfColumns, AxesList.Count - 1);
                startAxisInt = AxesList.Count - numColDisplay;
            }
            StartFromAxis = startAxisInt;
            return ans;
        }

        #region Event's Handlers

        /// <summary>
        /// Handles the DesignList collection changed event.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs"/> instance containing the event data.</param>
        void DesignList_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Forwards every DesignList change to DesignListCollectionChanged subscribers.
            RaiseDesignListCollectionChanged();
        }

        void axisModel_PowerGroupEvent(object sender, EventArgs e)
        {
            // Only group targets are powered. Each request gets a new thread, so the waits in
            // PowerGroup, up to 10 seconds per axis, do not block the caller.
            if (!(sender is GMASGroupTargetModel))
            {
                return;
            }

            var powerGroupThread = new Thread(() => PowerGroup(sender as GMASGroupTargetModel));
            powerGroupThread.Start();
        }

        /// <summary>
        /// Powers the group.
        /// </summary>
        /// <param name="_group">The _group.</param>
        private void PowerGroup(GMASGroupTargetModel _group)
        {
            if (_group == null) return;
            // The request is treated as enabling only when the group state equals exactly
            // GroupDisabledState; any other state, GroupErrorStopState included, leads to
            // GroupDisable.
            var groupEnable = (int)_group.CurrentStatus.GroupState == GroupDisabledState;

            var selectedGroupInDesignList = new List<GmasAxisMotionBaseToolModel>();
            try
            {
                // Each group axis is matched by exact name in AxesList, unlike the
                // case-insensitive match in axis_GroupStatusChangeEvent, and then to the first
                // shown axis whose target has that name.
                foreach (var axis in _group.Axes.Values)
                {
                    var axisInput =
                        AxesList.Where(a => a.Name == axis.Name).FirstOrDefault() as GMASNetworkTargetModel;
    
                    if ((axisInput != null))
                    {
                        var axe =
                            DesignList.Where(a => a.SelectedTarget != null && a.SelectedTarget.Name == axisInput.Name)
                                      .FirstOrDefault() as GmasAxisMotionBaseToolModel;

                        if (axe != null)
                        {
                            selectedGroupInDesignList.Add(axe);
                        }

                        // Axes are checked only when enabling. An axis without the disabled bit
                        // skips powering and goes straight to the error-stop check.
                        if (groupEnable)
                        {
                            if ((axisInput.AxisStatus & AxisDisabledMask) == AxisDisabledMask)
                            {
                                try
                                {
                                    if (axe != null)
                                    {
                                        // IsPowerGroup marks the shown axis while it powers;
                                        // axis_GroupStatusChangeEvent clears it.
                                        axe.IsPowerGroup = true;
                                    }

                                    // PowerOn uses the group's buffered mode. AxisStatus is then
                                    // polled every 100 ms until the disabled bit clears, the
                                    // error-stop bit sets, or 10 seconds pass; running out of time
                                    // raises no error.
                                    axisInput.Axis.PowerOn(_group.MmcGroup.GroupBufferedMode);
                                    var timeToPower = TimeSpan.FromSeconds(10);
                                    var sw = System.Diagnostics.Stopwatch.StartNew();

                                    while (sw.Elapsed < timeToPower && (axisInput.AxisStatus & AxisDisabledMask) == AxisDisabledMask)
                                    {
                                        System.Threading.Thread.Sleep(100);
                                        if ((axisInput.AxisStatus & AxisErrorStopMask) == AxisErrorStopMask)
                                        {
                                            break;
                                        }
                                    }

                                    // continue skips the error-stop check below for an axis that
                                    // was just powered, even when polling ended on error stop.
                                    continue;
                                }
                                catch (MMCException ex)
                                {
                                    // MMC errors are reported through the first shown axis model.
                                    // When HandlerErrorOnly returns true, the whole sequence is
                                    // abandoned without enabling the group; otherwise the next
                                    // axis is tried.
                                    if ((DesignList[0] as GmasAxisMotionBaseToolModel).HandlerErrorOnly((int) ex.MMCError))
                                    {
                                        return;
                                    }

                                    continue;
                                }
                                catch (Exception ex)
                                {
                                    (DesignList[0] as GmasAxisMotionBaseToolModel).HandlerError("MultiMotion",
                                        Resources.GroupAxesError, ex.Message);
                                    // Any other failure while powering reports a group axes error
                                    // and ends the sequence without enabling the group.
                                    return;
                                }
                            }

                            // An already powered axis in error stop aborts the sequence with an
                            // error before the group is enabled.
                            if ((axisInput.AxisStatus & AxisErrorStopMask) == AxisErrorStopMask)
                            {
                                (DesignList[0] as GmasAxisMotionBaseToolModel).HandlerError("MultiMotion", Resources.GroupAxesErrorOnStop,
                                    Resources.GroupErrorDetails);
                                return;
                            }
                        }
                    }
                }

                // Reached only when every axis was handled without an early return.
                if (groupEnable)
                {
                    _group.MmcGroup.GroupEnable();
                }
                else
                {
                    _group.MmcGroup.GroupDisable();
                }
            }
            catch (MMCException ex)
            {
                (DesignList[0] as GmasAxisMotionBaseToolModel).HandlerError((int)ex.MMCError);
                // After a failure here, the power indication is cleared on the axes collected so
                // far; the early returns above do not clear it.
                selectedGroupInDesignList.ForEach(a => a.IsPowerGroup = false);
            }
            catch (Exception ex)
            {
                (DesignList[0] as GmasAxisMotionBaseToolModel).HandlerError("MultiMotion", Resources.GroupMotionError, ex.Message);
                selectedGroupInDesignList.ForEach(a => a.IsPowerGroup = false);
            }
        }

        /// <summary>
        /// asiss the axis model_ selected axis type changed.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "2", Justification = "Reviewed. Suppression is OK here.")]
        public virtual void axisModel_SelectedAxisTypeChangedEvent(object sender, EventArgs e)
        {
            // A sender not found in DesignList gives index -1 and is ignored.
            var axis = sender as GmasAxisMotionBaseToolModel;

            var index = DesignList.IndexOf(axis);

            if (index < 0)
            {
                return;
            }

            // Removing the axis and inserting it again at the same index lets DesignList observers
            // see the item replaced in place, and DesignListCollectionChanged is raised once for
            // each step.
            DesignList.Remove(axis);
            DesignList.Insert(index, axis);

            // The controller's bulk read is flagged for reconfiguration after the type change.
            var targetWithBulkRead = SelectedTarget as IBulkReadClient;
            if (targetWithBulkRead != null)
            {
                targetWithBulkRead.IsBulkReadNeedBeConfigured = true;
            }
        }
        #endregion
    }
}
