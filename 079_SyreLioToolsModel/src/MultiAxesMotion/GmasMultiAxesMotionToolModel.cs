/*
 * Manages a set of per-axis motion panels: it creates and wires each panel, copies command or
 * homing settings from one axis to all the others, and keeps group panels' per-axis position
 * tables in step with their member axes. Each panel raises apply-to-all, group-parameter and
 * cancel events that the handlers here consume, and the same three are unsubscribed when a panel
 * is removed or deactivated. The selected target's VersionChanged event recomputes a firmware
 * feature flag and pushes it to every panel. Axis status is derived from the axis state and from
 * whether the axis belongs to any enabled group. Save and load only forward the path through
 * events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Tools.Model.Drive;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Target.Model;
using System.Windows;
using System.Timers;
using SyreLio.Tools.Model.Properties;
using SyreLio.Core.Base.Strings;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using SyreLio.ErrorProcessing;

namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class GmasMultiAxesMotionToolModel : GmasMultiAxesBaseToolModel
    {
        #region Constants
        /// <summary>
        /// Written once into the base class's MaxDefaultWidthIncrease by the constructor.
        /// </summary>
        private const int MAX_DEFAULT_WIDTH_INCREASE = 60;
        #endregion

        #region Members
        /// <summary>
        /// Backing field for IsInGSM. AddAxisMotionTool copies it into each new panel when the
        /// panel is created; the setter does not forward later changes to panels that already
        /// exist.
        /// </summary>
        private bool _isInGSM;
        private bool _isAsDefaultSetup;
        /// <summary>
        /// Backing field for HomingMethod. Nothing in this class reads it other than the property
        /// getter.
        /// </summary>
        private HomingMethodEnum _homingMethod = HomingMethodEnum.HomingMethod1;
        #endregion

        #region Properties

        public bool IsInGSM
        {
            get
            {
                return _isInGSM;
            }
            set
            {
                // The equality check means PropertyChanged fires only on a real change, so
                // re-assigning the same value does not refresh bindings.
                if (_isInGSM != value)
                {
                    _isInGSM = value;
                    OnPropertyChanged(SyreLio.Core.Base.Strings.NotationConventions.IsInGSM);
                }
            }
        }


        public bool IsAsDefaultSetUp
        {
            get
            {
                return _isAsDefaultSetup;
            }
            set
            {
                // Raises a notification only when the value actually changes, the same way IsInGSM
                // does.
                if (_isAsDefaultSetup != value)
                {
                    _isAsDefaultSetup = value;
                    OnPropertyChanged(NotationConventions.IsAsDefaultSetUp);
                }
            }
        }
        #endregion

        #region Functions

        /// <summary>
        /// Event that occurs when axis motion tool adding.
        /// </summary>
        new public event EventHandler<AxisMotionToolModelChangedEventArgs<GmasAxisMotionToolModel>> AxisMotionToolModelAddedEvent;
        /// <summary>
        /// Declared with new, so these events hide the base class's events of the same names; code
        /// that holds this object through a base-class reference subscribes to the base events, not
        /// these ones.
        /// </summary>
        new public event EventHandler ApplyToAllAxesEvent;
        new public event EventHandler SaveFileEvent;
        new public event EventHandler LoadFileEvent;
        #endregion Functions

        public GmasMultiAxesMotionToolModel()
            : base()
        {
            // Must run after base() so that this value overrides whatever default the base
            // constructor set.
            MaxDefaultWidthIncrease = MAX_DEFAULT_WIDTH_INCREASE;
        }

        /// <summary>
        /// Occurs when [selected target changed].
        /// </summary>
        /// <param name="e">old and new selected target.</param>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            // Only a MaestroTargetModel selection refreshes the feature flag and rebinds every
            // axis panel's GmasTarget. Other target types leave both untouched, but the
            // VersionChanged subscription below still moves to the new target.
            if (SelectedTarget is MaestroTargetModel)
            {
                SetIsKillRepetitiveAndHomeExEnable();
                for (int i = 0; i < DesignList.Count; i++)
                {
                    if (DesignList[i] is GmasAxisMotionToolModel)
                    {
                        GmasAxisMotionToolModel model = DesignList[i] as GmasAxisMotionToolModel;
                        model.GmasTarget = SelectedTarget as MaestroTargetModel;
                    }
                }
            }
            // The handler moves from the old target to the new one so that version changes are
            // only heard from the current selection. Without the -= the old target would keep this
            // model alive and keep firing into it.
            if (e.OldTarget != null)
            {
                (e.OldTarget).VersionChanged -= new EventHandler(Target_VersionChanged);
            }
            if (e.NewTarget != null)
            {
                (e.NewTarget).VersionChanged += new EventHandler(Target_VersionChanged);
            }

            // The base call comes last, so the base logic sees panels that already hold the new
            // GmasTarget.
            base.OnSelectedTargetChanged(e);
        }

        private void Target_VersionChanged(object sender, EventArgs e)
        {
            // The flag is recomputed first and then copied into every panel's
            // IsVersionSupportHomeExParams. A target change alone updates the flag but does not
            // push it to the panels; only this handler and AddAxisMotionTool do.
            SetIsKillRepetitiveAndHomeExEnable();
            for (int i = 0; i < DesignList.Count; i++)
            {
                if (DesignList[i] is GmasAxisMotionToolModel)
                {
                    GmasAxisMotionToolModel model = DesignList[i] as GmasAxisMotionToolModel;
                    model.CommandsToolModel.IsVersionSupportHomeExParams = IsKillRepetitiveAndHomeExEnable;
                }

            }

        }

        /// <summary>
        /// Handles an apply-to-all request from one axis panel. Tab index 0 copies the command
        /// settings and any other index copies the homing settings from the sending panel to every
        /// non-group panel in DesignList. ApplyToAllAxesEvent is raised once for the sender and
        /// then again for each panel that received values.
        /// </summary>
        void axisMotionToolModel_ApplyToAllAxesEvent(object sender, EventArgs e)
        {
            if (ApplyToAllAxesEvent != null)
            {
                ApplyToAllAxesEvent(sender, null);
            }
            
            GmasAxisMotionToolModel selectedAxis = sender as GmasAxisMotionToolModel;

            if (selectedAxis.SelectedIndexTab == 0) // Commands
            {
                // The profiler type is copied only when the sending axis's target is connected and
                // reports the profiler-type feature. Otherwise ProfilerMode is left as it was on
                // every other axis, while all the other values are still copied.
                bool profileTypeFeature = false;

                if(selectedAxis.GmasTarget.Connected)
                { 
                    profileTypeFeature = selectedAxis.GmasTarget.IsContainsFeature(NotationConventions.MaestroFeatureVersion_PROFILER_TYPE);
                }
                int setProfileTypeFailedCounter = 0;
                string failedDetails = "";
                // Reused as the out argument of each ApplyProfilerTypeToMaestro call, so it always
                // holds the message from the most recent attempt.
                string errorMessage ="";

                for (int i = 0; i < DesignList.Count; i++)
                {
                    if (DesignList[i] is GmasAxisMotionToolModel)
                    {
                        GmasAxisMotionToolModel model = DesignList[i] as GmasAxisMotionToolModel;
                        // Group panels are skipped because their positions are held in per-axis
                        // tables and are not stored as single values.
                        if (!model.IsGroup)
                        {
                            (model.CommandsToolModel.MotionParameters as GmasAxisMotionModel).AbsolutePosition1 = (selectedAxis.CommandsToolModel.MotionParameters as GmasAxisMotionModel).AbsolutePosition1;
                            (model.CommandsToolModel.MotionParameters as GmasAxisMotionModel).AbsolutePosition2 = (selectedAxis.CommandsToolModel.MotionParameters as GmasAxisMotionModel).AbsolutePosition2;
                            (model.CommandsToolModel.MotionParameters as GmasAxisMotionModel).AbsoluteIsRepetitive = (selectedAxis.CommandsToolModel.MotionParameters as GmasAxisMotionModel).AbsoluteIsRepetitive;
                            (model.CommandsToolModel.MotionParameters as GmasAxisMotionModel).RelativePosition = (selectedAxis.CommandsToolModel.MotionParameters as GmasAxisMotionModel).RelativePosition;
                            (model.CommandsToolModel.MotionParameters as GmasAxisMotionModel).RelativeIsRepetitive = (selectedAxis.CommandsToolModel.MotionParameters as GmasAxisMotionModel).RelativeIsRepetitive;
                            model.CommandsToolModel.MotionParameters.JoggingRunHeld = selectedAxis.CommandsToolModel.MotionParameters.JoggingRunHeld;
                            model.CommandsToolModel.MotionParameters.Speed = selectedAxis.CommandsToolModel.MotionParameters.Speed;
                            model.CommandsToolModel.MotionParameters.DwellTime = selectedAxis.CommandsToolModel.MotionParameters.DwellTime;
                            model.CommandsToolModel.MotionParameters.Acceleration = selectedAxis.CommandsToolModel.MotionParameters.Acceleration;               
                            model.CommandsToolModel.MotionParameters.Deceleration = selectedAxis.CommandsToolModel.MotionParameters.Deceleration;
                            model.CommandsToolModel.MotionParameters.StopDeceleration = selectedAxis.CommandsToolModel.MotionParameters.StopDeceleration;
                            model.CommandsToolModel.MotionParameters.Jerk = selectedAxis.CommandsToolModel.MotionParameters.Jerk;
                            model.CommandsToolModel.MotionParameters.Direction = selectedAxis.CommandsToolModel.MotionParameters.Direction;
                            model.CommandsToolModel.MotionParameters.BufferedMode = selectedAxis.CommandsToolModel.MotionParameters.BufferedMode;

                            // The device is written only when the mode actually differs. The local
                            // ProfilerMode is updated only after the device accepts it, so a
                            // failed axis keeps its old mode and is not left out of step with the
                            // hardware.
                            if (model.CommandsToolModel.MotionParameters.ProfilerMode != selectedAxis.CommandsToolModel.MotionParameters.ProfilerMode)
                            {
                                if(profileTypeFeature)
                                {
                                    if (model.CommandsToolModel.ApplyProfilerTypeToMaestro(selectedAxis.CommandsToolModel.MotionParameters.ProfilerMode, false, out errorMessage))
                                        model.CommandsToolModel.MotionParameters.ProfilerMode = selectedAxis.CommandsToolModel.MotionParameters.ProfilerMode;
                                    else
                                    {
                                        setProfileTypeFailedCounter++;
                                        // Builds one line per failed axis, for example a failure
                                        // on axis "X" with message "busy" appends a newline
                                        // followed by "X: busy". The lines are shown together in a
                                        // single warning after the loop.
                                        failedDetails += Environment.NewLine + string.Format("{0}: {1}", model.SelectedTarget.Name, errorMessage);
                                    }
                                }
                            }

                            if (ApplyToAllAxesEvent!=null)
                                ApplyToAllAxesEvent(model, null);
                        }
                    }
                }

                // A single warning covers all failures. Axes that succeeded keep their new mode
                // even when others failed.
                if(setProfileTypeFailedCounter > 0)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, false, "ApplyToAllAxesSetProfileTypeFailed", failedDetails);
                }
            }
            else // Home
            {
                for (int i = 0; i < DesignList.Count; i++)
                {
                    if (DesignList[i] is GmasAxisMotionToolModel)
                    {
                        GmasAxisMotionToolModel model = DesignList[i] as GmasAxisMotionToolModel;
                        if (!model.IsGroup)
                        {
                            // The homing branch copies only homing values and makes no device
                            // calls, so it cannot fail part-way the way the profiler write can.
                            model.CommandsToolModel.MotionParameters.HomeVelocity = selectedAxis.CommandsToolModel.MotionParameters.HomeVelocity;
                            model.CommandsToolModel.MotionParameters.HomeAcceleration = selectedAxis.CommandsToolModel.MotionParameters.HomeAcceleration;
                            model.CommandsToolModel.MotionParameters.HomeBufferedMode = selectedAxis.CommandsToolModel.MotionParameters.HomeBufferedMode;
                            model.CommandsToolModel.MotionParameters.TimeLimit = selectedAxis.CommandsToolModel.MotionParameters.TimeLimit;
                            model.CommandsToolModel.MotionParameters.VelocityLow = selectedAxis.CommandsToolModel.MotionParameters.VelocityLow;
                            model.CommandsToolModel.MotionParameters.VelocityHigh = selectedAxis.CommandsToolModel.MotionParameters.VelocityHigh;
                            model.CommandsToolModel.MotionParameters.DetectionTimeLimit = selectedAxis.CommandsToolModel.MotionParameters.DetectionTimeLimit;
                            model.CommandsToolModel.MotionParameters.DetectionVelocityLimit = selectedAxis.CommandsToolModel.MotionParameters.DetectionVelocityLimit;
                            model.CommandsToolModel.MotionParameters.TorqueLimit = selectedAxis.CommandsToolModel.MotionParameters.TorqueLimit;
                            model.CommandsToolModel.MotionParameters.HomingMethod = selectedAxis.CommandsToolModel.MotionParameters.HomingMethod;
                            model.CommandsToolModel.MotionParameters.HomePosition = selectedAxis.CommandsToolModel.MotionParameters.HomePosition;
                            model.CommandsToolModel.MotionParameters.DistanceLimit = selectedAxis.CommandsToolModel.MotionParameters.DistanceLimit;
                            
                            if (ApplyToAllAxesEvent != null)
                                ApplyToAllAxesEvent(model, null);
                        }
                    }
                }            
            }
            
        }

        /// <summary>
        /// Refreshes the design list first and then updates the panel whose axis selection changed.
        /// A group panel rebuilds its member tables, and a single-axis panel recomputes its group
        /// status.
        /// </summary>
        public override void axisModel_SelectedAxisChanged(object sender, EventArgs e)
        {
            RaiseDesignListCollectionChanged();
            GmasAxisMotionToolModel axisMotion = sender as GmasAxisMotionToolModel;
            if(axisMotion.IsGroup)
            {
                setGroupParameter(axisMotion);
            }
            else
            {
                // Handle AxisStatus and AxisGroupStatus.
                RefreshAxisGroupStatus(axisMotion);
            }

        }

        /// <summary>
        /// Calls the base removal first and then drops the three subscriptions that
        /// AddAxisMotionTool made. Removing a newly built delegate works because delegates for the
        /// same method and instance compare equal.
        /// </summary>
        public override void axisMotionToolModel_RemovedEvent(object sender, EventArgs e)
        {
            base.axisMotionToolModel_RemovedEvent(sender, e);

            GmasAxisMotionToolModel axisMotion = sender as GmasAxisMotionToolModel;
            if (axisMotion == null)
                return;
            // Unsubscribe.
            axisMotion.ApplyToAllAxesEvent -= new EventHandler(axisMotionToolModel_ApplyToAllAxesEvent);
            axisMotion.GroupParametersChanged -= new EventHandler(axisMotionToolModel_GroupParametersChanged);
            axisMotion.CancelParametersEvent -= new EventHandler(axisMotionToolModel_CancelParametersEvent);

        }

        /// <summary>
        /// Creates a panel, copies the shared settings into it, subscribes to its three events, and
        /// adds it to the list before raising AxisMotionToolModelAddedEvent. The group or status
        /// setup runs last, after subscribers have already seen the new panel.
        /// </summary>
        public override void AddAxisMotionTool(TargetModel target = null, bool reconfigBulkRead=true)
        {
            GmasAxisMotionToolModel model = new GmasAxisMotionToolModel();

            SetParameters(model);
            model.IsInGSM = IsInGSM;
            model.IsFloating = IsFloating;
            // New panels get the flag's current value here. Later version changes reach them
            // through Target_VersionChanged.
            model.CommandsToolModel.IsVersionSupportHomeExParams = IsKillRepetitiveAndHomeExEnable;
            model.ApplyToAllAxesEvent += new EventHandler(axisMotionToolModel_ApplyToAllAxesEvent);
            model.GroupParametersChanged += new EventHandler(axisMotionToolModel_GroupParametersChanged);
            model.CancelParametersEvent += new EventHandler(axisMotionToolModel_CancelParametersEvent);

            AddAxisToList(model, null, reconfigBulkRead);

            // Evnets
            if (AxisMotionToolModelAddedEvent != null)
            {
                AxisMotionToolModelAddedEvent(this, new AxisMotionToolModelChangedEventArgs<GmasAxisMotionToolModel>(model));
            }

            if (model.IsGroup)
            {
                setGroupParameter(model);
            }
            else
            {
                // Handle AxisStatus and AxisGroupStatus.
                RefreshAxisGroupStatus(model);
            }
        }

        /// <summary>
        /// Mirrors the wiring in AddAxisMotionTool. Clearing the status panel's target stops it
        /// tracking a device, and the three handlers are detached so that a deactivated panel can
        /// no longer write into the other axes.
        /// </summary>
        protected override void DeactivateAxisMotionTool(AxisMotionBaseToolModel baseModel)
        {
            base.DeactivateAxisMotionTool(baseModel);
            GmasAxisMotionToolModel model = baseModel as GmasAxisMotionToolModel;
            if (model != null)
            {
                if (model.StatusToolModel != null)
                    model.StatusToolModel.SelectedTarget = null;

                // Unsubscribe.
                model.ApplyToAllAxesEvent -= new EventHandler(axisMotionToolModel_ApplyToAllAxesEvent);
                model.GroupParametersChanged -= new EventHandler(axisMotionToolModel_GroupParametersChanged);
                model.CancelParametersEvent -= new EventHandler(axisMotionToolModel_CancelParametersEvent);
            }
        }

        /// <summary>
        /// Hides the base SaveFile. No file is written here; the path is passed as the event sender
        /// with null arguments, and nothing happens if there are no subscribers.
        /// </summary>
        public new void SaveFile(string path)
        {
            if (SaveFileEvent != null)
            {
                SaveFileEvent(path, null);
            }
        }

        /// <summary>
        /// Like SaveFile, this only forwards the path as the sender of LoadFileEvent and does no
        /// I/O itself.
        /// </summary>
        public new void LoadFile(string path)
        {
            if (LoadFileEvent != null)
            {
                LoadFileEvent(path, null);
            }

        }

        /// <summary>
        /// Sets the flag from the feature list of the personality that matches the target's
        /// version. When the version is unknown or the target is not a MaestroTargetModel, the flag
        /// keeps its previous value and is not reset.
        /// </summary>
        private void SetIsKillRepetitiveAndHomeExEnable()
        {
            if(SelectedTarget is MaestroTargetModel)
            {
                MaestroTargetModel targetModel = SelectedTarget as MaestroTargetModel;
                if (targetModel!=null)
                {
                    if (targetModel.Version != Resources.UnknownVersion)
                    {
                        MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.Maestro, targetModel.Version) as MaestroPersonality;
                        // A missing personality for this version gives false, so the features are
                        // disabled and no exception is thrown.
                        IsKillRepetitiveAndHomeExEnable = personality != null && personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_KillRepetitiveFB);
                    }
                }
            }
        }
        private bool _isKillRepetitiveAndHomeExEnable = false;
        public bool IsKillRepetitiveAndHomeExEnable
        {
            get { return _isKillRepetitiveAndHomeExEnable; }
            // Unlike IsInGSM, this setter raises a notification on every assignment, even when the
            // value does not change.
            set { _isKillRepetitiveAndHomeExEnable = value; NotifyPropertyChanged(NotationConventions.IsKillRepetitiveAndHomeExEnable); }
        }

        public HomingMethodEnum HomingMethod
        {
            get { return _homingMethod; }
            set { _homingMethod = value; }
        }

        /// <summary>
        /// The base handler runs first. Only group panels need extra work: their member tables are
        /// rebuilt for the newly selected group.
        /// </summary>
        public override void axisModel_SelectedAxisTypeChangedEvent(object sender, EventArgs e)
        {
            base.axisModel_SelectedAxisTypeChangedEvent(sender, e);
            GmasAxisMotionToolModel axisMotion = sender as GmasAxisMotionToolModel;
            if (axisMotion.IsGroup)
            {
                setGroupParameter(axisMotion);
            }
        }

        #region Axis & Group status
        /// <summary>
        /// Maps the axis state to a group status. Disabled and Disconnected map directly, and
        /// Enable becomes EnableInGroup when the axis belongs to any enabled group. Any other
        /// AxisState leaves AxisGroupStatus unchanged because the switch has no default branch.
        /// </summary>
        private void RefreshAxisGroupStatus(GmasAxisMotionToolModel axisMotion)
        {
            // IsEnableInGroup is always stored, even when the state is not Enable, so the status
            // panel stays current whatever the switch below does.
            axisMotion.StatusToolModel.IsEnableInGroup = IsAxisInAnyEnableGroup(axisMotion);
            switch (axisMotion.AxisStatus)
            {
                case (AxisState.Disabled):
                    axisMotion.AxisGroupStatus = AxisGroupState.Disabled;
                    break;
                case (AxisState.Disconnected):
                    axisMotion.AxisGroupStatus = AxisGroupState.Disconnected;
                    break;
                case (AxisState.Enable):
                {
                    if (axisMotion.StatusToolModel.IsEnableInGroup)
                    {
                        axisMotion.AxisGroupStatus = AxisGroupState.EnableInGroup;
                    }
                    else
                    {
                        axisMotion.AxisGroupStatus = AxisGroupState.Enable;
                    }
                }
                break;
            }
        }

        /// <summary>
        /// Resolves the axis to its network target by name and then scans every group target in
        /// AxesList. It returns true at the first group that is not disabled and lists that axis
        /// name among its members.
        /// </summary>
        private bool IsAxisInAnyEnableGroup(GmasAxisMotionToolModel axis)
        {
            if (axis.SelectedTarget == null)
                return false;

            GMASNetworkTargetModel _axisInput = AxesList.Where(a => a.Name == axis.SelectedTarget.Name).FirstOrDefault() as GMASNetworkTargetModel;
            for (int i = 0; i < AxesList.Count; i++)
            {
                if (AxesList[i] is GMASGroupTargetModel)
                {
                    GMASGroupTargetModel target = (AxesList[i] as GMASGroupTargetModel);
                    // A group counts as enabled whenever its state differs from the disabled mask,
                    // so any other state value, whatever it is, counts as enabled.
                    bool _isGroupEnable = target.CurrentStatus.GroupState != GroupStatus.NC_GROUP_DISABLED_MASK;
                    if (_isGroupEnable)
                    {
                        IEnumerable<GMASGroupsReferenceTargetModel> _axes = target.Axes.Values;
                        if (_axes.Where(a => a.Name == _axisInput.Name).FirstOrDefault() != null)
                        {
                            // This axis is enable in group.
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion Axis & Group status

        #region Group Functions
        /// <summary>
        /// Rebuilds a group panel's Position1, Position2 and Distance tables and its GroupAxes from
        /// the group's member names. Each member name that resolves in AxesList adds one entry to
        /// all three tables, so index i refers to the same axis in each table. The handlers below
        /// rely on that alignment. Names that do not resolve are skipped.
        /// </summary>
        private void setGroupParameter(GmasAxisMotionToolModel axisMotionToolModel)
        {
            GMASGroupTargetModel group = axisMotionToolModel.SelectedTarget as GMASGroupTargetModel;
            if (group == null)
                return;
            axisMotionToolModel.GroupCommandsToolModel.Position1.Clear();
            axisMotionToolModel.GroupCommandsToolModel.Position2.Clear();
            axisMotionToolModel.GroupCommandsToolModel.Distance.Clear();

            // GroupAxes is changed only through the application dispatcher, which runs the action
            // synchronously on the UI thread, unlike the three tables above.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                axisMotionToolModel.GroupAxes.Clear();
            })
            );
            foreach (string itemName in group.Axes.Keys)
            {
                GMASNetworkTargetModel _axisInput = AxesList.Where(a => a.Name == itemName).FirstOrDefault() as GMASNetworkTargetModel;
                if (_axisInput != null)
                {
                    axisMotionToolModel.GroupCommandsToolModel.Position1.Add(new Values(_axisInput.Name, (_axisInput.MotionParameters as GmasAxisMotionModel).AbsolutePosition1));
                    axisMotionToolModel.GroupCommandsToolModel.Position2.Add(new Values(_axisInput.Name, (_axisInput.MotionParameters as GmasAxisMotionModel).AbsolutePosition2));
                    axisMotionToolModel.GroupCommandsToolModel.Distance.Add(new Values(_axisInput.Name, (_axisInput.MotionParameters as GmasAxisMotionModel).RelativePosition));
                    // Removing the handler before adding it keeps exactly one subscription per
                    // axis, even though this method runs again on every selection or type change.
                    _axisInput.TargetMotionParametersPropertyChanged -= new TargetMotionParametersPropertyChangedHandler(axisMotion_TargetMotionParametersPropertyChanged);
                    _axisInput.TargetMotionParametersPropertyChanged += new TargetMotionParametersPropertyChangedHandler(axisMotion_TargetMotionParametersPropertyChanged);

                    Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        axisMotionToolModel.GroupAxes.Add(_axisInput);
                    })
                    );
                }
            }

            // Handle AxisStatus and AxisGroupStatus.
            if(group.CurrentStatus.GroupState != GroupStatus.NC_GROUP_DISABLED_MASK)
            {
                for (int i = 0; i < DesignList.Count; i++)
                {
                    if (DesignList[i] is GmasAxisMotionToolModel)
                    {
                        GmasAxisMotionToolModel model = DesignList[i] as GmasAxisMotionToolModel;
                        if (!model.IsGroup && model.SelectedTarget != null)
                            RefreshAxisGroupStatus(model);
                    }
                }                
            }
        }

        /// <summary>
        /// Copies a single changed axis value into every group panel whose group contains that
        /// axis. For example, if Position1 holds names X, Y, Z and axis Y reports
        /// AbsolutePosition1, the scan stops at index 1 and entry 1 takes the new value.
        /// </summary>
        private void axisMotion_TargetMotionParametersPropertyChanged(object sender, TargetMotionParametersPropertyChangedEventArgs e)
        {
            for (int i = 0; i < DesignList.Count; i++)
            {
                if (DesignList[i] is GmasAxisMotionToolModel)
                {
                    GmasAxisMotionToolModel model = DesignList[i] as GmasAxisMotionToolModel;
                    if (model.IsGroup)
                    {
                        GMASGroupTargetModel group = (model.SelectedTarget as GMASGroupTargetModel);
                        GMASNetworkTargetModel nwTarget = sender as GMASNetworkTargetModel;
                        // Returning here ends the whole handler, not only this iteration, so group
                        // panels later in DesignList are not updated for this change.
                        if (group == null || nwTarget == null)
                            return;
                        GMASGroupsReferenceTargetModel axis = group.Axes.Values.Where(a => a.Name == nwTarget.Name).FirstOrDefault();
                        if (axis != null)
                        {
                            int index;
                            switch (e.PropertyName)
                            {
                                case (NotationConventions.AbsolutePosition1):
                                    index = 0;
                                    foreach (Values v in model.GroupCommandsToolModel.Position1)
                                    {
                                        if (v.Name == nwTarget.Name)
                                        {
                                            break;
                                        }
                                        index++;
                                    }
                                    // When the name is not in the table, the scan finishes with
                                    // index equal to Count and nothing is written.
                                    if (index < model.GroupCommandsToolModel.Position1.Count)
                                    {
                                        model.GroupCommandsToolModel.Position1[index].Value = (nwTarget.MotionParameters as GmasAxisMotionModel).AbsolutePosition1;
                                    }
                                    break;
                                case (NotationConventions.AbsolutePosition2):
                                    index = 0;
                                    foreach (Values v in model.GroupCommandsToolModel.Position2)
                                    {
                                        if (v.Name == nwTarget.Name)
                                        {
                                            break;
                                        }
                                        index++;
                                    }
                                    if (index < model.GroupCommandsToolModel.Position2.Count)
                                    {
                                        model.GroupCommandsToolModel.Position2[index].Value = (nwTarget.MotionParameters as GmasAxisMotionModel).AbsolutePosition2;
                                    }
                                    break;
                                case (NotationConventions.RelativePosition):
                                    index = 0;
                                    foreach (Values v in model.GroupCommandsToolModel.Distance)
                                    {
                                        if (v.Name == nwTarget.Name)
                                        {
                                            break;
                                        }
                                        index++;
                                    }
                                    if (index < model.GroupCommandsToolModel.Distance.Count)
                                    {
                                        model.GroupCommandsToolModel.Distance[index].Value = (nwTarget.MotionParameters as GmasAxisMotionModel).RelativePosition;
                                    }
                                    break;
                                // The group flag is true only when every member axis found in
                                // AxesList is valid. One invalid member makes it false, and
                                // members that cannot be resolved are ignored. If the sender
                                // itself is invalid, the flag is set to false without scanning.
                                case NotationConventions.PTPRelPosIsValid:
                                    if ((nwTarget.MotionParameters as GmasAxisMotionModel).PTPRelPosIsValid)
                                    {
                                        bool value = true;
                                        foreach (GMASGroupsReferenceTargetModel v in group.Axes.Values)
                                        {
                                            GMASNetworkTargetModel netModel = AxesList.Where(a => a.Name == v.Name).FirstOrDefault() as GMASNetworkTargetModel;
                                            if (netModel != null && !(netModel.MotionParameters as GmasAxisMotionModel).PTPRelPosIsValid)
                                            {
                                                value = false;
                                                break;
                                            }
                                        }
                                        model.GroupCommandsToolModel.PTPRelPosIsValid = value;
                                    }
                                    else
                                    {
                                        model.GroupCommandsToolModel.PTPRelPosIsValid = false;
                                    }
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Pushes edited group values back to the member axes' motion parameters. Position1 drives
        /// the loop, and Position2[i] is read at the same index because setGroupParameter fills
        /// both tables together. Distance is read only when it has an entry at index i.
        /// </summary>
        private void axisMotionToolModel_GroupParametersChanged(object sender, EventArgs e)
        {
            GmasAxisMotionToolModel groupMotion = sender as GmasAxisMotionToolModel;
            for (int i = 0; i < groupMotion.GroupCommandsToolModel.Position1.Count; i++)
            {
                GMASNetworkTargetModel axis = AxesList.Where(a => a.Name == groupMotion.GroupCommandsToolModel.Position1[i].Name).FirstOrDefault() as GMASNetworkTargetModel;
                if (axis != null)
                {
                    (axis.MotionParameters as GmasAxisMotionModel).AbsolutePosition1 = groupMotion.GroupCommandsToolModel.Position1[i].Value;
                    (axis.MotionParameters as GmasAxisMotionModel).AbsolutePosition2 = groupMotion.GroupCommandsToolModel.Position2[i].Value;
                    if (groupMotion.GroupCommandsToolModel.Distance.Count > i)
                    {
                        (axis.MotionParameters as GmasAxisMotionModel).RelativePosition = groupMotion.GroupCommandsToolModel.Distance[i].Value;
                    }
                }
            }
        
        }

        /// <summary>
        /// Reverses unsaved group edits by reloading each table entry from the matching axis
        /// panel's current motion parameters. Each table is matched by name on its own, and an
        /// entry with no matching panel keeps its edited value.
        /// </summary>
        private void axisMotionToolModel_CancelParametersEvent(object sender, EventArgs e)
        {
            GmasAxisMotionToolModel groupMotion = sender as GmasAxisMotionToolModel;
            for (int i = 0; i < groupMotion.GroupCommandsToolModel.Position1.Count; i++)
            {
                // Panels in DesignList without a SelectedTarget are skipped during the name match.
                GmasAxisMotionToolModel axis = DesignList.Where(a => a.SelectedTarget != null && a.SelectedTarget.Name == groupMotion.GroupCommandsToolModel.Position1[i].Name).FirstOrDefault() as GmasAxisMotionToolModel;
                if (axis != null)
                {
                    groupMotion.GroupCommandsToolModel.Position1[i].Value = (axis.CommandsToolModel.MotionParameters as GmasAxisMotionModel).AbsolutePosition1;
                }
            }

            for (int i = 0; i < groupMotion.GroupCommandsToolModel.Position2.Count; i++)
            {
                GmasAxisMotionToolModel axis = DesignList.Where(a => a.SelectedTarget != null && a.SelectedTarget.Name == groupMotion.GroupCommandsToolModel.Position2[i].Name).FirstOrDefault() as GmasAxisMotionToolModel;
                if (axis != null)
                {
                    groupMotion.GroupCommandsToolModel.Position2[i].Value = (axis.CommandsToolModel.MotionParameters as GmasAxisMotionModel).AbsolutePosition2;
                }
            }


            for (int i = 0; i < groupMotion.GroupCommandsToolModel.Distance.Count; i++)
            {
                GmasAxisMotionToolModel axis = DesignList.Where(a => a.SelectedTarget != null && a.SelectedTarget.Name == groupMotion.GroupCommandsToolModel.Distance[i].Name).FirstOrDefault() as GmasAxisMotionToolModel;
                if (axis != null)
                {
                    groupMotion.GroupCommandsToolModel.Distance[i].Value = (axis.CommandsToolModel.MotionParameters as GmasAxisMotionModel).RelativePosition;
                }
            }
        }
        #endregion Group Functions

        #region Properties
        /// <summary>
        /// Returns a fixed key string and does not read any instance state.
        /// </summary>
        public override string HelpKey
        {
            get
            {
                return "GmasMultiAxesMotionToolModel";
            }
        }

        #endregion Properties
    }
}
