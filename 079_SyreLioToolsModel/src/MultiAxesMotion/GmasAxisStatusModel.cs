/*
 * Mirrors the live state of one selected motion target, either a single axis or a group of axes,
 * as bindable properties for a motion tool view. When a target is selected,
 * OnSelectedTargetChanged moves the PropertyChanged subscriptions from the old target to the new
 * one, reads current values once through RefreshParametersOnce and rebuilds the list of offered
 * motion modes. After that, target changes arrive in AxisMotionToolModel_PropertyChanged, which
 * copies values and decodes raw status words into an AxisState through GetAxisState or
 * GetGroupState. Each change of status or mode re-derives the enable flags for zero, mode
 * selection and homing, and setting AxisStatus also keeps AxisGroupStatus in step with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using SyreLio.Core.PropertyGrid;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.UI.WPF;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model;
using Microsoft.Practices.Prism.Commands;
using SyreLio.Target.Model;
using SyreLio.Communication.Base;
using SyreLio.Communication.GMAS;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.GMAS.MMCLibDotNET;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using DraleLix.Common.EASComponents.Personality;
using Microsoft.Practices.Prism.Events;
using SyreLio.Tools.Model.Properties;


namespace SyreLio.Tools.Model.MultiAxesMotion
{
    public class GmasAxisStatusModel : GmasAxisMotionBaseToolModel
    {
        #region Status bits

        // single axis status bits
        private const uint AXIS_MOTION_BIT_0 = 0x1;
        private const uint AXIS_MOTION_BIT_1 = 0x2;
        private const uint AXIS_MOTION_BIT_2 = 0x4;
        /// <summary>
        /// Besides marking the axis busy, this bit counts as motion in GetAxisState and blocks
        /// homing in CheckForHoming.
        /// </summary>
        private const uint AXIS_BUSY = 0x8;
        private const uint AXIS_MOTION_BIT_4 = 0x10;
        private const uint AXIS_MOTION_BIT_5 = 0x20;
        private const uint AXIS_MOTION_BIT_6 = 0x40;
        /// <summary>
        /// Required by SetZeroEnable; in SetModeEnable either this bit or AXIS_IN_DISABLED permits
        /// mode selection. GetAxisState never tests it.
        /// </summary>
        private const uint AXIS_READY = 0x80;
        /// <summary>
        /// Decodes to Stopping in GetAxisState and turns mode selection off in SetModeEnable.
        /// </summary>
        private const uint AXIS_IN_STOP = 0x100;
        private const uint AXIS_IN_DISABLED = 0x200;
        /// <summary>
        /// Tested first in GetAxisState, so an error reports Disabled whatever else is set; for
        /// example 0x408 gives Disabled, not InMotion.
        /// </summary>
        private const uint AXIS_IN_ERROR = 0x400;

        // group of axes status bits
        private const ulong GROUP_IN_STOP = 0x1000;
        /// <summary>
        /// Group bits start above the highest single axis bit and are tested in GetGroupState
        /// against the group state cast to ulong.
        /// </summary>
        private const ulong GROUP_BUSY = 0x2000;
        private const ulong GROUP_IN_ERROR = 0x4000;
        private const ulong GROUP_IN_MOTION = 0x8000;
        private const ulong GROUP_IN_DISABLED = 0x10000;

        #endregion

        #region Members

        private bool _isZeroEnable = false;
        private bool _isModeEnable = false;
        private bool _isGroup = false;

        /// <summary>
        /// Backs AxisStatus, which holds a decoded single axis state or a decoded group state
        /// depending on which kind of target is selected.
        /// </summary>
        private AxisState _driveStatus;
        /// <summary>
        /// Kept in step with AxisStatus by setStatus; while it is EnableInGroup, setStatus passes
        /// through only Disabled and Disconnected.
        /// </summary>
        private AxisGroupState _axisGroupStatus;
        private uint _statusRegister;
        /// <summary>
        /// Raw PLC status word of the single axis; the source of the bit tests in SetZeroEnable,
        /// SetModeEnable and CheckForHoming.
        /// </summary>
        private uint _axisPLCStatus;
        private double _position;
        private OPM402 _motionMode;
        /// <summary>
        /// Message for a mode missing from AvailableMotionModes; CheckForNotAvilableMotion sets it
        /// only for the two torque modes.
        /// </summary>
        private string _motionNotAvilable;
        private double _velocity;
        private float _activeCurrent;
        private bool _isHomingEnable;

        #endregion

        #region Construction
        public GmasAxisStatusModel()
        {
            // If GmasTarget is null at this point the mode list stays null until
            // OnSelectedTargetChanged calls this again.
            InitDriveAvailableValues();
        }

        #endregion

        #region Zero

        /// <summary>
        /// Unlike the guarded setters below, this one notifies on every assignment, and
        /// SetZeroEnable assigns it on each PLC status or mode update.
        /// </summary>
        public bool IsZeroEnable
        {
            get
            {
                return _isZeroEnable;
            }
            set
            {
                _isZeroEnable = value;
                NotifyPropertyChanged("IsZeroEnable");
            }
        }

        #endregion

        #region Mode
        /// <summary>
        /// Is mode can be set
        /// </summary>
        public bool IsModeEnable
        {
            get
            {
                return _isModeEnable;
            }
            set
            {

                _isModeEnable = value;
                NotifyPropertyChanged("IsModeEnable");

            }
        }

        /// <summary>
        /// True when the selected target is a group of axes; set in OnSelectedTargetChanged and
        /// read by RefreshParametersOnce to choose which target type to read.
        /// </summary>
        public bool IsGroup
        {
            get
            {
                return _isGroup;
            }
            set
            {

                if (_isGroup != value)
                {
                    _isGroup = value;
                    NotifyPropertyChanged("IsGroup");
                }
            }
        }

        #endregion //Mode

        #region dynamic data update
        
        /// <summary>
        /// Subscribed only to a group target's CurrentStatus object; forwards GroupState changes as
        /// a group status change event and ignores all other properties.
        /// </summary>
        private void CurrentStatus_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "GroupState")
            {
                RaiseGroupStatusChangeEvent();
            }
        }

        
        /// <summary>
        /// Pairs of mode and display text for the current controller; null until
        /// InitDriveAvailableValues runs with a GmasTarget, and while null
        /// CheckForNotAvilableMotion does nothing.
        /// </summary>
        public List<KeyValuePair<OPM402, string>> AvailableMotionModes
        {
            get;
            set;
        }            
        
        
        // PLC status variable
        public override AxisState AxisStatus
        {
            get
            {
                return _driveStatus;
            }
            set
            {
                // Side effects run only on a real change, so repeated equal states do not re-run
                // the synchronization or notify.
                if (_driveStatus != value)
                {
                    _driveStatus = value;
                    // synchronized axis and group of axes
                    setStatus(value);
                    // Recomputed after setStatus because SetModeEnable reads the AxisGroupStatus
                    // that setStatus may just have changed, and both flags read the new
                    // AxisStatus.
                    SetModeEnable();
                    CheckForHoming();
                    NotifyPropertyChanged("AxisStatus");
                }
            }
        }

        
        /// <summary>
        /// Written mostly by setStatus; the value EnableInGroup also turns off zero and mode
        /// selection.
        /// </summary>
        public override AxisGroupState AxisGroupStatus
        {
            get
            {
                return _axisGroupStatus;
            }
            set
            {
                if (_axisGroupStatus != value)
                {
                    _axisGroupStatus = value;                  
                    NotifyPropertyChanged("AxisGroupStatus");
                }
            }
        }


        /// <summary>
        /// Raw register copied from the target for display; no flag depends on it.
        /// </summary>
        public UInt32 StatusRegister
        {
            get
            {
                return _statusRegister;
            }
            set
            {
                _statusRegister = value;
                NotifyPropertyChanged("StatusRegister");
            }
        }
        
        /// <summary>
        /// Unguarded: every assignment, even of the same word, recomputes the zero, mode and homing
        /// flags from its bits.
        /// </summary>
        public UInt32 AxisPLCStatus 
        {
            get
            {
                return _axisPLCStatus;
            }
            set
            {
                _axisPLCStatus = value;              
                SetZeroEnable();
                SetModeEnable();
                CheckForHoming();
                NotifyPropertyChanged("AxisPLCStatus");
            }
        }

        public double Position
        {
            get
            {
                return _position;
            }
            set
            {
                if (_position != value)
                {
                    _position = value;
                    NotifyPropertyChanged("Position");
                }
            }
        }

        public OPM402 MotionMode
        {
            get
            {
                return _motionMode;
            }
            set
            {
                // Guarded, so the follow-up checks run only when the mode really changes.
                if (_motionMode != value)
                {
                    _motionMode = value;

                    //special case -- profile torque (no homing ,jog)
                    CheckForHoming();
                    // Refreshes the not-available message for the new mode before notifying.
                    CheckForNotAvilableMotion();
                    SetZeroEnable();
                    NotifyPropertyChanged("MotionMode");
                }
            }
        }

        /// <summary>
        /// Sets the message only when the mode is missing from AvailableMotionModes and is
        /// PROFILE_TORQUE or CYCLIC_TORQUE; in every other case the previous message stays.
        /// Example: on a non-CAN list CYCLIC_TORQUE is listed and leaves the message alone, while
        /// PROFILE_TORQUE is never listed and sets its text.
        /// </summary>
        private void CheckForNotAvilableMotion()
        {
            if (AvailableMotionModes == null)
            {
                return;
            }

            var isAvilable = AvailableMotionModes.Any(x => x.Key == MotionMode);
            if(!isAvilable)
            {
                if(MotionMode == OPM402.PROFILE_TORQUE)
                {
                    MotionNotAvilable = Resources.STR_GMAS_MODE_PROFILE_TORQUE;
                    return;
                }

                if (MotionMode == OPM402.CYCLIC_TORQUE)
                {
                    MotionNotAvilable = Resources.STR_GMAS_MODE_CYCLIC_TORQUE;
                    return;
                }
            }
        }

        /// <summary>
        /// Reading re-runs the check, which can assign a new message through the setter and raise
        /// PropertyChanged during the read.
        /// </summary>
        public string MotionNotAvilable
        {
            get
            {
                // Refresh
                CheckForNotAvilableMotion();
                return _motionNotAvilable;
            }
            set
            {
                if (_motionNotAvilable != value)
                {
                    _motionNotAvilable = value;
                    NotifyPropertyChanged("MotionNotAvilable");
                }
            }
        }

        /// <summary>
        /// Actual velocity
        /// </summary>
        public double Velocity
        {
            get
            {
                return _velocity;
            }
            set
            {
                if (_velocity != value)
                {
                    _velocity = value;
                    NotifyPropertyChanged("Velocity");
                }
            }
        }


        /// <summary>
        /// Actual current
        /// </summary>
        public float ActiveCurrent
        {
            get
            {
                return _activeCurrent;
            }
            set
            {

                // Filled from the target's ActualTorque value in the change handler and the
                // refresh.
                if (_activeCurrent != value)
                {
                    _activeCurrent = value;
                    NotifyPropertyChanged("ActiveCurrent");
                }
            }
        }

        /// <summary>
        /// Always notifies; CheckForHoming writes it on each status or mode update.
        /// </summary>
        public bool IsHomingEnable
        {
            get
            {
                return _isHomingEnable;
            }
            set
            {
                _isHomingEnable = value;
                NotifyPropertyChanged("IsHomingEnable");
            }
        }

        /// <summary>
        /// Homing is allowed only while AxisStatus is Enable, the mode is HOMING and the busy bit
        /// is clear. Example: when a new word 0x88 arrives, the AxisPLCStatus setter runs this
        /// while AxisStatus still holds the previous Enable, and the busy bit makes the result
        /// false; with 0x80 it is true.
        /// </summary>
        private void CheckForHoming()
        {
            if (this.AxisStatus == AxisState.Enable && 
                MotionMode == OPM402.HOMING)
            {
                if ((AxisPLCStatus & AXIS_BUSY) != 0)
                {
                    IsHomingEnable = false;
                }
                else
                {
                    IsHomingEnable = true;
                }
            } 
            else
            {
                IsHomingEnable = false;
            }
        }

        #endregion

        /// <summary>
        /// Control bits management    
        /// </summary>
        #region Unit controls management

        private void SetZeroEnable()
        {
            // the condition for zero is ready with regards to mode, drive state and ready bits
            if (((this.AxisPLCStatus & AXIS_READY) != 0) &&
                this.AxisGroupStatus != AxisGroupState.EnableInGroup &&
                IsEnableInGroup != true)
            {
                // The outer test needs the ready bit and no group enable, either as the current
                // AxisGroupStatus or as IsEnableInGroup remembered from the last disable. Inside
                // it, SRG networks allow zero only per the controller personality; other networks
                // allow it outright.
                if (((GMASNetworkTargetModel)_selectedTarget).Parameters.Nnc == NNC.SRG)
                {
                    // With no controller or an unknown version there is no personality to ask, so
                    // zero stays off.
                    if (GmasTarget != null && GmasTarget.Version != Resources.UnknownVersion)
                    {
                        var maestroPersonality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.MAESTRO, GmasTarget.Version) as MaestroPersonality;
                        // Zero is offered only when the SET_POS parameter is writable in the
                        // personality for this device type and version.
                        IsZeroEnable = !maestroPersonality.ParametersDictionary["SET_POS"].IsReadOnlyParameter;
                    }
                    else
                    {
                        IsZeroEnable = false;
                    }
                }
                else
                {
                    IsZeroEnable = true;
                }    
            }
            else
            {
                IsZeroEnable = false;
            }
        }

        /// <summary>
        /// Mode selection needs a connected axis, no stop bit, the ready or disabled bit, and an
        /// AxisGroupStatus other than EnableInGroup. Example: word 0x280 with the axis enabled
        /// outside a group gives true; 0x380 gives false because AXIS_IN_STOP is set.
        /// </summary>
        private void SetModeEnable()
        {
            if (AxisStatus == AxisState.Disconnected)
            {
                IsModeEnable = false;
            }
            else if ((AxisPLCStatus & AXIS_IN_STOP) != 0)
            {
                IsModeEnable = false;
            }
            else
            {
                if (((AxisPLCStatus & AXIS_READY) != 0) ||
                    ((AxisPLCStatus & AXIS_IN_DISABLED) != 0))
                {
                    if (AxisGroupStatus != AxisGroupState.EnableInGroup)
                    {
                        IsModeEnable = true;
                    }
                    else
                    {
                        IsModeEnable = false;
                    }
                }
                else
                {
                    IsModeEnable = false;
                }
            }
        }
        #endregion

        #region PropertyChanged

        /// <summary>
        /// Receives PropertyChanged from whichever target OnSelectedTargetChanged subscribed and
        /// copies the named value into the matching property; any other name returns without
        /// effect.
        /// </summary>
        private void AxisMotionToolModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (sender is GMASNetworkTargetModel)
            {
                switch (e.PropertyName)
                {
                    case "ActualPosition":
                        Position = (sender as GMASNetworkTargetModel).ActualPosition;
                        break;

                    case "ActualVelocity":
                        Velocity = (sender as GMASNetworkTargetModel).ActualVelocity;
                        break;

                    case "ActualTorque":
                        ActiveCurrent = (sender as GMASNetworkTargetModel).ActualTorque;
                        break;

                    case "MotionMode":

                        MotionMode = (sender as GMASNetworkTargetModel).MotionMode;
                        break;

                    case "AxisStatus":
                        // The raw word is stored before it is decoded, so flags computed by the
                        // AxisPLCStatus setter see the previous AxisStatus and are computed again
                        // only if the decoded state differs.
                        AxisPLCStatus = (sender as GMASNetworkTargetModel).AxisStatus;
                        AxisStatus = GetAxisState(AxisPLCStatus);
                        break;

                    case "StatusRegister":
                        StatusRegister = (sender as GMASNetworkTargetModel).StatusRegister;
                        break;
                    default:
                        return;
                }

            }
            else if (sender is GMASGroupTargetModel)
            {
                switch (e.PropertyName)
                {
                    case "AxisStatus":
                        // The group's GroupState is cast through int to ulong so its bits can be
                        // tested against the GROUP_ constants; the result goes to AxisStatus, so a
                        // group also drives setStatus.
                        AxisStatus = GetGroupState((ulong)((int)((sender as GMASGroupTargetModel).CurrentStatus.GroupState)));
                        break;

                    case "ActualVelocity":
                        // Any fractional part is dropped by the int cast before the value is
                        // stored.
                        Velocity = (int)((GMASGroupTargetModel)sender).MmcGroup.Velocity;
                        break;
                    default:
                        return;
                }
            }
        }


        #endregion

        #region Refreshing

        /// <summary>
        /// Update GUI of the single axis once
        /// </summary>
        public void RefreshParametersOnce()
        {
            //group axes
            if (this.IsGroup)
            {
                // For a group only the status is read; position, velocity and current are reset to
                // zero whether or not the group is live.
                GMASGroupTargetModel targetModelGroup = SelectedTarget as GMASGroupTargetModel;
                if (targetModelGroup == null)
                {
                    return;
                }
                else
                {
                    // A target counts as live only when its name is not "None", it is connected,
                    // and the controller is present, connected and in operational mode; otherwise
                    // it shows as Disconnected.
                    if ((targetModelGroup != null) &&
                        (!"None".Equals(targetModelGroup.Name)) &&
                        (targetModelGroup.Connected) &&
                        (GmasTarget != null) &&
                        (GmasTarget.IsOperationalMode) &&
                        (GmasTarget.Connected))
                    {
                        Position = 0;
                        Velocity = 0;
                        ActiveCurrent = 0;
                        this.AxisStatus = GetGroupState((ulong)((int)(targetModelGroup.CurrentStatus.GroupState)));
                    }
                    else
                    {
                        Position = 0;
                        Velocity = 0;
                        ActiveCurrent = 0;
                        this.AxisStatus = AxisState.Disconnected;
                    }
                }
            }
            else
            {
                GMASNetworkTargetModel targetModel = SelectedTarget as GMASNetworkTargetModel;
                if (targetModel == null)
                {
                    return;
                }
                else
                {
                    // Same liveness test as the group branch; a live axis copies every value,
                    // storing the PLC word before decoding it.
                    if ((targetModel != null) &&
                        (!"None".Equals(targetModel.Name)) &&
                        (targetModel.Connected) &&
                        (GmasTarget != null) &&
                        (GmasTarget.IsOperationalMode) &&
                        GmasTarget.Connected)
                    {
                        //initiate the values
                        Position = targetModel.ActualPosition;
                        Velocity = targetModel.ActualVelocity;
                        ActiveCurrent = targetModel.ActualTorque;
                        AxisPLCStatus = targetModel.AxisStatus;
                        this.AxisStatus = GetAxisState(AxisPLCStatus);
                        StatusRegister = targetModel.StatusRegister;
                    }
                    else
                    {
                        Position = 0;
                        Velocity = 0;
                        ActiveCurrent = 0;
                        // The disabled bit stands as the PLC word so the bit tests see a disabled
                        // axis; the following Disconnected state then turns mode selection off and
                        // sets AxisGroupStatus to Disconnected.
                        AxisPLCStatus = AXIS_IN_DISABLED;
                        AxisStatus = AxisState.Disconnected;
                    }

                    // initiate the mode
                    if (targetModel.MotionMode != OPM402.NA)
                    {
                        MotionMode = targetModel.MotionMode;
                    }
                    else
                    {
                        // NA from the target means no known mode, so a default is chosen:
                        // PROFILE_POSITION when IsCanMaestro() is true, CYCLIC_POSITION otherwise,
                        // each present in that controller's mode list. This block runs whether or
                        // not the axis is live.
                        if (GmasTarget != null && GmasTarget.IsCanMaestro())
                        {
                            MotionMode = OPM402.PROFILE_POSITION;
                        }
                        else
                        {
                            MotionMode = OPM402.CYCLIC_POSITION;
                        }
                    }
                }
            }
        }

        #endregion

        #region Synchronized member

        /// <summary>
        /// is the axis part of group of axes
        /// </summary>
        public bool IsEnableInGroup
        {
            // Remembers whether the axis was EnableInGroup when last disabled, so setStatus can
            // restore EnableInGroup when it becomes Enable again; it also blocks zero in
            // SetZeroEnable.
            get { return _isEnableInGroup; }
            set { _isEnableInGroup = value; }
        }
        private bool _isEnableInGroup;


        #endregion

        #region Axis Status management

        /// <summary>
        /// Maps a new AxisState onto AxisGroupStatus; values without a case leave it unchanged.
        /// Example: EnableInGroup followed by Disabled sets IsEnableInGroup true and the group
        /// status Disabled, and a later Enable restores EnableInGroup rather than Enable.
        /// </summary>
        private void setStatus(AxisState value)
        {
            if ((this.AxisGroupStatus == AxisGroupState.EnableInGroup) && value != AxisState.Disabled && value != AxisState.Disconnected)
            {
                return;
            }
            // synchronization between group of axes status end single axis status
            switch (value)
            {
                case AxisState.Disabled:
                    // Must be read before the next line overwrites AxisGroupStatus.
                    IsEnableInGroup = (this.AxisGroupStatus == AxisGroupState.EnableInGroup);
                    this.AxisGroupStatus = AxisGroupState.Disabled;
                    break;
                case AxisState.Disconnected:
                    this.AxisGroupStatus = AxisGroupState.Disconnected;
                    break;
                case AxisState.Enable:
                    if (IsEnableInGroup)
                    {
                        this.AxisGroupStatus = AxisGroupState.EnableInGroup;
                    }
                    else
                    {
                        this.AxisGroupStatus = AxisGroupState.Enable;
                    }
                    break;
                case AxisState.InMotion:
                    this.AxisGroupStatus = AxisGroupState.InMotion;
                    break;
                case AxisState.Stopping:
                    this.AxisGroupStatus = AxisGroupState.Stopping;
                    break;
            }
        }

        #endregion

        #region Initialization
        /// <summary>
        /// Builds a new list on each call, replacing the previous one: four modes when
        /// IsCanMaestro() is true, six including the cyclic modes otherwise. Neither list holds
        /// PROFILE_TORQUE, so CheckForNotAvilableMotion reports it on every controller.
        /// </summary>
        private void InitDriveAvailableValues()
        {
            if (GmasTarget == null)
            {
                return;
            }
            if (GmasTarget != null && GmasTarget.IsCanMaestro())
            {
                AvailableMotionModes = new List<KeyValuePair<OPM402, string>>();
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.PROFILE_POSITION, Resources.STR_GMAS_MODE_PROFILE_POSITION));
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.PROFILE_VELOCITY, Resources.STR_GMAS_MODE_PROFILE_VELOCITY));
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.HOMING, Resources.STR_GMAS_MODE_HOMING));
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.INTERPOLATED_POSITION, Resources.STR_GMAS_MODE_INTERPOLATED_POSITION));
            }
            else
            {
                AvailableMotionModes = new List<KeyValuePair<OPM402, string>>();
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.PROFILE_POSITION, Resources.STR_GMAS_MODE_PROFILE_POSITION));
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.PROFILE_VELOCITY, Resources.STR_GMAS_MODE_PROFILE_VELOCITY));
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.HOMING, Resources.STR_GMAS_MODE_HOMING));
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.CYCLIC_POSITION, Resources.STR_GMAS_MODE_CYCLIC_POSITION));
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.CYCLIC_VELOCITY, Resources.STR_GMAS_MODE_CYCLIC_VELOCITY));
                AvailableMotionModes.Add(new KeyValuePair<OPM402, string>(OPM402.CYCLIC_TORQUE, Resources.STR_GMAS_MODE_CYCLIC_TORQUE));

            }
        }
        #endregion

        #region Status management

        /// <summary>
        /// Tests in priority order: error or disabled give Disabled, stop gives Stopping, any of
        /// bits 0, 1, 2, 4, 5, 6 or busy gives InMotion, and anything else gives Enable. Example:
        /// 0x180 gives Stopping, 0x80 gives Enable.
        /// </summary>
        private AxisState GetAxisState(uint plcStatus)
        {
            if ((plcStatus & AXIS_IN_ERROR) != 0)
            {
                return AxisState.Disabled;
            }
            else if ((plcStatus & AXIS_IN_DISABLED) != 0)
            {
                return AxisState.Disabled;
            }
            else if ((plcStatus & AXIS_IN_STOP) != 0)
            {
                return AxisState.Stopping;
            }
            else if (((plcStatus & AXIS_MOTION_BIT_1) != 0) ||
                     ((plcStatus & AXIS_MOTION_BIT_0) != 0) ||
                     ((plcStatus & AXIS_MOTION_BIT_2) != 0) ||
                     ((plcStatus & AXIS_MOTION_BIT_5) != 0) ||
                     ((plcStatus & AXIS_MOTION_BIT_6) != 0) ||
                     ((plcStatus & AXIS_MOTION_BIT_4) != 0) ||
                     ((plcStatus & AXIS_BUSY) != 0)
                     )
            {
                return AxisState.InMotion;
            }
            else
            {
                return AxisState.Enable;
            }
        }

        /// <summary>
        /// Same priority for the group bits, returning an AxisState: error or disabled give
        /// Disabled, stop gives Stopping, busy or motion give InMotion, else Enable. Example:
        /// 0x9000 has stop and motion set and yields Stopping.
        /// </summary>
        private AxisState GetGroupState(ulong plcStatus)
        {
            if ((plcStatus & GROUP_IN_ERROR) != 0)
            {
                return AxisState.Disabled;
            }
            else if ((plcStatus & GROUP_IN_DISABLED) != 0)
            {
                return AxisState.Disabled;
            }
            else if ((plcStatus & GROUP_IN_STOP) != 0)
            {
                return AxisState.Stopping;
            }
            else if (((plcStatus & GROUP_BUSY) != 0) ||
                     ((plcStatus & GROUP_IN_MOTION) != 0)
                     )
            {
                return AxisState.InMotion;
            }
            else
            {
                return AxisState.Enable;
            }
        }

        #endregion

        #region Overrides

        /// <summary>
        /// Unsubscribes the old target, subscribes the new one, lets the base class handle the
        /// selection, then reads the new target once, rebuilds the mode list and raises the
        /// axis-changed event.
        /// </summary>
        protected override void OnSelectedTargetChanged(TargetSelectionEventArgs e)
        {
            if ((e.OldTarget != null))
            {
                if (e.OldTarget != null)
                {
                    // Removing through a new delegate instance works because delegates compare
                    // equal by target object and method.
                    e.OldTarget.PropertyChanged -= new PropertyChangedEventHandler(AxisMotionToolModel_PropertyChanged);
                }

                // Group targets publish GroupState through their CurrentStatus object, which needs
                // its own subscription.
                if (e.OldTarget is GMASGroupTargetModel)
                {
                    ((GMASGroupTargetModel)e.OldTarget).CurrentStatus.PropertyChanged -= new PropertyChangedEventHandler(CurrentStatus_PropertyChanged);
                }

                var targetChild = e.OldTarget as GMASChildTargetModel;
                if (targetChild != null)
                {
                    GMASGroupTargetModel targetModelGroupChild = targetChild.Parent as GMASGroupTargetModel;
                }
            }
            //new target
            if (e.NewTarget != null)
            {
                if (e.NewTarget != null)
                {
                    e.NewTarget.PropertyChanged += new PropertyChangedEventHandler(AxisMotionToolModel_PropertyChanged);
                }


                if (e.NewTarget is GMASGroupTargetModel)
                {
                    ((GMASGroupTargetModel)e.NewTarget).CurrentStatus.PropertyChanged += new PropertyChangedEventHandler(CurrentStatus_PropertyChanged);
                    // Set here so RefreshParametersOnce below takes the group path.
                    this.IsGroup = true;
                  
                    // The axis-type event fires only when moving from a non-group target to a
                    // group, not on a first selection.
                    if ((e.OldTarget != null) && !(e.OldTarget is GMASGroupTargetModel))
                    {
                        RaiseSelectedAxisTypeChanged();
                    }
                }
                else
                {
                    IsGroup = false;
                }

                var targetChild = e.NewTarget as GMASChildTargetModel;
                if (targetChild != null)
                {
                    GMASGroupTargetModel targetModelGroupChild = targetChild.Parent as GMASGroupTargetModel;
                }
            }

            base.OnSelectedTargetChanged(e);
            NotifyPropertyChanged("SelectedTarget");
            // Reads IsGroup, set above, to pick the group or single-axis path.
            RefreshParametersOnce();
            // Rebuilt on every selection because the list depends on GmasTarget.IsCanMaestro().
            InitDriveAvailableValues();
            RaiseSelectedAxisChanged();

        }

        #endregion

        #region Enumrators

        /// <summary>
        /// Home types
        /// </summary>

        public enum FLS_RLS
        {
            None = 0x0,
            SFLS = 0x1,
            SRLS = 0x2,
            HFLS = 0x3,
            HRLS = 0x4,

        }

        #endregion //Enumrators
        
    }
}
