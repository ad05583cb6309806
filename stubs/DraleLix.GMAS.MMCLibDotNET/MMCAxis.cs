// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): axis objects. Each one
// is a view of an axis kept by the in-memory controller; a motion reaches its end at once.
using System;
using System.Collections.Generic;

namespace DraleLix.GMAS.MMCLibDotNET
{
    /// <summary>What single axes and groups share: parameters, state, motion settings.</summary>
    public class MMCAxis
    {
        internal readonly AxisRecord State;
        internal readonly ControllerMemory Memory;

        internal MMCAxis(string name, int connectionHandle, bool isGroup)
        {
            ConnectionHandle = connectionHandle;
            Memory = MMCConnection.Ctl(connectionHandle);
            State = Memory.GetAxis(name, isGroup);
        }

        internal MMCAxis(string name, int connectionHandle, ushort axisRef)
        {
            ConnectionHandle = connectionHandle;
            Memory = MMCConnection.Ctl(connectionHandle);
            State = Memory.GetAxis(axisRef);
            if (string.IsNullOrEmpty(State.Name))
            {
                State.Name = name;
            }
        }

        public int ConnectionHandle { get; private set; }
        public string AxisName { get { return State.Name; } }
        public ushort AxisReference { get { return State.Reference; } }

        /// <summary>True while the connection that made this object is open.</summary>
        public bool IsValid { get { return ControllerRegistry.IsOpen(ConnectionHandle); } }

        #region Motion settings used by the next motion command

        public float Velocity { get; set; }
        public float Acceleration { get; set; }
        public float Deceleration { get; set; }
        public float Jerk { get; set; }
        public byte Execute { get; set; }
        public byte Superimposed { get; set; }
        public uint ExecuteDelayMs { get; set; }

        #endregion

        #region Parameters

        internal static double ReadParameter(AxisRecord axis, uint number, int index)
        {
            if (number == (uint)MMC_PARAMETER_LIST_ENUM.MMC_ACTUAL_POSITION || number == (uint)MMC_PARAMETER_LIST_ENUM.MCL_MST_PARAM_GEN_ACTUAL_POS_UNITS)
            {
                return axis.ActualPosition;
            }
            double value;
            return axis.Parameters.TryGetValue(AxisRecord.Key(number, Math.Max(index, 0)), out value) ? value : 0;
        }

        protected void Log(string command)
        {
            Memory.Log(AxisName + ": " + command);
        }

        public double GetParameter(uint number, int index)
        {
            lock (Memory.Sync)
            {
                Log("GetParameter " + number);
                return ReadParameter(State, number, index);
            }
        }

        public double GetParameter(MMC_PARAMETER_LIST_ENUM number, int index)
        {
            return GetParameter((uint)number, index);
        }

        public void SetParameter(double value, uint number, int index)
        {
            lock (Memory.Sync)
            {
                State.Parameters[AxisRecord.Key(number, Math.Max(index, 0))] = value;
                Log("SetParameter " + number + " = " + value);
            }
        }

        public void SetParameter(double value, MMC_PARAMETER_LIST_ENUM number, int index)
        {
            SetParameter(value, (uint)number, index);
        }

        /// <summary>Bit 10 of a single axis's status register: its last motion command is done.</summary>
        private const uint CommandExecutedBit = 0x400;

        /// <summary>
        /// Stored values, except that a single axis answers its axis state word and its status
        /// register from its own state.
        /// </summary>
        public uint GetBoolParameter(uint number, int index = 0)
        {
            lock (Memory.Sync)
            {
                if (!State.IsGroup && number == (uint)NC_PARAM_NAMES_ENUM.NC_PARAM_AXIS_STATUS)
                {
                    return State.StatusRegister & ~(uint)MC_AXIS_STATUS_WORD_BITS.MC_STATUS_VALID_SW;
                }
                if (!State.IsGroup && number == (uint)NC_PARAM_NAMES_ENUM.NC_PARAM_STATUS_REGISTER)
                {
                    return State.MoveEnded ? CommandExecutedBit : 0;
                }
                int value;
                return State.BoolParameters.TryGetValue(AxisRecord.Key(number, Math.Max(index, 0)), out value) ? (uint)value : 0;
            }
        }

        public uint GetBoolParameter(MMC_BOOLEAN_PARAMETER_LIST_ENUM number, int index)
        {
            return GetBoolParameter((uint)number, index);
        }

        public void SetBoolParameter(int value, uint number, int index)
        {
            lock (Memory.Sync)
            {
                State.BoolParameters[AxisRecord.Key(number, Math.Max(index, 0))] = value;
                Log("SetBoolParameter " + number + " = " + value);
            }
        }

        public void SetBoolParameter(int value, MMC_BOOLEAN_PARAMETER_LIST_ENUM number, int index)
        {
            SetBoolParameter(value, (uint)number, index);
        }

        public void SetDefaultParameters()
        {
            lock (Memory.Sync)
            {
                State.Parameters.Clear();
                State.BoolParameters.Clear();
                Memory.SetDefaults("Axis", (key, value) => State.Parameters[key] = value, (key, value) => State.BoolParameters[key] = (int)value);
                Log("SetDefaultParameters");
            }
        }

        /// <summary>Writes the first count entries, each to the axis its reference names.</summary>
        public void WriteGroupParameters(GroupParametersArgs[] parameters, MC_EXECUTION_MODE mode, byte count)
        {
            lock (Memory.Sync)
            {
                for (int i = 0; i < count && i < parameters.Length; i++)
                {
                    var target = Memory.GetAxis(parameters[i].usAxisRef == 0 ? AxisReference : parameters[i].usAxisRef);
                    target.Parameters[AxisRecord.Key((uint)parameters[i].iParameterNumber, Math.Max(parameters[i].iParameterIndex, 0))] = parameters[i].dbValue;
                }
                Log("WriteGroupParameters " + count);
            }
        }

        #endregion

        #region State

        public uint ReadStatus()
        {
            return State.StatusRegister;
        }

        public OPM402 GetOpMode()
        {
            return State.OpMode;
        }

        public void PowerOn(MC_BUFFERED_MODE_ENUM bufferMode)
        {
            State.PoweredOn = true;
            Log("PowerOn");
        }

        public void PowerOff(MC_BUFFERED_MODE_ENUM bufferMode)
        {
            State.PoweredOn = false;
            State.ActualVelocity = 0;
            Log("PowerOff");
        }

        public void Reset()
        {
            State.Faulted = false;
            State.ErrorId = 0;
            Log("Reset");
        }

        public void ResetAsync()
        {
            Reset();
        }

        public void EnableEndMotionEvent()
        {
            State.EndMotionEvent = true;
        }

        public void DisableEndMotionEvent()
        {
            State.EndMotionEvent = false;
        }

        public void KillRepetitive()
        {
            State.Repetitive = false;
            Log("KillRepetitive");
        }

        public void DWell(double time)
        {
            Log("DWell " + time);
        }

        /// <summary>Holds the motion queue until a parameter meets the condition; the stand-in checks it at once.</summary>
        public void WaitUntilConditionFB(double value, int parameterNumber, int index, MC_CONDITIONFB_OPERATION_TYPE operation, ushort axisRef, byte execute)
        {
            Log("WaitUntilConditionFB " + parameterNumber + " " + operation + " " + value);
        }

        #endregion

        #region Motion

        /// <summary>The stand-in axis reaches its target at once and tells the end-of-motion listener.</summary>
        internal void MoveTo(double position)
        {
            if (Memory.IsSimulator)
            {
                Memory.SimulatedMoves.Add(Tuple.Create(State, new[] { position }, (double)Velocity));
                return;
            }
            if (!State.PoweredOn)
            {
                throw new MMCException(LibraryErrors.Errors_OK, MMCErrors.NC_WRONG_NODE_STATE, 1, "axis is not powered on", AxisName);
            }
            lock (Memory.Sync)
            {
                // The axis is at rest the moment its profile ends, so the motion time is the profile time.
                double time = ProfileTime(Math.Abs(position - State.ActualPosition), Velocity, Acceleration, Deceleration);
                State.Parameters[AxisRecord.Key((uint)MMC_PARAMETER_LIST_ENUM.MCL_GRP_PARAM_GEN_TARGET_TIME, 0)] = time;
                State.Parameters[AxisRecord.Key((uint)MMC_PARAMETER_LIST_ENUM.MCL_GRP_PARAM_GEN_MOTION_TIME, 0)] = time;
            }
            State.TargetPosition = position;
            State.ActualPosition = position;
            State.ActualVelocity = 0;
            State.MoveEnded = true;
            Log("Move to " + position);
            if (State.EndMotionEvent)
            {
                MMCConnection.RaiseEndMotion(ConnectionHandle, AxisReference);
            }
        }

        /// <summary>
        /// Seconds a trapezoidal profile takes over the distance (triangular when it never reaches
        /// the velocity); an acceleration or deceleration of 0 or less is taken as immediate.
        /// </summary>
        internal static double ProfileTime(double distance, double velocity, double acceleration, double deceleration)
        {
            if (distance <= 0 || velocity <= 0)
            {
                return 0;
            }
            double inverseAcc = acceleration > 0 ? 1 / acceleration : 0;
            double inverseDec = deceleration > 0 ? 1 / deceleration : 0;
            double rampsDistance = velocity * velocity * (inverseAcc + inverseDec) / 2;
            if (rampsDistance <= distance)
            {
                return velocity * (inverseAcc + inverseDec) + (distance - rampsDistance) / velocity;
            }
            double peak = Math.Sqrt(2 * distance / (inverseAcc + inverseDec));
            return peak * (inverseAcc + inverseDec);
        }

        /// <summary>Where the axis will be once its queued motion is done (a simulator queues motion).</summary>
        internal double[] CurrentTargets()
        {
            if (Memory.IsSimulator)
            {
                for (int i = Memory.SimulatedMoves.Count - 1; i >= 0; i--)
                {
                    if (Memory.SimulatedMoves[i].Item1 == State) return Memory.SimulatedMoves[i].Item2;
                }
            }
            return State.IsGroup ? State.Positions : new[] { State.ActualPosition };
        }

        internal double CurrentTarget()
        {
            return CurrentTargets()[0];
        }

        internal void StopMotion()
        {
            State.MoveEnded = true;
            State.ActualVelocity = 0;
            State.Repetitive = false;
            State.TargetPosition = State.ActualPosition;
        }

        public void Stop(float deceleration, float jerk, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            StopMotion();
            Log("Stop");
        }

        public void Stop(MC_BUFFERED_MODE_ENUM bufferMode)
        {
            Stop(Deceleration, Jerk, bufferMode);
        }

        public void Stop(float deceleration, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            Stop(deceleration, Jerk, bufferMode);
        }

        public void Halt(MC_BUFFERED_MODE_ENUM bufferMode)
        {
            StopMotion();
            Log("Halt");
        }

        /// <summary>Couples this axis to a master through a cam table kept by the controller.</summary>
        public short CamIn(MMCNode master, double masterOffset, double slaveOffset, double masterScaling, double slaveScaling, double masterStartDistance,
            double masterSyncPosition, ECAM_VALUE_SRC_ENUM masterValueSource, MC_BUFFERED_MODE_ENUM bufferMode, uint executionOptions,
            CURVE_TYPE_ENUM curveType, ECAM_PERIODIC_ENUM periodicMode, uint tableHandle, bool autoOffset, bool execute)
        {
            lock (Memory.Sync)
            {
                if (!Memory.Tables.ContainsKey(tableHandle))
                {
                    return -1;
                }
                State.CamTable = tableHandle;
                State.CamMaster = master == null ? (ushort)0 : master.AxisReference;
                Log("CamIn table " + tableHandle);
                return 0;
            }
        }

        public short CamOut(bool execute)
        {
            State.CamTable = 0;
            Log("CamOut");
            return 0;
        }

        #endregion
    }

    /// <summary>A network node (drive) seen through the controller.</summary>
    public class MMCNode : MMCAxis
    {
        internal MMCNode(string name, int connectionHandle, bool isGroup)
            : base(name, connectionHandle, isGroup)
        {
        }

        public MMCNode(string name, int connectionHandle)
            : base(name, connectionHandle, false)
        {
        }

        public MMCNode(string name, int connectionHandle, ushort axisRef)
            : base(name, connectionHandle, axisRef)
        {
        }

        /// <summary>Node id on the bus; in the stand-in, the axis reference.</summary>
        public ushort DriveID { get { return AxisReference; } }

        #region Object dictionary (SDO)

        private long SdoKey(ushort index, byte subIndex)
        {
            return ((long)AxisReference << 24) | ((long)index << 8) | subIndex;
        }

        /// <summary>Reads an object of the node's dictionary (0 when nothing was written to it).</summary>
        public void UploadSDO(ushort index, byte subIndex, out uint value, int timeout)
        {
            lock (Memory.Sync)
            {
                long raw;
                value = Memory.ObjectDictionary.TryGetValue(SdoKey(index, subIndex), out raw) ? unchecked((uint)raw) : 0;
            }
        }

        public void UploadSDO(ushort index, byte subIndex, out int value, int timeout) { uint raw; UploadSDO(index, subIndex, out raw, timeout); value = unchecked((int)raw); }
        public void UploadSDO(ushort index, byte subIndex, out short value, int timeout) { uint raw; UploadSDO(index, subIndex, out raw, timeout); value = unchecked((short)raw); }
        public void UploadSDO(ushort index, byte subIndex, out ushort value, int timeout) { uint raw; UploadSDO(index, subIndex, out raw, timeout); value = unchecked((ushort)raw); }
        public void UploadSDO(ushort index, byte subIndex, out byte value, int timeout) { uint raw; UploadSDO(index, subIndex, out raw, timeout); value = unchecked((byte)raw); }
        /// <summary>Reads the first length bytes (up to 4) of an object of the node's dictionary.</summary>
        public void UploadSDO(ushort index, byte subIndex, uint length, out int value, int timeout)
        {
            uint raw;
            UploadSDO(index, subIndex, out raw, timeout);
            value = length >= 4 ? unchecked((int)raw) : (int)(raw & ((1u << (8 * (int)length)) - 1));
        }

        public void UploadSDO(ushort index, byte subIndex, out float value, int timeout) { uint raw; UploadSDO(index, subIndex, out raw, timeout); value = BitConverter.ToSingle(BitConverter.GetBytes(raw), 0); }

        /// <summary>
        /// Writes an object of the node's dictionary. The drive's status word (0x6041) tells the
        /// controller of a drive fault: the axis is faulted while its fault bit (0x8) is set.
        /// </summary>
        public void DownloadSDO(ushort index, byte subIndex, uint value, int timeout)
        {
            lock (Memory.Sync)
            {
                Memory.ObjectDictionary[SdoKey(index, subIndex)] = value;
                if (index == 0x6041 && subIndex == 0)
                    State.Faulted = (value & 0x8) != 0;
            }
        }

        public void DownloadSDO(ushort index, byte subIndex, int value, int timeout) { DownloadSDO(index, subIndex, unchecked((uint)value), timeout); }
        public void DownloadSDO(ushort index, byte subIndex, short value, int timeout) { DownloadSDO(index, subIndex, unchecked((uint)(ushort)value), timeout); }
        public void DownloadSDO(ushort index, byte subIndex, ushort value, int timeout) { DownloadSDO(index, subIndex, (uint)value, timeout); }
        public void DownloadSDO(ushort index, byte subIndex, byte value, int timeout) { DownloadSDO(index, subIndex, (uint)value, timeout); }
        public void DownloadSDO(ushort index, byte subIndex, float value, int timeout) { DownloadSDO(index, subIndex, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0), timeout); }

        /// <summary>Writes up to 4 bytes of data (little endian) to an object of the node's dictionary.</summary>
        public void DownloadSDO(ushort index, byte subIndex, byte[] data, uint length, int timeout)
        {
            var bytes = new byte[4];
            Array.Copy(data ?? new byte[0], bytes, Math.Min((int)Math.Min(length, 4), data == null ? 0 : data.Length));
            DownloadSDO(index, subIndex, BitConverter.ToUInt32(bytes, 0), timeout);
        }

        #endregion

        #region Drive command line over SDO

        /// <summary>Runs a drive command: "XX" reads, "XX=v" writes, "XX[i]" indexes; values are kept per node.</summary>
        private double DriveCommand(string command)
        {
            if (string.IsNullOrWhiteSpace(command))
            {
                throw new MMCException(LibraryErrors.InvalidArguments, MMCErrors.MMC_LIBRARY_ERROR, 0, "empty drive command", AxisName);
            }
            lock (Memory.Sync)
            {
                string text = command.Trim().ToUpperInvariant();
                int eq = text.IndexOf('=');
                string key = AxisReference + ":" + (eq < 0 ? text : text.Substring(0, eq).Trim());
                Log(command);
                if (eq >= 0)
                {
                    double value;
                    if (!double.TryParse(text.Substring(eq + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                    {
                        throw new MMCException(LibraryErrors.InvalidArguments, MMCErrors.MMC_LIBRARY_ERROR, 0, "bad value in drive command " + command, AxisName);
                    }
                    Memory.DriveCommands[key] = value;
                    return value;
                }
                double stored;
                return Memory.DriveCommands.TryGetValue(key, out stored) ? stored : 0;
            }
        }

        public void SendVoidCmdViaSDO(string command, int timeout)
        {
            DriveCommand(command);
        }

        public int SendIntCmdViaSDO(string command, int timeout)
        {
            return (int)DriveCommand(command);
        }

        public float SendFloatCmdViaSDO(string command, int timeout)
        {
            return (float)DriveCommand(command);
        }

        #endregion

        #region Process image variables

        private long PiKey(ushort index, PIVarDirection direction)
        {
            return ((long)AxisReference << 32) | ((long)direction << 16) | index;
        }

        public void ReadPIVar(ushort index, PIVarDirection direction, VAR_TYPE type, ref PI_VAR_UNION value)
        {
            lock (Memory.Sync)
            {
                byte[] raw;
                Memory.PIVariables.TryGetValue(PiKey(index, direction), out raw);
                value = new PI_VAR_UNION { _rawData = raw ?? new byte[0] };
            }
        }

        public void ReadLargePIVar(ushort index, PIVarDirection direction, LARGE_VAR_TYPE type, ref PI_LARGE_VAR_UNION value)
        {
            lock (Memory.Sync)
            {
                byte[] raw;
                Memory.PIVariables.TryGetValue(PiKey(index, direction), out raw);
                value = new PI_LARGE_VAR_UNION { _rawData = raw ?? new byte[0] };
            }
        }

        public void WritePIVar(ushort index, PI_VAR_UNION value, VAR_TYPE type)
        {
            lock (Memory.Sync)
            {
                Memory.PIVariables[PiKey(index, PIVarDirection.OUT)] = value._rawData;
            }
        }

        public void WriteLargePIVar(ushort index, PI_LARGE_VAR_UNION value, LARGE_VAR_TYPE type)
        {
            lock (Memory.Sync)
            {
                Memory.PIVariables[PiKey(index, PIVarDirection.OUT)] = value._rawData;
            }
        }

        #endregion

        public void SendSdoDownloadCmd(int value, byte subIndex, byte size, ushort index, ushort axisRef, int timeout)
        {
            lock (Memory.Sync)
            {
                Memory.ObjectDictionary[((long)axisRef << 24) | ((long)index << 8) | subIndex] = unchecked((uint)value);
            }
        }

        /// <summary>Reads a range of the slave's memory; the in-memory bus keeps no error counters, so it reads 0.</summary>
        public void EthercatReadMemoryRange(ushort offset, ushort size, ref byte[] buffer)
        {
            buffer = new byte[size];
        }

        public void SetDigOutputs32Bit(byte index, uint outputs)
        {
            State.DigitalOutputs = outputs;
        }

        /// <summary>
        /// A raw CAN exchange with the node: the controller passes the frame to the drive on its
        /// CAN bus (CanDrive.cs) and hands back the frame the drive answers.
        /// </summary>
        public void SendAndReceiveCANRawData(int cob, byte length, byte[] data, out InternalArgs.SendReceiveCANRawData reply)
        {
            lock (Memory.Sync)
            {
                CanDrive drive;
                if (!Memory.CanDrives.TryGetValue(AxisReference, out drive))
                    Memory.CanDrives.Add(AxisReference, drive = new CanDrive(Memory, AxisReference));
                byte replyLength;
                reply = new InternalArgs.SendReceiveCANRawData { Data = drive.Exchange(this, cob, length, data, out replyLength) };
                reply.DataLength = replyLength;
            }
        }
    }

    public class MMCSingleAxis : MMCNode
    {
        public MMCSingleAxis(string name, int connectionHandle)
            : base(name, connectionHandle, false)
        {
        }

        public MMCSingleAxis(string name, int connectionHandle, ushort axisRef)
            : base(name, connectionHandle, axisRef)
        {
        }

        public MC_DIRECTION_ENUM Direction { get; set; }

        #region Homing

        public float HomeAcceleration { get; set; }
        public MC_BUFFERED_MODE_ENUM HomeBufferedMode { get; set; }
        public float HomeDistanceLimit { get; set; }
        public int HomingMethod { get; set; }
        public double HomePosition { get; set; }
        public uint HomeTimeLimit { get; set; }
        public float HomeTorqueLimit { get; set; }
        public float HomeVelocity { get; set; }

        public void HomeDS402()
        {
            State.ActualPosition = HomePosition;
            State.TargetPosition = HomePosition;
            Log("HomeDS402");
            MMCConnection.RaiseEndHoming(ConnectionHandle, AxisReference);
        }

        public void HomeDS402Ex(double position, double detectionVelocityLimit, float acceleration, float velocityHigh, float velocityLow, float distanceLimit,
            float torqueLimit, MC_BUFFERED_MODE_ENUM bufferedMode, int homingMethod, uint timeLimit, uint detectionTimeLimit, byte execute, byte[] reserved)
        {
            HomePosition = position;
            HomeDS402();
        }

        #endregion

        /// <summary>Returns the library's error code, 0 when the mode is set.</summary>
        public int SetOpMode(OPM402 mode)
        {
            State.OpMode = mode;
            Log("SetOpMode " + mode);
            return 0;
        }

        /// <summary>Changes the mode of operation; the initial value is the starting set point of the new mode.</summary>
        public void SetOpMode(OPM402 mode, MC_EXECUTION_MODE executionMode, double initialValue)
        {
            SetOpMode(mode);
        }

        #region Motion

        public void MoveAbsolute(double position, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveTo(position);
        }

        public void MoveAbsolute(double position, float velocity, float acceleration, float deceleration, float jerk, MC_DIRECTION_ENUM direction, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            Velocity = velocity;
            Acceleration = acceleration;
            Deceleration = deceleration;
            Jerk = jerk;
            Direction = direction;
            MoveTo(position);
        }

        public void MoveRelative(double distance, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveTo(CurrentTarget() + distance);
        }

        public void MoveRelative(double distance, float velocity, float acceleration, float deceleration, float jerk, MC_DIRECTION_ENUM direction, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            Velocity = velocity;
            Acceleration = acceleration;
            Deceleration = deceleration;
            Jerk = jerk;
            Direction = direction;
            MoveTo(CurrentTarget() + distance);
        }

        public void MoveRelativeEx(double distance, float velocity, float acceleration, float deceleration, double jerk, MC_DIRECTION_ENUM direction, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveRelative(distance, velocity, acceleration, deceleration, (float)jerk, direction, bufferMode);
        }

        /// <summary>Additive: the distance is added to the target of the motion before.</summary>
        public void MoveAdditive(double distance, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveTo(CurrentTarget() + distance);
        }

        /// <summary>Repetitive moves run once in the stand-in and are marked until killed.</summary>
        public void MoveAbsoluteRepetitive(double position, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveTo(position);
            State.Repetitive = true;
        }

        public void MoveAbsoluteRepetitive(double position, float velocity, float acceleration, float deceleration, float jerk, uint dwellTime, MC_DIRECTION_ENUM direction, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveAbsolute(position, velocity, acceleration, deceleration, jerk, direction, bufferMode);
            State.Repetitive = true;
        }

        public void MoveRelativeRepetitive(double distance, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveRelative(distance, bufferMode);
            State.Repetitive = true;
        }

        public void MoveRelativeRepetitive(double distance, float velocity, float acceleration, float deceleration, float jerk, uint dwellTime, MC_DIRECTION_ENUM direction, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveRelative(distance, velocity, acceleration, deceleration, jerk, direction, bufferMode);
            State.Repetitive = true;
        }

        public void MoveAdditiveRepetitive(double distance, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveAdditive(distance, bufferMode);
            State.Repetitive = true;
        }

        /// <summary>Velocity motion: the axis keeps the commanded velocity until stopped.</summary>
        public void MoveVelocity(float velocity, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            if (!State.PoweredOn)
            {
                throw new MMCException(LibraryErrors.Errors_OK, MMCErrors.NC_WRONG_NODE_STATE, 1, "axis is not powered on", AxisName);
            }
            Velocity = velocity;
            State.ActualVelocity = velocity;
            State.TargetVelocity = velocity;
            State.MoveEnded = false;
            Log("MoveVelocity " + velocity);
        }

        public void MoveVelocity(float velocity, float acceleration, float deceleration, float jerk, MC_DIRECTION_ENUM direction, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            Acceleration = acceleration;
            Deceleration = deceleration;
            Jerk = jerk;
            Direction = direction;
            MoveVelocity(velocity, bufferMode);
        }

        public void MoveTorque(double torque, double velocity, double acceleration, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            if (!State.PoweredOn)
            {
                throw new MMCException(LibraryErrors.Errors_OK, MMCErrors.NC_WRONG_NODE_STATE, 1, "axis is not powered on", AxisName);
            }
            State.ActualTorque = torque;
            Log("MoveTorque " + torque);
        }

        /// <summary>Moves through the points of a loaded table; the axis ends on the last point.</summary>
        public void MoveTable(MC_BUFFERED_MODE_ENUM bufferMode, uint tableHandle, byte executionDelay)
        {
            List<double[]> rows;
            lock (Memory.Sync)
            {
                if (!Memory.Tables.TryGetValue(tableHandle, out rows))
                {
                    throw new MMCException(LibraryErrors.InvalidArguments, MMCErrors.MMC_LIBRARY_ERROR, 0, "no table " + tableHandle, AxisName);
                }
            }
            if (rows.Count > 0)
            {
                var last = rows[rows.Count - 1];
                MoveTo(last[last.Length > 1 ? 1 : 0]);
            }
        }

        public void Home(ref short returnValue, ref uint jobId)
        {
            HomeDS402();
            returnValue = 0;
        }

        #endregion

        public void SetOverride(float velocityFactor, float accelerationFactor, float jerkFactor, ushort mask)
        {
            Log("SetOverride " + velocityFactor + " " + accelerationFactor + " " + jerkFactor);
        }

        public void InsertNotificationFb(int eventCode, out uint propertyId, out ushort subIdEntries, out short subIdTable)
        {
            propertyId = (uint)eventCode;
            subIdEntries = 0;
            subIdTable = 0;
            Log("InsertNotificationFb " + eventCode);
        }

        public void ConfigVirtualEncoder(double lowPosition, double highPosition, float factor, byte mode, byte groupId)
        {
            State.VirtualEncoder = true;
            Log("ConfigVirtualEncoder");
        }

        public void CancelVirtualEncoder()
        {
            State.VirtualEncoder = false;
            Log("CancelVirtualEncoder");
        }

        /// <summary>Couples this axis to a master axis; the stand-in keeps the master's reference.</summary>
        public void LinkAxis(double ratioNumerator, double ratioDenominator, double masterStart, double slaveStart, ushort masterAxisReference, byte mode)
        {
            State.TrackedMaster = masterAxisReference;
            Log("LinkAxis " + masterAxisReference + " " + mode);
        }

        public void UnLinkAxis()
        {
            State.TrackedMaster = 0;
            State.CamTable = 0;
            Log("UnLinkAxis");
        }

        /// <summary>State of the cam coupling: slave position, master position, position in the table and the table handle.</summary>
        public short CamStatus(out uint slavePosition, out uint masterPosition, out uint tablePosition, out uint tableHandle)
        {
            slavePosition = unchecked((uint)(long)State.ActualPosition);
            masterPosition = State.CamTable == 0 ? 0 : unchecked((uint)(long)Memory.GetAxis(State.CamMaster).ActualPosition);
            tablePosition = 0;
            tableHandle = State.CamTable;
            return (short)(State.CamTable == 0 ? -1 : 0);
        }

        public bool IsStopEventSet()
        {
            return State.StopEvent;
        }

        public void StopEventReset()
        {
            State.StopEvent = false;
        }

        public ushort GetAxisError(ref ushort errorDetail)
        {
            errorDetail = State.ErrorId;
            return (ushort)(State.Faulted ? 1 : 0);
        }
    }

    public class MMCGroupAxis : MMCAxis
    {
        public MMCGroupAxis(string name, int connectionHandle)
            : base(name, connectionHandle, true)
        {
            TransitionParameter = new double[16];
        }

        public MC_COORD_SYSTEM_ENUM CoordSystem { get; set; }
        public NC_TRANSITION_MODE_ENUM TransitionMode { get; set; }
        public double[] TransitionParameter { get; set; }
        public double[] EndPoint { get; set; }
        public double[] AuxPoint { get; set; }
        public float StopDeceleration { get; set; }
        public MC_BUFFERED_MODE_ENUM GroupBufferedMode { get; set; }

        public uint GroupReadStatus()
        {
            uint status = 0x40000000;
            if (!State.PoweredOn) status |= (uint)MC_STATE_GROUP.GROUP_DISABLED;
            else if (State.Faulted) status |= (uint)MC_STATE_GROUP.GROUP_ERROR_STOP;
            else status |= (uint)MC_STATE_GROUP.GROUP_STANDBY;
            return status;
        }

        public void GroupEnable() { State.PoweredOn = true; Log("GroupEnable"); }
        public void GroupDisable() { State.PoweredOn = false; Log("GroupDisable"); }
        public void GroupReset() { Reset(); }

        public void GroupStop(float deceleration, float jerk, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            StopMotion();
            Log("GroupStop");
        }

        public void GroupHalt(float deceleration, float jerk, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            StopMotion();
            Log("GroupHalt");
        }

        public void GroupSetOverride(float velocityFactor, float accelerationFactor, float jerkFactor, ushort executionMode)
        {
            Log("GroupSetOverride " + velocityFactor + " " + accelerationFactor + " " + jerkFactor);
        }

        #region Motion

        private void MoveGroupTo(double[] positions)
        {
            if (Memory.IsSimulator)
            {
                Memory.SimulatedMoves.Add(Tuple.Create(State, (double[])positions.Clone(), (double)Velocity));
                return;
            }
            if (!State.PoweredOn)
            {
                throw new MMCException(LibraryErrors.Errors_OK, MMCErrors.NC_WRONG_NODE_STATE, 1, "group is not enabled", AxisName);
            }
            lock (Memory.Sync)
            {
                for (int i = 0; i < positions.Length && i < State.Positions.Length; i++)
                {
                    State.Positions[i] = positions[i];
                }
                State.ActualPosition = State.Positions[0];
                State.TargetPosition = State.Positions[0];
            }
            Log("Group move to " + string.Join(",", positions));
            if (State.EndMotionEvent)
            {
                MMCConnection.RaiseEndMotion(ConnectionHandle, AxisReference);
            }
        }

        public void MoveLinearAbsolute(float velocity, double[] positions, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            Velocity = velocity;
            MoveGroupTo(positions);
        }

        public void MoveLinearRelative(float velocity, double[] distances, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            Velocity = velocity;
            var target = new double[distances.Length];
            for (int i = 0; i < distances.Length; i++)
            {
                var current = CurrentTargets();
                target[i] = (i < current.Length ? current[i] : 0) + distances[i];
            }
            MoveGroupTo(target);
        }

        public void MoveLinearAdditive(float velocity, double[] distances, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            MoveLinearRelative(velocity, distances, bufferMode);
        }

        public void MoveCircularAbsolute(NC_ARC_SHORT_LONG_ENUM arc, NC_PATH_CHOICE_ENUM pathChoice, NC_CIRC_MODE_ENUM circleMode, MC_BUFFERED_MODE_ENUM bufferMode)
        {
            if (circleMode == NC_CIRC_MODE_ENUM.NC_CIRC_MODE_FULL_CIRCLE)
            {
                MoveGroupTo((double[])CurrentTargets().Clone());
            }
            else
            {
                MoveGroupTo(EndPoint ?? new double[0]);
            }
        }

        public void MovePolynomAbsolute(double[] auxPoint, double[] endPoint, float velocity, float acceleration, float deceleration, float jerk,
            MC_COORD_SYSTEM_ENUM coordSystem, MC_BUFFERED_MODE_ENUM bufferMode, byte superimposed, byte execute)
        {
            MoveGroupTo(endPoint ?? new double[0]);
        }

        /// <summary>Moves along a path selected before (SelectPath); the group ends on its last point.</summary>
        public void MovePath(MC_BUFFERED_MODE_ENUM bufferMode, uint pathHandle, byte execute)
        {
            List<double[]> rows;
            lock (Memory.Sync)
            {
                if (!Memory.Tables.TryGetValue(pathHandle, out rows))
                {
                    throw new MMCException(LibraryErrors.InvalidArguments, MMCErrors.MMC_LIBRARY_ERROR, 0, "no path " + pathHandle, AxisName);
                }
            }
            if (rows.Count > 0)
            {
                MoveGroupTo(rows[rows.Count - 1]);
            }
        }

        public void MoveTable(float[] positions, MC_COORD_SYSTEM_ENUM coordSystem, NC_TRANSITION_MODE_ENUM transitionMode, MC_BUFFERED_MODE_ENUM bufferMode, uint tableHandle, byte executionDelay)
        {
            MovePath(bufferMode, tableHandle, 1);
        }

        /// <summary>Loads a path (spline) file into controller memory and returns its handle.</summary>
        public uint SelectPath(string pathFile, byte memoryHandle)
        {
            lock (Memory.Sync)
            {
                byte[] content;
                if (!Memory.Files.TryGetValue("user/" + System.IO.Path.GetFileName(pathFile), out content))
                {
                    throw new MMCException(LibraryErrors.InvalidPathToTable, MMCErrors.MMC_LIBRARY_ERROR, 0, "no path file " + pathFile, AxisName);
                }
                uint handle = Memory.NewTableHandle();
                Memory.Tables[handle] = TableText.Parse(System.Text.Encoding.ASCII.GetString(content));
                return handle;
            }
        }

        public void UnSelectPath(uint pathHandle, byte memoryHandle)
        {
            lock (Memory.Sync)
            {
                Memory.Tables.Remove(pathHandle);
            }
        }

        #endregion

        #region Kinematics and tracking

        public void SetCartesianTransform(double[] offset, double[] rotationAngles, double[] padding, PCS_ROTATION_ANGLE_UNITS_ENUM units, MC_BUFFERED_MODE_ENUM bufferMode, MC_EXECUTION_MODE mode)
        {
            State.Kinematics = "cartesian";
            Log("SetCartesianTransform");
        }

        public void SetKinTransformDelta(MC_KIN_REF_DELTA kinematics) { State.Kinematics = "delta"; Log("SetKinTransformDelta"); }
        public void SetKinTransformScara(MC_KIN_REF_SCARA kinematics) { State.Kinematics = "scara"; Log("SetKinTransformScara"); }
        public void SetKinTransformThreeLink(MC_KIN_REF_THREE_LINK kinematics) { State.Kinematics = "three link"; Log("SetKinTransformThreeLink"); }
        public void SetKinTransformCartesian(MC_KIN_REF_CARTESIAN kinematics) { State.Kinematics = "cartesian"; Log("SetKinTransformCartesian"); }
        public void SetKinTransform(ref MmcSetkintransformParam kinematics) { State.Kinematics = "custom"; Log("SetKinTransform"); }

        public void TrackConveyorBelt(ushort beltReference, double[] conveyorBeltOrigin, double[] pcsOrigin, double[] initialObjectPosition, double masterInitialPosition, double masterSyncPosition,
            double masterScaling, double[] rampTrajectoryParams, MC_BUFFERED_MODE_ENUM bufferMode, PCS_ROTATION_ANGLE_UNITS_ENUM units,
            TRAJECTORY_MODE_ENUM trajectoryMode, byte autoSyncPosition, byte execute)
        {
            State.TrackedMaster = beltReference;
            Log("TrackConveyorBelt " + beltReference);
        }

        public void TrackRotaryTable(ushort masterReference, double[] rotaryTableOrigin, double[] pcsOrigin, double[] initialObjectPosition, double masterInitialPosition,
            double masterSyncPosition, double masterScaling, double[] rampTrajectoryParams, MC_BUFFERED_MODE_ENUM bufferMode, PCS_ROTATION_ANGLE_UNITS_ENUM units,
            TRAJECTORY_MODE_ENUM trajectoryMode, byte autoSyncPosition, byte execute)
        {
            State.TrackedMaster = masterReference;
            Log("TrackRotaryTable " + masterReference);
        }

        public void TrackSyncOut(double[] masterOrigin, double[] targetPosition, double[] rampTrajectoryParams, double masterScaling, double time, double stopDeceleration,
            TRAJECTORY_MODE_ENUM trajectoryMode, ushort masterReference, byte instantly, byte execute)
        {
            State.TrackedMaster = 0;
            Log("TrackSyncOut");
        }

        #endregion
    }
}
