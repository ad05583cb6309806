/*
 * Holds one row of a path simulation table, which links a target (a single axis, a group of axes,
 * or a placeholder for a target that is no longer valid) to a motion command. Position, velocity,
 * acceleration and the per-axis position array are kept in step with the command's property list
 * in both directions. Property setters write row values into the command, and the command's change
 * events write values back into the row. Equality and sequence checks stop that loop from
 * repeating. The row also derives the axis count and the coordinate-system mode from the target
 * and the command, and it forwards target changes and invalidation to subscribers.
 */
using SyreLio.Core.Base;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.GmasScriptManager.Model.Commands;
using SyreLio.Core;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Core.Base.Elements;
using SyreLio.PathEditor.Model.Properties;
using SyreLio.Communication.Base;

namespace SyreLio.PathEditor.Model
{
    [Serializable]
    public class PathSimulationTableRowModel : TableRowModel, ICloneable
    {
        /// <summary>
        /// Backing delegate for SelectedTargetChanged, which OnTargetChanged invokes after each
        /// accepted Target change.
        /// </summary>
        private event TargetSelectionChangeHandler TargetChanged;

        public event TargetSelectionChangeHandler SelectedTargetChanged
        {
            // Lock-free subscribe: the combined delegate is stored only if the field still holds
            // the delegate read before; otherwise the loop retries with the newer value, so a
            // concurrent add or remove is not lost.
            add
            {
                var targetChanged = TargetChanged;
                TargetSelectionChangeHandler prevTargetChanged;
                do
                {
                    prevTargetChanged = targetChanged;
                    TargetSelectionChangeHandler newTargetChanged = (TargetSelectionChangeHandler)Delegate.Combine(prevTargetChanged, value);
                    targetChanged = System.Threading.Interlocked.CompareExchange(ref TargetChanged, newTargetChanged, prevTargetChanged);
                }
                while (targetChanged != prevTargetChanged);
            }

            // Same compare-and-swap retry as add, using Delegate.Remove; removing a handler that
            // was never added leaves the field unchanged and exits on the first pass.
            remove
            {
                var targetChanged = TargetChanged;
                TargetSelectionChangeHandler prevTargetChanged;
                do
                {
                    prevTargetChanged = targetChanged;
                    TargetSelectionChangeHandler newTargetChanged = (TargetSelectionChangeHandler)Delegate.Remove(prevTargetChanged, value);
                    targetChanged = System.Threading.Interlocked.CompareExchange(ref TargetChanged, newTargetChanged, prevTargetChanged);
                }
                while (targetChanged != prevTargetChanged);
            }
        }

        /// <summary>
        /// Backing delegate for TargetBecameInValid, raised only by OnTargetBecameInValid.
        /// </summary>
        private event EventHandler TargetTurnedInValid;

        /// <summary>
        /// Uses the same compare-and-swap accessors as SelectedTargetChanged.
        /// </summary>
        public event EventHandler TargetBecameInValid
        {
            add
            {
                var localTargetTurnedInValid = TargetTurnedInValid;
                EventHandler prevTargetTurnedInValid;
                do
                {
                    prevTargetTurnedInValid = localTargetTurnedInValid;
                    EventHandler newTargetTurnedInValid = (EventHandler)Delegate.Combine(prevTargetTurnedInValid, value);
                    localTargetTurnedInValid = System.Threading.Interlocked.CompareExchange(ref TargetTurnedInValid, newTargetTurnedInValid, prevTargetTurnedInValid);
                }
                while (localTargetTurnedInValid != prevTargetTurnedInValid);
            }

            remove
            {
                var localTargetTurnedInValid = TargetTurnedInValid;
                EventHandler prevTargetTurnedInValid;
                do
                {
                    prevTargetTurnedInValid = localTargetTurnedInValid;
                    EventHandler newTargetTurnedInValid = (EventHandler)Delegate.Remove(prevTargetTurnedInValid, value);
                    localTargetTurnedInValid = System.Threading.Interlocked.CompareExchange(ref TargetTurnedInValid, newTargetTurnedInValid, prevTargetTurnedInValid);
                }
                while (localTargetTurnedInValid != prevTargetTurnedInValid);
            }
        }

        /// <summary>
        /// True for a real group target, or for a placeholder created with isGroup set; a null
        /// target gives false.
        /// </summary>
        public bool IsGroupTarget
        {
            get
            {
                return (Target != null) && (Target is GMASGroupTargetModel || (Target is InvalidTarget && (Target as InvalidTarget).IsGroup));
            }
        }

        public bool IsInValidTarget
        {
            get
            {
                return (Target != null) && (Target as InvalidTarget != null);
            }
        }

        /// <summary>
        /// Row flag; changes are reported with the previous value through RaiseExPropertyChanged,
        /// and setting the same value raises nothing.
        /// </summary>
        bool _comment;
        public bool Comment
        {
            get
            {
                return _comment;
            }
            set
            {
                if (_comment != value)
                {
                    var oldValue = _comment;
                    _comment = value;

                    RaiseExPropertyChanged("Comment", oldValue);
                }
            }
        }

        /// <summary>
        /// Row flag with the same change reporting as Comment.
        /// </summary>
        bool _wait;
        public bool Wait
        {
            get
            {
                return _wait;
            }
            set
            {
                if (_wait != value)
                {
                    var oldValue = _wait;
                    _wait = value;

                    RaiseExPropertyChanged("Wait", oldValue);
                }
            }
        }

        /// <summary>
        /// Assignments are dropped while IgnoreChanges is set. OnTargetChanged runs before the
        /// Target notification, so listeners already see the updated NumOfAxes, Positions and
        /// SelectedMotionCommand.
        /// </summary>
        TargetModel _target;
        public TargetModel Target
        {
            get
            {
                return _target;
            }
            set
            {
                if (!IgnoreChanges && _target != value)
                {
                    var oldTarget = _target;
                    _target = value;

                    OnTargetChanged(oldTarget, _target);

                    RaiseExPropertyChanged("Target", oldTarget);
                }

            }
        }


        /// <summary>
        /// The parameter hides the field of the same name, but both hold the new target here, so
        /// Target and _target agree.
        /// </summary>
        private void OnTargetChanged(TargetModel oldTarget, TargetModel _target)
        {
            RaisePropertyChanged("IsGroupTarget");

            // A null target or any non-group target has no axis array. For example, switching from
            // a group to a single axis sets Positions to null and NumOfAxes to 0, unless the new
            // target is a placeholder.
            if (_target == null || _target.TargetType != TargetType.Group)
            {
                if (_target == null)
                {
                    // Only a null target clears the chosen command name; a non-group target keeps
                    // it.
                    SelectedMotionCommand = null;                    
                }

                if (!(Target is InvalidTarget))
                {
                    Positions = null;
                    NumOfAxes = 0;
                }
            }
            else
            {
                // A group of, for example, 3 axes sets NumOfAxes to 3 and resets the row to ACS
                // mode.
                if ((Target is GMASGroupTargetModel))
                {
                    IsACS_Mode = true;
                    NumOfAxes = (Target as GMASGroupTargetModel).Axes.Count;
                }
            }
            // Runs after both branches, so a placeholder always reports the axis count it was
            // given, whatever the type checks above set.
            if (Target is InvalidTarget)
            {
                NumOfAxes = (Target as InvalidTarget).NumOfAxes;
            }

            
            
            // Subscribers are notified last, after every derived property has been updated.
            if (TargetChanged != null)
                TargetChanged(this, new TargetSelectionEventArgs(oldTarget, _target));
        }


        /// <summary>
        /// Starts true; a group target resets it to true, and a multi-axis command's CoordSystem
        /// value overrides it.
        /// </summary>
        private bool _isACS_Mode = true;

        /// <summary>
        /// True when the command's coordinate system equals MC_ACS_COORD.
        /// </summary>
        public bool IsACS_Mode
        {
            get
            {
                return _isACS_Mode;
            }
            set
            {
                if (_isACS_Mode != value)
                {
                    _isACS_Mode = value;
                    RaisePropertyChanged("IsACS_Mode");
                }
            }
        }

        int _numOfAxes;

        /// <summary>
        /// Number of axes the row's target drives; 0 when there is no group or placeholder target.
        /// </summary>
        public int NumOfAxes
        {
            get
            {
                return _numOfAxes;
            }
            set
            {
                if (_numOfAxes != value)
                {
                    _numOfAxes = value;
                    RaisePropertyChanged("NumOfAxes");
                }
            }
        }

        /// <summary>
        /// Name of the chosen motion command, kept apart from the MotionCommand object; a null
        /// Target clears it.
        /// </summary>
        string _selectedMotionCommand;

        public string SelectedMotionCommand
        {
            get
            {
                return _selectedMotionCommand;
            }
            set
            {
                if (_selectedMotionCommand != value)
                {
                    var oldValue = _selectedMotionCommand;
                    _selectedMotionCommand = value;

                    RaiseExPropertyChanged("SelectedMotionCommand", oldValue);
                }
            }
        }

        FunctionBlockDependentCommand _motionCommand;
        /// <summary>
        /// Dropped while IgnoreChanges is set. Handlers are moved from the old command to the new
        /// one, so the row only hears events from its current command.
        /// </summary>
        public FunctionBlockDependentCommand MotionCommand
        {
            get
            {
                return _motionCommand;
            }
            set
            {
                if (!IgnoreChanges && _motionCommand != value)
                {
                    if (_motionCommand != null)
                    {
                        _motionCommand.PropItemModelValueChangedEvent -= new PropItemModelValueChanged(_motionCommand_PropItemModelValueChangedEvent);
                        _motionCommand.ScriptArrayPropItemChangedHandler -= new ScriptArrayPropItemChanged(_motionCommand_ScriptArrayPropItemChangedHandler);
                    }

                    var oldValue = _motionCommand;
                    _motionCommand = value;
                    if (_motionCommand != null)
                    {
                        // Each handler is removed before it is added, so it is attached only once,
                        // even if the command already carries it.
                        _motionCommand.PropItemModelValueChangedEvent -= new PropItemModelValueChanged(_motionCommand_PropItemModelValueChangedEvent);
                        _motionCommand.PropItemModelValueChangedEvent += new PropItemModelValueChanged(_motionCommand_PropItemModelValueChangedEvent);
                        _motionCommand.ScriptArrayPropItemChangedHandler -= new ScriptArrayPropItemChanged(_motionCommand_ScriptArrayPropItemChangedHandler);
                        _motionCommand.ScriptArrayPropItemChangedHandler += new ScriptArrayPropItemChanged(_motionCommand_ScriptArrayPropItemChangedHandler);

                        // Pulls the command's current values into the row. Because _motionCommand
                        // is already the new command, each row setter writes its value back into
                        // that same command.
                        SetPropertiesByMotionCommand();
                    }
                    else
                    {
                        // With no command the row values are cleared; the setters find
                        // MotionCommand null and write nothing.
                        Position = null;
                        Positions = null;
                        Acceleration = null;
                        Velocity = null;
                    }
                    RaiseExPropertyChanged("MotionCommand", oldValue);
                }
            }
        }

        /// <summary>
        /// Array edits on the command are copied with ToArray, so the row never shares the
        /// command's array; the Positions setter writes back only if the padded contents differ.
        /// </summary>
        void _motionCommand_ScriptArrayPropItemChangedHandler(IPropItem propItem, int index, object oldValue, Array array, ScriptCommand command)
        {

            if (propItem.Name == "PositionArray" ||
                propItem.Name == "DistanceArray")
            {
                Positions = (array as double[]).ToArray();
            }

        }

        /// <summary>
        /// Each value is read from a primary property, then from a fallback (Distance,
        /// VelocityTorque, AccelerationTorque), and set to null when neither lookup gives an
        /// IPropItem. The float casts unbox, so the stored value must be a boxed float.
        /// </summary>
        private void SetPropertiesByMotionCommand()
        {

            var posIPropItem = _motionCommand.PropertyList["Position"] as IPropItem;
            if (posIPropItem != null)
            {
                Position = (double?)posIPropItem.GetValue();
            }
            else
            {
                posIPropItem = _motionCommand.PropertyList["Distance"] as IPropItem;

                if (posIPropItem != null)
                {
                    Position = (double?)posIPropItem.GetValue();
                }
                else
                {
                    Position = null;
                }
            }

            var velIPropitem = _motionCommand.PropertyList["Velocity"] as IPropItem;
            if (velIPropitem != null)
            {
                Velocity = (float)velIPropitem.GetValue();
            }
            else
            {
                velIPropitem = _motionCommand.PropertyList["VelocityTorque"] as IPropItem;
                if (velIPropitem != null)
                {
                    Velocity = (float)velIPropitem.GetValue();
                }
                else
                {
                    Velocity = null;
                }
            }

            var accIPropItem = _motionCommand.PropertyList["Acceleration"] as IPropItem;
            if (accIPropItem != null)
            {

                Acceleration = (float)accIPropItem.GetValue();
            }
            else
            {
                accIPropItem = _motionCommand.PropertyList["AccelerationTorque"] as IPropItem;

                if (accIPropItem != null)
                {
                    Acceleration = (float)accIPropItem.GetValue();
                }
                else
                {
                    Acceleration = null;
                }
            }
            // Only multi-axis commands carry a coordinate system and a position array; every other
            // command clears Positions.
            if (_motionCommand is MultiAxesCommand)
            {
                var coordSystemValue = _motionCommand.PropertyList["CoordSystem"] as IPropItem;
                if (coordSystemValue != null)
                {
                    bool isACS_Mode = (MC_COORD_SYSTEM_ENUM)coordSystemValue.GetValue() == MC_COORD_SYSTEM_ENUM.MC_ACS_COORD;
                    IsACS_Mode = isACS_Mode;
                }

                // PositionArray is tried first and DistanceArray second, the same order the
                // Positions setter uses when it writes back.
                IPropItem posArrayValue = MotionCommand.PropertyList["PositionArray"] as IPropItem;

                if (posArrayValue == null)
                {
                    posArrayValue = MotionCommand.PropertyList["DistanceArray"] as IPropItem;
                }

                if (posArrayValue != null)
                {
                    double[] positionValue = posArrayValue.GetValue() as double[];
                    Positions = positionValue;
                }
                else
                {
                    Positions = null;
                }
            }
            else
            {
                Positions = null;
            }
        }

        /// <summary>
        /// Handles single-value edits made on the command. Names not listed here are ignored.
        /// </summary>
        private void _motionCommand_PropItemModelValueChangedEvent(object value, string name, ScriptCommand command)
        {
            switch (name)
            {
                case "Position":
                case "Distance":
                    Position = (double?)value;
                    break;

                case "Velocity":
                case "VelocityTorque":
                    // Velocity and acceleration go through ToString and float.Parse, so any boxed
                    // numeric type whose text parses as a float is accepted.
                    Velocity = float.Parse(value.ToString());
                    break;

                case "Acceleration":
                case "AccelerationTorque":
                    Acceleration = float.Parse(value.ToString());
                    break;

                case "CoordSystem":
                    bool isACS_Mode = (MC_COORD_SYSTEM_ENUM)value == MC_COORD_SYSTEM_ENUM.MC_ACS_COORD;
                    IsACS_Mode = isACS_Mode;
                    break;

                case "PositionArray":
                case "DistanceArray":

                    // The array is assigned as-is, not copied; if it is the same reference already
                    // held, the Positions setter does nothing.
                    double[] posValue = value as double[];
                    Positions = posValue;


                    break;
            }
        }

        double? _startPosition;
        /// <summary>
        /// Value is kept only on the row and is never written to the motion command.
        /// </summary>
        public double? StartPosition
        {
            get
            {
                return _startPosition;
            }
            set
            {
                if (_startPosition != value)
                {
                    var oldValue = _startPosition;
                    _startPosition = value;

                    RaiseExPropertyChanged("StartPosition", oldValue);
                }
            }
        }

        double?[] _startPositions;
        /// <summary>
        /// Changes are detected by array reference, so editing an element in place raises no
        /// notification.
        /// </summary>
        public double?[] StartPositions
        {
            get
            {
                return _startPositions;
            }
            set
            {
                if (_startPositions != value)
                {
                    var oldValue = _startPositions;
                    _startPositions = value;

                    RaiseExPropertyChanged("StartPositions", oldValue);
                }
            }
        }

        double[] _positions;

        /// <summary>
        /// Only a different array reference is accepted. When the command has a position or
        /// distance array, the value is copied into a 16-element array padded with zeros. For
        /// example, {1, 2, 3} becomes {1, 2, 3, 0, ..., 0}. Array.Copy throws if the value has more
        /// than 16 elements.
        /// </summary>
        public double[] Positions
        {
            get
            {
                return _positions;
            }
            set
            {
                if (_positions != value)
                {
                    _positions = value;

                    if (MotionCommand != null)
                    {
                        var posArrayValue = MotionCommand.PropertyList["PositionArray"] as IPropItem;

                        if (posArrayValue == null)
                        {
                            posArrayValue = MotionCommand.PropertyList["DistanceArray"] as IPropItem;
                        }

                        if (posArrayValue != null && value != null)
                        {
                            double[] posArray = new double[16];
                            Array.Copy(value, posArray, value.Length);
                            double[] oldPosArray = posArrayValue.GetValue() as double[];

                            // Writing only when the contents differ stops the command's change
                            // event from echoing the same values back in a loop. The row keeps the
                            // unpadded array it was given.
                            if (!oldPosArray.SequenceEqual(posArray))
                            {
                                posArrayValue.SetValue(posArray);
                            }
                        }
                    }

                    RaisePropertyChanged("Positions");
                }
            }
        }


        double? _position;

        /// <summary>
        /// There is no equality check, so every assignment writes to the command's Position (or
        /// else Distance) property and raises PropertyChanged, even when the value is unchanged.
        /// </summary>
        public double? Position
        {
            get
            {
                return _position;
            }
            set
            {
                _position = value;

                if (MotionCommand != null)
                {
                    var posValue = MotionCommand.PropertyList["Position"] as IPropItem;
                    if (posValue == null)
                    {
                        posValue = MotionCommand.PropertyList["Distance"] as IPropItem;
                    }


                    if (posValue != null)
                    {
                        posValue.SetValue(value);
                    }
                }
                RaisePropertyChanged("Position");
            }
        }

        float? acceleration;

        /// <summary>
        /// Only a changed value is stored, written back and announced.
        /// </summary>
        public float? Acceleration
        {
            get
            {
                return acceleration;
            }
            set
            {
                if (acceleration != value)
                {
                    acceleration = value;

                    if (MotionCommand != null)
                    {
                        // Acceleration and velocity write back to Acceleration and Velocity first,
                        // then to AccelerationTorque or VelocityTorque.
                        var accValue = MotionCommand.PropertyList["Acceleration"] as IPropItem;
                        if (accValue == null)
                        {
                            accValue = MotionCommand.PropertyList["AccelerationTorque"] as IPropItem;
                        }

                        if (accValue != null)
                        {
                            accValue.SetValue(value);
                        }
                    }

                    RaisePropertyChanged("Acceleration");
                }
            }
        }

        float? velocity;

        /// <summary>
        /// Only a changed value is stored and written to Velocity, or else to VelocityTorque.
        /// </summary>
        public float? Velocity
        {
            get
            {
                return velocity;
            }
            set
            {
                if (velocity != value)
                {
                    velocity = value;

                    if (MotionCommand != null)
                    {
                        var velValue = MotionCommand.PropertyList["Velocity"] as IPropItem;
                        if (velValue == null)
                        {
                            velValue = MotionCommand.PropertyList["VelocityTorque"] as IPropItem;
                        }

                        if (velValue != null)
                        {
                            velValue.SetValue(value);
                        }
                    }

                    RaisePropertyChanged("Velocity");
                }
            }
        }

        /// <summary>
        /// MemberwiseClone makes a shallow copy, so array fields such as Positions and
        /// StartPositions are shared with the original.
        /// </summary>
        public object Clone()
        {
            PathSimulationTableRowModel copy = base.MemberwiseClone() as PathSimulationTableRowModel;
            //removeEventHandler
            copy.TargetChanged = null;
            // The copy starts with no subscribers, so events on the copy do not reach handlers of
            // the original row.
            copy.TargetTurnedInValid = null;
            if (MotionCommand != null)
            {
                // Assigned through the setter, so the copy subscribes to its own cloned command
                // and reloads its values from it. If IgnoreChanges is set on the copy, the setter
                // skips this and the copy keeps the original's command.
                copy.MotionCommand = MotionCommand.Clone() as FunctionBlockDependentCommand;
            }
            return copy;
        }

        /// <summary>
        /// Invalidation handlers run with IgnoreChanges forced on, so any Target or MotionCommand
        /// they assign is dropped. The flag is restored before the placeholder is assigned, which
        /// means the final assignment itself still obeys the caller's IgnoreChanges.
        /// </summary>
        public void OnTargetBecameInValid(InvalidTarget invalidTarget)
        {
            bool localIgnoreChange = IgnoreChanges;
            IgnoreChanges = true;
            // Raised only when someone has subscribed to TargetBecameInValid.
            var localTargetTurnedInValid = TargetTurnedInValid;
            if (localTargetTurnedInValid != null)
                localTargetTurnedInValid(this, EventArgs.Empty);
            IgnoreChanges = localIgnoreChange;
            Target = invalidTarget;
        }
    }

    /// <summary>
    /// Placeholder target that keeps the source name, the group flag and the axis count of a target
    /// that is no longer valid, so the row can still show it.
    /// </summary>
    public class InvalidTarget : GMASChildTargetModel
    {
        public bool IsGroup
        {
            get; set;
        }

        /// <summary>
        /// Copied into the row's NumOfAxes whenever this placeholder becomes the row's Target.
        /// </summary>
        public int NumOfAxes
        {
            get; set;
        }

        public string SourceName
        {
            get; set;
        }

        /// <summary>
        /// The parent is dereferenced to read its name, so it must not be null. The display name is
        /// built by formatting the group or axis resource string with sourceName.
        /// </summary>
        public InvalidTarget(string sourceName, bool isGroup, TargetModel parent)
        {
            Parent = parent;
            ParentGMASName = parent.Name;

            IsGroup = isGroup;
            SourceName = sourceName;
            Name = String.Format(isGroup ? Resources.InvalidGroup : Resources.InvalidAxis, sourceName);
        }

        public override ICommunication Communication
        {
            get
            {
                throw new NotImplementedException();
            }
            set
            {
                throw new NotImplementedException();
            }
        }

        public override bool Connect()
        {
            throw new NotImplementedException();
        }

        public override void Disconnect()
        {
            throw new NotImplementedException();
        }

        public override bool Connected
        {
            get { throw new NotImplementedException(); }
        }
    }

    /// <summary>
    /// Observable pair of an axis name and an optional value.
    /// </summary>
    public class AxisValue : ObservableObject
    {
        private string _name;

        public AxisValue()
        {
        }

        public AxisValue(string name, double? value)
        {
            Name = name;
            Value = value;
        }

        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the name is unchanged.
        /// </summary>
        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                _name = value;
                RaisePropertyChanged("Name");
            }
        }

        private Nullable<double> _value;

        /// <summary>
        /// Null means no value; like Name, every assignment raises PropertyChanged without
        /// comparing values.
        /// </summary>
        public Nullable<double> Value
        {
            get
            {
                return _value;
            }
            set
            {
                _value = value;
                RaisePropertyChanged("Value");
            }
        }
    }
}
