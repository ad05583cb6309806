using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Core;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;
using DraleLix.GMAS.MMCLibDotNET;
// Both SyreLio.Communication.Base and the controller library declare this enum (same values);
// the axis calls take the library's.
using MC_BUFFERED_MODE_ENUM = DraleLix.GMAS.MMCLibDotNET.MC_BUFFERED_MODE_ENUM;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    /// <summary>
    /// ScriptCommandSender class.
    /// Turns script property lists into single-axis commands. Each public command looks up the axis
    /// by targetName, applies the settings and logs the controller's last command text.
    /// </summary>
    public partial class ScriptCommandSender
    {
        /// <summary>
        /// SCRIPT_EXCEPTION_PARAMETER_IS_NULL constant
        /// </summary>
        private const string SCRIPT_EXCEPTION_PARAMETER_IS_NULL = "CommandParameterIsNull";

        /// <summary>
        /// SCRIPT_EXCEPTION_AXIS_IS_NULL constant
        /// </summary>
        private const string SCRIPT_EXCEPTION_AXIS_IS_NULL = "CommandAxisIsNull";

        /// <summary>
        /// SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL
        /// </summary>
        private const string SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL = "PathToTableFileIsNull";

        /// <summary>
        /// SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL
        /// </summary>
        private const string SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL = "MemHandleIsNull";

        /// <summary>
        /// SCRIPT_EXCEPTION_PATH_TO_SPLINE_IS_NULL
        /// </summary>
        private const string SCRIPT_EXCEPTION_PATH_TO_SPLINE_IS_NULL = "PathToSplineFileIsNull";

        /// <summary>
        /// _maestroComm instance of IGMASCommunication
        /// </summary>
        private IGMASCommunication _maestroComm = null;

        private readonly ILog log = LogManager.GetLogger(typeof(ScriptCommandSender));
        public ScriptCommandSender(IGMASCommunication maestroComm)
        {
            _maestroComm = maestroComm;
        }
        #region Commands

        public void PowerOn(Collection<IPropItem> propertyList, string targetName)
        {
            // FirstOrDefault yields null when "BufferMode" is absent, and GetValue then throws
            // NullReferenceException. Every property a command reads must therefore be present in
            // the list.
            var bufferModeProp = propertyList.FirstOrDefault(x => x.Name == "BufferMode");
            // The axis instance is fetched per command, so each call acts on whatever
            // GetSingleAxisInstance returns for targetName at that moment.
            var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
            // The stored value must unbox to MC_BUFFERED_MODE_ENUM, or to its underlying type, for
            // this cast to succeed.
            singleMmc.PowerOn((MC_BUFFERED_MODE_ENUM)bufferModeProp.GetValue());
            // The log is read after the command, so it shows the entry produced by the call just
            // made on this connection handle.
            log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
        }

        public void PowerOff(Collection<IPropItem> propertyList, string targetName) 
        {
            var bufferModeProp = propertyList.FirstOrDefault(x => x.Name == "BufferMode");
            var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
            singleMmc.PowerOff((MC_BUFFERED_MODE_ENUM)bufferModeProp.GetValue());
            log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
        }

        public void Halt(Collection<IPropItem> propertyList, string targetName)
        {
            var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
            // The motion parameters are set on the axis object before Halt is called, and Execute
            // is forced to 1 here rather than taken from the properties.
            singleMmc.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            singleMmc.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            singleMmc.Execute = 1;
            var bufferModeProp = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
            singleMmc.Halt(bufferModeProp);
            log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
        }

        public void Stop(Collection<IPropItem> propertyList, string targetName)
        {
            var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
            // As in Halt, deceleration, jerk and Execute = 1 are assigned before the Stop call.
            singleMmc.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            singleMmc.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            singleMmc.Execute = 1;
            var bufferModeProp = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
            singleMmc.Stop(bufferModeProp);
            log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
        }

        public void SetOpMode(Collection<IPropItem> propertyList, string targetName)
        {
            var motionModeProp = propertyList.FirstOrDefault(x => x.Name == "MotionMode");
            var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
            // MotionMode must hold an OPM402 value, or its underlying integral type, for the unbox
            // cast.
            singleMmc.SetOpMode((OPM402)motionModeProp.GetValue());
            log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
        }

        public void WritePIVariable(Collection<IPropItem> propertyList, string targetName)
        {
            var variableProp = propertyList.FirstOrDefault(x => x.Name == "PIVariable").GetValue() as ScriptPIVariable;
            // A missing or non-ScriptPIVariable value quietly skips the write, and nothing is
            // logged.
            if (variableProp == null) return;
            // Convert.ToUInt16 throws OverflowException for an index outside 0 to 65535.
            var index = System.Convert.ToUInt16(variableProp.Index);
            var value =
                propertyList.FirstOrDefault(x => x.Name == "PIVariableValue")
                    .GetValue()
                    .ToString();
            // A VarType of DISABLED marks the variable as a large one, so LargeVarType drives the
            // write instead.
            if (variableProp.VarType != VAR_TYPE.VAR_TYPE_DISABLED) 
            {
                PI_VAR_UNION data = new PI_VAR_UNION();
                var created = GetVarUnionForType(value, variableProp.VarType, data);
                // If the text does not parse for the type, the axis is not fetched, nothing is
                // sent and nothing is logged.
                if (created)
                {
                    var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
                    singleMmc.WritePIVar(index, data, variableProp.VarType);
                    log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
                }
            }
            else
            {
                PI_LARGE_VAR_UNION data = new PI_LARGE_VAR_UNION();
                var created = GetVarUnionForLargeType(value, variableProp.LargeVarType, data);
                if (created)
                {
                    var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
                    singleMmc.WriteLargePIVar(index, data, variableProp.LargeVarType);
                    log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
                }
            }
        }

        /// <summary>
        /// Fills varUnion in place for the given type and returns false on any parse failure or
        /// unlisted type. TryParse uses the current culture, so decimal and sign formats follow the
        /// machine's locale.
        /// </summary>
        bool GetVarUnionForType(string value, VAR_TYPE type, PI_VAR_UNION varUnion)
        {
            switch (type)
            {
                case VAR_TYPE.VAR_TYPE_BYTE:
                    byte bValue;
                    if (Byte.TryParse(value, out bValue))
                        varUnion._byte = bValue;
                    else return false;
                    break;
                case VAR_TYPE.VAR_TYPE_SBYTE:
                    sbyte sByteValue;
                    if (sbyte.TryParse(value, out sByteValue))
                        varUnion.s_byte = sByteValue;
                    else return false;
                    break;
                case VAR_TYPE.VAR_TYPE_INT16:
                    Int16 int16Value;
                    if (Int16.TryParse(value, out int16Value))
                        varUnion._int16 = int16Value;
                    else return false;
                    break;
                case VAR_TYPE.VAR_TYPE_UINT16:
                    UInt16 uint16Value;
                    if (UInt16.TryParse(value, out uint16Value))
                        varUnion._uint16 = uint16Value;
                    else return false;
                    break;
                case VAR_TYPE.VAR_TYPE_INT32:
                    Int32 int32Value;
                    if (Int32.TryParse(value, out int32Value))
                        varUnion._int32 = int32Value;
                    else
                        return false;
                    break;
                case VAR_TYPE.VAR_TYPE_UINT32:
                    UInt32 uint32Value;
                    if (UInt32.TryParse(value, out uint32Value))
                        varUnion._uint32 = uint32Value;
                    else
                        return false;
                    break;
                case VAR_TYPE.VAR_TYPE_SINGLE:
                    float floatValue;
                    if (float.TryParse(value, out floatValue))
                        varUnion._single = floatValue;
                    else
                        return false;
                    break;
                case VAR_TYPE.VAR_TYPE_RAW_DATA:
                    byte[] rawValue = new byte[3];
                    int counter = 0;
                    string remaining = value;
                    int commaLoc;
                    byte val;
                    // Raw data takes up to three comma-separated bytes, filling rawValue in order:
                    // "1,2,3" gives {1, 2, 3} and "7" gives {7, 0, 0}. The loop stops after two
                    // commas, so whatever follows the second comma is handled by the single parse
                    // below.
                    while (-1 != (commaLoc = remaining.IndexOf(',')))
                    {
                        if (Byte.TryParse(remaining.Substring(0, commaLoc), out val))
                            rawValue[counter] = val;
                        else
                            return false;
                        remaining = remaining.Substring(commaLoc + 1);
                        ++counter;
                        if (counter == 2)
                            break;
                    }
                    // The remaining text is parsed whole as the final byte. Text that is not a
                    // byte there makes the whole conversion fail and nothing is written.
                    if (byte.TryParse(remaining, out rawValue[counter]))
                        varUnion._rawData = rawValue;
                    else
                        return false;
                    break;
                default:
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Large-type counterpart of GetVarUnionForType: fills varUnion in place and returns false
        /// when parsing fails or the type is not handled.
        /// </summary>
        bool GetVarUnionForLargeType(string value, LARGE_VAR_TYPE type, PI_LARGE_VAR_UNION varUnion)
        {
            switch (type)
            {
                case LARGE_VAR_TYPE.LARGE_VAR_TYPE_RAW_DATA:
                    byte[] rawValue = new byte[3];
                    int counter = 0;
                    string remaining = value;
                    int commaLoc;
                    byte val;
                    // This uses the same three-byte comma rule as the small raw data case: "4,5,6"
                    // gives {4, 5, 6}.
                    while (-1 != (commaLoc = remaining.IndexOf(',')))
                    {
                        if (Byte.TryParse(remaining.Substring(0, commaLoc), out val))
                            rawValue[counter] = val;
                        else
                            return false;
                        remaining = remaining.Substring(commaLoc + 1);
                        ++counter;
                        if (counter == 2)
                            break;
                    }
                    // As with the small type, the text left after the last comma is parsed whole.
                    if (byte.TryParse(remaining, out rawValue[counter]))
                        varUnion._rawData = rawValue;
                    else
                        return false;
                    break;
                case LARGE_VAR_TYPE.LARGE_VAR_TYPE_DOUBLE:
                    double doubleValue;
                    if (double.TryParse(value, out doubleValue))
                        varUnion._double = doubleValue;
                    else
                        return false;
                    break;
                case LARGE_VAR_TYPE.LARGE_VAR_TYPE_INT64:
                    System.Int64 int64Value;
                    if (System.Int64.TryParse(value, out int64Value))
                        varUnion._int64 = int64Value;
                    else
                        return false;
                    break;
                case LARGE_VAR_TYPE.LARGE_VAR_TYPE_UINT64:
                    System.UInt64 uint64Value;
                    if (System.UInt64.TryParse(value, out uint64Value))
                        varUnion._uint64 = uint64Value;
                    else
                        return false;
                    break;
                default:
                    return false;
            }
            return true;
        }

        public void MoveRelative(Collection<IPropItem> propertyList, string targetName)
        {
            var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
            // Each value is unboxed directly, so the property must hold exactly that type: a float
            // for these, a byte for Execute, a double for Distance. Anything else throws
            // InvalidCastException before any command is sent.
            singleMmc.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            singleMmc.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            singleMmc.Direction = (MC_DIRECTION_ENUM)propertyList.FirstOrDefault(x => x.Name == "Direction").GetValue();
            singleMmc.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            singleMmc.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            singleMmc.Velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            var bufferModeProp = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
            var distance = (double)propertyList.FirstOrDefault(x => x.Name == "Distance").GetValue();
            singleMmc.MoveRelative(distance, bufferModeProp);
            log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
        }

        public void MoveRelativeRepetitive(Collection<IPropItem> propertyList, string targetName)
        {
            var singleMmc = _maestroComm.GetSingleAxisInstance(targetName);
            singleMmc.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            singleMmc.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            singleMmc.Direction = (MC_DIRECTION_ENUM)propertyList.FirstOrDefault(x => x.Name == "Direction").GetValue();
            singleMmc.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            singleMmc.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            singleMmc.Velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            // The ExecDelayMs value must be boxed as a UInt32. An int in the property would fail
            // the unbox cast.
            singleMmc.ExecuteDelayMs = (UInt32)propertyList.FirstOrDefault(x => x.Name == "ExecDelayMs").GetValue();
            var distance = (double)propertyList.FirstOrDefault(x => x.Name == "Distance").GetValue();
            // The buffer mode is fixed to AFTER_ALL here, and any BufferMode entry in the property
            // list is not read.
            singleMmc.MoveRelativeRepetitive(distance, MC_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE_ENUM_AFTER_ALL);
            log.Debug(MMCConnection.GetLastCommandLog(singleMmc.ConnectionHandle));
        }
        #endregion

        /// <summary>
        /// Function group: Single axes\n
        /// Moves the axis to an absolute position. The parameterization of the action is executed at once. The startup of the motion command executes in dependence on the parameter Execute within the function.\n
        /// Note: A movement to the an absolute target position is only possible when the actual position is known. The axis must be homed once before calling this function.
        /// </summary>
        /// <param name="propertyList">Associated properties for the function.</param>
        /// <param name="targetName">Axes/GroupAxes name for perform the G-Code</param>
        public void MoveAbsolute(Collection<IPropItem> propertyList, string targetName)
        {
            var myAxis = _maestroComm.GetSingleAxisInstance(targetName);
            // Each setting is unboxed with a direct cast, so the stored value must be of exactly
            // that type (float here, not double or int). Otherwise the cast throws
            // InvalidCastException. A name missing from the list makes FirstOrDefault return null,
            // and GetValue then throws NullReferenceException.
            myAxis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            myAxis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            // An enum cast from object works only if the boxed value is that enum or its
            // underlying integer type.
            myAxis.Direction =
                (MC_DIRECTION_ENUM)propertyList.FirstOrDefault(x => x.Name == "Direction").GetValue();
            myAxis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            myAxis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            myAxis.Velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();

            // BufferMode and Position are passed as arguments to the move. The other settings
            // travel only on the axis properties, so they must be assigned before the call.
            var bufferedModeEnum = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
            var position = (double)propertyList.FirstOrDefault(x => x.Name == "Position").GetValue();
            myAxis.MoveAbsolute(position, bufferedModeEnum);
            // This logs whatever the connection reports as its last command. It must stay right
            // after the move so that command is the move.
            log.Debug(MMCConnection.GetLastCommandLog(myAxis.ConnectionHandle));
        }

        /// <summary>
        /// Function group: Single axes\n
        /// Moves the axis to an absolute position. The parameterization of the action is executed at once and with the positive edge of Execute. 
        /// Note: A movement to the an absolute target position is only possible when the actual position is known. The axis must be homed once before calling this function.
        /// </summary>
        /// <param name="propertyList">Associated properties for the function.</param>
        /// <param name="targetName">Axes/GroupAxes name for perform the G-Code</param>
        public void MoveAbsoluteRepetitive(Collection<IPropItem> propertyList, string targetName)
        {
            // Same property rules as MoveAbsolute, with one difference: the BufferMode property is
            // not read here.
            var myAxis = _maestroComm.GetSingleAxisInstance(targetName);
            myAxis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            myAxis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            myAxis.Direction =
                (MC_DIRECTION_ENUM)propertyList.FirstOrDefault(x => x.Name == "Direction").GetValue();
            myAxis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            myAxis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            myAxis.Velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            // The value must be boxed as uint. An int stored for ExecDelayMs fails the unboxing
            // cast.
            myAxis.ExecuteDelayMs = (uint)propertyList.FirstOrDefault(x => x.Name == "ExecDelayMs").GetValue();

            var position = (double)propertyList.FirstOrDefault(x => x.Name == "Position").GetValue();
            // Buffer mode is always blending-low here, whatever the property list holds.
            myAxis.MoveAbsoluteRepetitive(position, MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE);

            log.Debug(MMCConnection.GetLastCommandLog(myAxis.ConnectionHandle));
        }

        /// <summary>
        /// Function group: Single axes\n
        /// Moves the axis to a relative position. The parameterization of the action is executed at once. 
        /// The execution of the motion command depends on the input parameter Execute within the function.
        /// Note: A movement to the an absolute target position is only possible when the actual position is known. The axis must be homed once before calling this function.	
        /// </summary>
        /// <param name="propertyList">Associated properties for the function.</param>
        /// <param name="targetName">Axes/GroupAxes name for perform the G-Code</param>
        public void MoveAdditive(Collection<IPropItem> propertyList, string targetName)
        {
            // Distance is relative to the current position. The settings below follow the same
            // unboxing rules as in MoveAbsolute.
            var myAxis = _maestroComm.GetSingleAxisInstance(targetName);
            myAxis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            myAxis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            myAxis.Direction =
                (MC_DIRECTION_ENUM)propertyList.FirstOrDefault(x => x.Name == "Direction").GetValue();
            myAxis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            myAxis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            myAxis.Velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();

            var bufferedModeEnum = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode")
                .GetValue();
            // Distance is unboxed as double, so a float stored under this name throws.
            var distance = (double)propertyList.FirstOrDefault(x => x.Name == "Distance").GetValue();

            myAxis.MoveAdditive(distance, bufferedModeEnum);
            log.Debug(MMCConnection.GetLastCommandLog(myAxis.ConnectionHandle));
        }

        /// <summary>
        /// Function group: Single axes\n
        /// Moves the axis to a relative position. The parameterization of the action is executed at once and with the positive edge of Execute.
        /// Note: A movement to the an absolute target position is only possible when the actual position is known. The axis must be homed once before calling this function. 
        /// </summary>
        /// <param name="propertyList">Associated properties for the function.</param>
        /// <param name="targetName">Axes/GroupAxes name for perform the G-Code</param>
        public void MoveAdditiveRepetitive(Collection<IPropItem> propertyList, string targetName)
        {
            // Same property rules as MoveAdditive. BufferMode is not read and ExecDelayMs must be
            // a boxed uint.
            var myAxis = _maestroComm.GetSingleAxisInstance(targetName);
            myAxis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            myAxis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            myAxis.Direction =
                (MC_DIRECTION_ENUM)propertyList.FirstOrDefault(x => x.Name == "Direction").GetValue();
            myAxis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            myAxis.ExecuteDelayMs = (uint)propertyList.FirstOrDefault(x => x.Name == "ExecDelayMs").GetValue();
            myAxis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            myAxis.Velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            var distance = (double)propertyList.FirstOrDefault(x => x.Name == "Distance").GetValue();

            // Buffer mode is always blending-low here, whatever the property list holds.
            myAxis.MoveAdditiveRepetitive(distance, MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE);
            log.Debug(MMCConnection.GetLastCommandLog(myAxis.ConnectionHandle));
        }

        /// <summary>
        /// Function group: Single axes\n
        /// The MC_MoveTable function block moves the axis along the points of a multi-dimensional matrix/table (TABLE MOVEMENT).
        /// Note: MC_MoveTable for axes is available only in modulo mode.
        /// Multidimensional tables are consisted from a matrix W of points, where W is a function group on T1...Tn. The table positions of the points are stored in each dimension.
        /// </summary>
        /// <param name="propertyList">Associated properties for the function.</param>
        /// <param name="targetName">Axes/GroupAxes name for perform the G-Code</param>
        /// <param name="isGroup">Specify if the target is a group or single axis</param>
        public void MoveTable(Collection<IPropItem> propertyList, string targetName, bool isGroup)
        {
            // Table moves always use blending-low buffering. No BufferMode property is read.
            var bufferMode = MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            // The Variable entry must exist, though its value may be null. A missing entry throws
            // before the null check.
            var variable = (ScriptVariable)propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();
            // With no variable given, 0 is passed to the controller as the variable value.
            var variableValue = (uint)0;
            if (variable != null)
                variableValue = variable.VariableValue;
            // The execute delay is always 0 for table moves, for both group and single axis.
            var unNExecDelay = (byte)0;
            if (isGroup)
            {
                // Sixteen zeros are sent as the position argument. No property fills this array.
                var position = new float[16];
                var coordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
                // The transition mode is fixed to none. No property selects it.
                var transitionMode = NC_TRANSITION_MODE_ENUM.TM_NONE_MODE;
                // The group and single-axis paths take different instance lookups. targetName must
                // name an object of the kind selected by isGroup.
                var myAxis = _maestroComm.GetGroupAxisInstance(targetName);
                myAxis.MoveTable(position, coordSystem, transitionMode, bufferMode, variableValue, unNExecDelay);
                log.Debug(MMCConnection.GetLastCommandLog(myAxis.ConnectionHandle));
            }
            else
            {
                var myAxis = _maestroComm.GetSingleAxisInstance(targetName);
                // The single-axis overload takes no coordinate system or position, so CoordSystem
                // is only read for groups.
                myAxis.MoveTable(bufferMode, variableValue, unNExecDelay);
                log.Debug(MMCConnection.GetLastCommandLog(myAxis.ConnectionHandle));
            }
        }

        /// <summary>
        /// Function group: Single axes\n
        /// This function realizes modulo movement of the axis at given velocity without target position. 
        /// The parameterization of the action ist executed at once. The startup of the motion command executes in dependence on the parameter Execute within the function. 
        /// </summary>
        /// <param name="propertyList">Associated properties for the function.</param>
        /// <param name="targetName">Axes/GroupAxes name for perform the G-Code</param>
        public void MoveVelocity(Collection<IPropItem> propertyList, string targetName)
        {
            // Same property rules as MoveAbsolute. No Position is read, because the move has no
            // target.
            var myAxis = _maestroComm.GetSingleAxisInstance(targetName);
            myAxis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            myAxis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            myAxis.Direction =
                (MC_DIRECTION_ENUM)propertyList.FirstOrDefault(x => x.Name == "Direction").GetValue();
            myAxis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            myAxis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            var bufferedModeEnum = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode")
                .GetValue();
            // Velocity goes to the move as an argument instead of onto the axis property. A value
            // left on the axis from an earlier command is not overwritten here.
            var velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();

            myAxis.MoveVelocity(velocity, bufferedModeEnum);
            log.Debug(MMCConnection.GetLastCommandLog(myAxis.ConnectionHandle));
        }


        // class for inserting script parameters
        /// <summary>
        /// method for Home DS402 property setting and invocation.
        /// </summary>
        /// <param name="targetName">the targetName is an axis name identifer.</param>
        public void HomeDS402(Collection<IPropItem> propertyList, string targetName)
        {
            MMCSingleAxis axis = _maestroComm.GetSingleAxisInstance(targetName);

            // Each lookup throws NullReferenceException if the grid lacks that name, because
            // FirstOrDefault then returns null. Each unboxing cast throws InvalidCastException
            // unless the stored object is exactly the target type; a boxed int will not unbox as
            // float.
            axis.HomeAcceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            // Unlike HomeDS402Ex, this path ignores any BufferMode in the grid and always uses low
            // blending.
            axis.HomeBufferedMode = MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            axis.HomeDistanceLimit = (float)propertyList.FirstOrDefault(x => x.Name == "DistanceLimit").GetValue();
            axis.HomingMethod = (int)propertyList.FirstOrDefault(x => x.Name == "HomingMethod").GetValue();
            axis.HomePosition = (double)propertyList.FirstOrDefault(x => x.Name == "Position").GetValue();
            axis.HomeTimeLimit = (uint)propertyList.FirstOrDefault(x => x.Name == "TimeLimit").GetValue();
            axis.HomeTorqueLimit = (float)propertyList.FirstOrDefault(x => x.Name == "TorqueLimit").GetValue();
            axis.HomeVelocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            // HomeDS402 takes no arguments and reads the Home* properties set above, so they must
            // all be assigned before this call.
            axis.HomeDS402();
            // Must run after the command, since it fetches the log of the last command sent on
            // this connection.
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }


        /// <summary>
        /// method for Home DS402Ex property setting and invocation.
        /// </summary>
        /// <param name="targetName">the targetName is an axis name identifer.</param>
        public void HomeDS402Ex(Collection<IPropItem> propertyList, string targetName)
        {
            MMCSingleAxis axis = _maestroComm.GetSingleAxisInstance(targetName);

            float homeAcceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            float homeDistanceLimit = (float)propertyList.FirstOrDefault(x => x.Name == "DistanceLimit").GetValue();
            int homingMethod = (int)propertyList.FirstOrDefault(x => x.Name == "HomingMethod").GetValue();
            double homePosition = (double)propertyList.FirstOrDefault(x => x.Name == "Position").GetValue();
            double homeSearchDetectionVelocityLimit = (double)propertyList.FirstOrDefault(x => x.Name == "DetectionVelocityLimit").GetValue();
            uint homeTimeLimit = (uint)propertyList.FirstOrDefault(x => x.Name == "TimeLimit").GetValue();
            uint homeSearchDetectionTimeLimit = (uint)propertyList.FirstOrDefault(x => x.Name == "DetectionTimeLimit").GetValue();
            float homeTorqueLimit = (float)propertyList.FirstOrDefault(x => x.Name == "TorqueLimit").GetValue();
            float homeVelocityHigh = (float)propertyList.FirstOrDefault(x => x.Name == "VelocityHigh").GetValue();
            float homeVelocityLow = (float)propertyList.FirstOrDefault(x => x.Name == "VelocityLow").GetValue();
            // Execute is passed as a single byte, so the grid must store it boxed as a byte.
            byte execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            // The auxiliary state filter is always passed as null.
            byte[] auxiliaryStateFilter = null;


            var bufMode = propertyList.FirstOrDefault(x => x.Name == "BufferMode");
            // Here the buffer mode comes from the grid, unlike the fixed low blending in
            // HomeDS402.
            axis.HomeDS402Ex(homePosition, homeSearchDetectionVelocityLimit, homeAcceleration, homeVelocityHigh, homeVelocityLow, homeDistanceLimit,
                            homeTorqueLimit, (MC_BUFFERED_MODE_ENUM)bufMode.GetValue(),
                            homingMethod, homeTimeLimit, homeSearchDetectionTimeLimit, execute, auxiliaryStateFilter);
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// method for MoveLinearAbsolute property setting and invocation.
        /// </summary>
        /// <param name="targetName">the targetName is an axis name identifer.</param>
        
        public void MoveLinearAbsolute(Collection<IPropItem> propertyList, string targetName)
        {
            MMCGroupAxis axis = _maestroComm.GetGroupAxisInstance(targetName);
            axis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            axis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            // These values are stored on the group axis and are not arguments, so they must be set
            // before MoveLinearAbsolute is invoked.
            axis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            axis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            // A fresh zeroed array on every call keeps parameters from an earlier move from
            // carrying into this one. It must exist before FillTransition, which writes into slots
            // 0 to 3.
            axis.TransitionParameter = new double[16];
            FillTransition(propertyList, axis);
            
            axis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
            // Holds one target per axis in the group, in the coordinate system set above.
            var positions = (double[])propertyList.FirstOrDefault(x => x.Name == "PositionArray").GetValue();
            var velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            var bufMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
            // Velocity, positions and buffer mode go in as arguments. The other motion settings
            // come from the axis properties set earlier.
            axis.MoveLinearAbsolute(velocity, positions, bufMode);
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
            
        }

        /// <summary>
        /// Copies the blending settings into the group axis. The two percent-blend modes use four
        /// parameters, ncTMNone uses none, and every other mode uses one. Slots that are not
        /// written stay at zero.
        /// </summary>
        private static void FillTransition(Collection<IPropItem> propertyList, MMCGroupAxis axis)
        {
            axis.TransitionMode = (NC_TRANSITION_MODE_ENUM)PropertyGridUtils.GetProperty(propertyList, "TransitionMode").GetValue();
            if (axis.TransitionMode == NC_TRANSITION_MODE_ENUM.ncTMBlendPercentMaxCut ||
                axis.TransitionMode == NC_TRANSITION_MODE_ENUM.ncTMBlendPercentMinCut)
            {
                // The float values widen into the double array without loss.
                axis.TransitionParameter[0] = (float)propertyList.FirstOrDefault(x => x.Name == "TransitionParameter1").GetValue();
                axis.TransitionParameter[1] = (float)propertyList.FirstOrDefault(x => x.Name == "TransitionParameter2").GetValue();
                axis.TransitionParameter[2] = (float)propertyList.FirstOrDefault(x => x.Name == "TransitionParameter3").GetValue();
                axis.TransitionParameter[3] = (float)propertyList.FirstOrDefault(x => x.Name == "TransitionParameter4").GetValue();
            }
            else if (axis.TransitionMode != NC_TRANSITION_MODE_ENUM.ncTMNone)
            {
                axis.TransitionParameter[0] = (float)propertyList.FirstOrDefault(x => x.Name == "TransitionParameter").GetValue();
            }
        }


        /// <summary>
        /// method for MoveLinearAdditive property setting and invocation.
        /// </summary>
        /// <param name="targetName">the targetName is an axis name identifer.</param>
        public void MoveLinearAdditive(Collection<IPropItem> propertyList, string targetName)
        {
            // Mirrors MoveLinearAbsolute step for step. Only the final call differs, treating
            // PositionArray as offsets added to the current target.
            MMCGroupAxis axis = _maestroComm.GetGroupAxisInstance(targetName);
            axis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            axis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            axis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            axis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            // Reallocated for the same reason as in MoveLinearAbsolute, so no stale transition
            // values are sent.
            axis.TransitionParameter = new double[16];
            FillTransition(propertyList, axis);
            
            axis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
            var positions = (double[])propertyList.FirstOrDefault(x => x.Name == "PositionArray").GetValue();
            var velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            var bufMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
            axis.MoveLinearAdditive(velocity, positions, bufMode);
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        // Script Processor class with GMAS mode behavior
        /// <summary>
        /// Move linear relative
        /// </summary>
        /// <param name="propertyList">
        /// The property list.
        /// </param>
        /// <param name="targetName">
        /// The target name.
        /// </param>
        public void MoveLinearRelative(Collection<IPropItem> propertyList, string targetName)
        {
            var axis = this._maestroComm.GetGroupAxisInstance(targetName);

            // FirstOrDefault yields null when a property name is absent, so GetValue then throws a
            // NullReferenceException. The direct casts also throw InvalidCastException unless the
            // boxed value is exactly the target type, for example a boxed double cast to float.
            // Every property read below depends on both rules.
            axis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            axis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            axis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            axis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            // The transition array is replaced with a fresh 16-element array before FillTransition
            // runs, so values left on the shared group axis by an earlier command do not carry
            // over into this move.
            axis.TransitionParameter = new double[16];
            FillTransition(propertyList, axis);
            axis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();

            // Superimposed is always sent as 0, whatever the property list holds.
            axis.Superimposed = 0;

            /*variable input parameter*/
            var distance = (double[])propertyList.FirstOrDefault(x => x.Name == "DistanceArray")
                .GetValue();
            var velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity")
                .GetValue();
            var bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode")
                .GetValue();

            /* execute command*/
            axis.MoveLinearRelative(velocity, distance, bufferMode);

            // The log line holds the controller's last command text for this connection, so it has
            // to run straight after the command, before any other call on the same handle.
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// Move circular absolute
        /// </summary>
        /// <param name="propertyList">
        /// The property list.
        /// </param>
        /// <param name="targetName">
        /// The target name.
        /// </param>
        public void MoveCircularAbsolute(
            Collection<IPropItem> propertyList,
            string targetName)
        {
            var axis = this._maestroComm.GetGroupAxisInstance(targetName);
            axis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            axis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            axis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            axis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            axis.TransitionParameter = new double[16];
            FillTransition(propertyList, axis);
            axis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
            axis.Superimposed = 0;
            axis.Velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            axis.AuxPoint = (double[])propertyList.FirstOrDefault(x => x.Name == "AuxPoint").GetValue();
            var arcShortLong = NC_ARC_SHORT_LONG_ENUM.NC_ARC_SHORT;
            var circleMode = (NC_CIRC_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "CircleMode").GetValue();
            // ArcShortLong is read only for the two bounded circle modes; every other mode sends
            // NC_ARC_SHORT and ignores any ArcShortLong value in the list.
            if (circleMode == NC_CIRC_MODE_ENUM.NC_CIRC_MODE_BOUNDED_ANGLE
                || circleMode == NC_CIRC_MODE_ENUM.NC_CIRC_MODE_BOUNDED_RADIUS)
            {
                arcShortLong = (NC_ARC_SHORT_LONG_ENUM)propertyList.FirstOrDefault(x => x.Name == "ArcShortLong").GetValue();
            }

            var pathChoice = (NC_PATH_CHOICE_ENUM)propertyList.FirstOrDefault(x => x.Name == "PathChoice").GetValue();
            var bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
            // For a full circle the end point carries the sweep angle rather than a position: a
            // fresh 16-element array with Angle in element 0 and zeros elsewhere. Any other mode
            // takes the EndPoint array as given.
            if (circleMode != NC_CIRC_MODE_ENUM.NC_CIRC_MODE_FULL_CIRCLE)
            {
                axis.EndPoint = (double[])propertyList.FirstOrDefault(x => x.Name == "EndPoint").GetValue();
            }
            else
            {
                axis.EndPoint = new double[16];
                axis.EndPoint[0] = (double)propertyList.FirstOrDefault(x => x.Name == "Angle").GetValue();
            }

            axis.MoveCircularAbsolute(arcShortLong, pathChoice, circleMode, bufferMode);

            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// Move polynom absolute
        /// </summary>
        /// <param name="propertyList">
        /// The property list.
        /// </param>
        /// <param name="targetName">
        /// The target name.
        /// </param>
        public void MovePolynomAbsolute(Collection<IPropItem> propertyList, string targetName)
        {
            var axis = this._maestroComm.GetGroupAxisInstance(targetName);

            axis.Acceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Acceleration").GetValue();
            axis.Deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            axis.Jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            axis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
            axis.Superimposed = 0;
            axis.Velocity = (float)propertyList.FirstOrDefault(x => x.Name == "Velocity").GetValue();
            axis.AuxPoint = (double[])propertyList.FirstOrDefault(x => x.Name == "AuxPoint").GetValue();
            axis.EndPoint = (double[])propertyList.FirstOrDefault(x => x.Name == "EndPoint").GetValue();
            axis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            var bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();

            // The values are written to the axis first and then passed back from the axis
            // properties, so the axis keeps the same values that were sent with this move.
            axis.MovePolynomAbsolute(
                axis.AuxPoint,
                axis.EndPoint,
                axis.Velocity,
                axis.Acceleration,
                axis.Deceleration,
                axis.Jerk,
                axis.CoordSystem,
                bufferMode,
                axis.Superimposed,
                axis.Execute);
            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// Move path
        /// </summary>
        /// <param name="propertyList">
        /// The property list.
        /// </param>
        /// <param name="targetName">
        /// The target name.
        /// </param>
        public void MovePath(Collection<IPropItem> propertyList, string targetName)
        {
            var axis = this._maestroComm.GetGroupAxisInstance(targetName);
            axis.TransitionParameter = new double[16];
            axis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
            // A path move always uses NC_TM_NONE with a zeroed transition array, and no transition
            // values are read from the property list.
            axis.TransitionMode = NC_TRANSITION_MODE_ENUM.NC_TM_NONE;

            axis.Superimposed = 0;
            // The Variable property must be present, but its value may be null. In that case a
            // variable value of 0 is sent.
            var variable = (ScriptVariable)propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();
            uint variableValue = 0;
            if (variable != null)
            {
                variableValue = variable.VariableValue;
            }

            // Execute and buffer mode are fixed for path moves: execute is 1 and the buffer mode
            // is MC_BLENDING_LOW_MODE. Any Execute or BufferMode entries in the list are ignored.
            const byte executeMode = 1;
            const MC_BUFFERED_MODE_ENUM BufferMode = MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            /* execute command*/
            axis.MovePath(BufferMode, variableValue, executeMode);

            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// Move torque
        /// </summary>
        /// <param name="propertyList">
        /// The property list.
        /// </param>
        /// <param name="targetName">
        /// The target name.
        /// </param>
        public void MoveTorque(Collection<IPropItem> propertyList, string targetName)
        {
            var axis = this._maestroComm.GetSingleAxisInstance(targetName);
            /*variable input parameter*/
            var targetTorque =
                Convert.ToDouble(
                    propertyList.FirstOrDefault(x => x.Name == "TargetTorque").GetValue());
            // The lookup name is spelled "TorqeVelocity" and must match the property name exactly.
            var torqueVelocity =
                Convert.ToDouble(
                    propertyList.FirstOrDefault(x => x.Name == "TorqeVelocity").GetValue());
            var torqueAcceleration =
                Convert.ToDouble(
                    propertyList.FirstOrDefault(x => x.Name == "TorqueAcceleration").GetValue());
            axis.Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            var bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();

            axis.MoveTorque(targetTorque, torqueVelocity, torqueAcceleration, bufferMode);

            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        /// <summary>
        /// Sets the notification.
        /// </summary>
        /// <param name="propertyList">The property list.</param>
        /// <param name="targetName">Name of the target.</param>
        public void SetNotification(Collection<IPropItem> propertyList, string targetName)
        {
            int eventCode;
            var eventCodeValue = propertyList.FirstOrDefault(x => x.Name == "EventCode");
            // If EventCode is missing or its text does not parse as an int, the method returns
            // without sending anything and without logging. A null value inside an existing item
            // still throws on ToString.
            if (eventCodeValue == null || !int.TryParse(eventCodeValue.GetValue().ToString(), out eventCode))
            {
                return;
            }

            uint notificationPropertyID;
            ushort notificationPropertySubIDEntries;
            short notificationPropertySubIDTable;

            var axis = this._maestroComm.GetSingleAxisInstance(targetName);
            // The notification ID outputs are required by the call signature but are not used
            // afterwards.
            axis.InsertNotificationFb(
                eventCode,
                out notificationPropertyID,
                out notificationPropertySubIDEntries,
                out notificationPropertySubIDTable);

            log.Debug(MMCConnection.GetLastCommandLog(axis.ConnectionHandle));
        }

        #region public

        /// <summary>
        /// Sets Digital Outputs
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        /// <param name="isCAN">If true CAN  else MCI group</param>
        public void SetDigitalOutputs(Collection<IPropItem> propertyList, string targetName, bool isCAN)
        {
            // Bits 0-3 of the mask come from the boolean properties "Data0".."Data3"; a property
            // that is set yields 1 << n. Example: Data0 and Data2 set gives 0b0101 = 5.
            var outputMask = 0;
            MMCSingleAxis singleAxis = _maestroComm.GetSingleAxisInstance(targetName);
            for (int bitNumber = 0; bitNumber < 4; bitNumber++)
            {
                // A missing "DataN" property makes FirstOrDefault return null and the GetValue
                // call throws; a value that is not a bool throws InvalidCastException.
                if ((bool)propertyList.FirstOrDefault(x => x.Name == string.Format("Data{0}", bitNumber)).GetValue())
                {
                    outputMask |= (1 << bitNumber);
                }
            }

            // For the MCI group the four bits are moved up to bits 16-19, so mask 5 is sent as
            // 0x00050000. For CAN they stay in bits 0-3.
            if (!isCAN)
            {
                outputMask = outputMask << 16;
            }

            // Only the computed mask is written here. Output bits that this method does not set
            // are sent as 0.
            singleAxis.SetDigOutputs32Bit(0, (uint) outputMask);
            


            log.Debug(MMCConnection.GetLastCommandLog(singleAxis.ConnectionHandle));
        }

        /// <summary>
        /// Sets extended operational mode
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        public void SetOperationalModeEx(Collection<IPropItem> propertyList, string targetName)
        {
            // The three casts unbox the property values directly, so each stored value must be
            // exactly OPM402, MC_EXECUTION_MODE and double. A boxed int or float throws
            // InvalidCastException.
            OPM402 opMode = (OPM402) propertyList.FirstOrDefault(x => x.Name == "MotionMode").GetValue();
            var execMode = (MC_EXECUTION_MODE) propertyList.FirstOrDefault(x => x.Name == "ExecutionMode").GetValue();
            double initModeValue =
                (double) propertyList.FirstOrDefault(x => x.Name == "InitModeValue").GetValue();

            MMCSingleAxis singleAxis = _maestroComm.GetSingleAxisInstance(targetName);

            singleAxis.SetOpMode(opMode, execMode, initModeValue);
            log.Debug(MMCConnection.GetLastCommandLog(singleAxis.ConnectionHandle));

        }

        /// <summary>
        /// Sets position override
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        public void SetOverride(Collection<IPropItem> propertyList, string targetName)
        {
            float velFactor = (float)propertyList.FirstOrDefault(x => x.Name == "VelFactor").GetValue();
            float AccFactor = 0.0f;
            // Only the velocity factor is read from "VelFactor". The acceleration factor, the
            // jerk factor and the sensor mask are always sent as 0.
            float jerkFactor = 0.0f;
            ushort sensorMask = 0;
            MMCSingleAxis singleAxis = _maestroComm.GetSingleAxisInstance(targetName);
            singleAxis.SetOverride(velFactor, AccFactor, jerkFactor, sensorMask);
            log.Debug(MMCConnection.GetLastCommandLog(singleAxis.ConnectionHandle));
        }


        /// <summary>
        /// Loads the CAM table that is stored in a tdf file to Maestro
        /// </summary>
        /// <param name="propertyList"></param>
        public void LoadTableFromFile(Collection<IPropItem> propertyList)
        {
            ushort axisNumber = 0;

            // With no "AxisName" property this line throws. When the value is not a
            // ScriptTargetModel, axisNumber stays 0.
            var axisNameObj = propertyList.FirstOrDefault(x => x.Name == "AxisName").GetValue();

            var axis = axisNameObj as ScriptTargetModel;
            if (axis != null)
            {
                axisNumber = GetGroupOrSingleAxisInstance(axis).AxisReference;
            }

            string pathToTableFile = (string) propertyList.FirstOrDefault(x => x.Name == "PathToTableFile").GetValue();
            if (string.IsNullOrWhiteSpace(pathToTableFile))
            {
                // The path is checked before the table load, so an empty or whitespace-only path
                // never reaches the controller.
                throw new Exception(SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL);
            }

            // The file load is given a zeroed 16-element point buffer.
            float[] tablePoints = new float[16];

            NC_TRANSITION_MODE_ENUM mode = NC_TRANSITION_MODE_ENUM.MC_TM_NONE_MODE;
            MC_BUFFERED_MODE_ENUM bufferMode = MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            MC_COORD_SYSTEM_ENUM coordSystem = (MC_COORD_SYSTEM_ENUM) ((propertyList.FirstOrDefault(x => x.Name == "CoordSystem"))).GetValue();
            NC_MOTION_TABLE_TYPE_ENUM tableType = (NC_MOTION_TABLE_TYPE_ENUM) ((propertyList.FirstOrDefault(x => x.Name == "TableType"))).GetValue();
            ScriptVariable variable = (ScriptVariable) propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();

            // The handle variable is checked before anything is sent. This avoids loading a table
            // whose handle would have nowhere to be stored.
            if (variable==null)
            {
                throw new Exception(SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL);
            }


            // The returned handle is kept in the script variable. UnloadTable and CAMIn later read
            // it back from that variable.
            uint handle = MMCConnection.LoadTableFromFile(_maestroComm.ConnectionHandle, tablePoints, mode, bufferMode, tableType, coordSystem, axisNumber, pathToTableFile);

            log.Debug(MMCConnection.GetLastCommandLog(_maestroComm.ConnectionHandle));
            if (variable != null)
            {
                variable.VariableValue = handle;
            }
       
        }


        /// <summary>
        /// Loads the CAM table that is stored in a tdf file to Maestro
        /// </summary>
        /// <param name="propertyList"></param>
        public void ECAMTableSelect(Collection<IPropItem> propertyList)
        {
            string pathToTableFile = propertyList.GetPropertyValue<string>("PathToTableFile");
            if (string.IsNullOrWhiteSpace(pathToTableFile))
            {
                throw new Exception(SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL);
            }

            // The path is checked first, then the handle variable. A bad script stops before the
            // MMCCamTable is created.
            ScriptVariable variable = propertyList.GetPropertyValue<ScriptVariable>("Variable");

            ThrowOnNull(variable, SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL);

            // A controlling group of -1 is passed to SelectTable with the fixed start point 0 and
            // the load-from-file mode.
            int controllingGroup = -1;
            double yAxisGap = propertyList.GetPropertyValue<double>("Gap");
            double xAxisoffset = propertyList.GetPropertyValue<double>("MasterStartPosition");

            bool atXPos = propertyList.GetPropertyValue<bool>("MasterPositionAbsolute");
            bool atYPos = propertyList.GetPropertyValue<bool>("SlavePositionAbsolute"); ;

            MC_COORD_SYSTEM_ENUM coordSystem = MC_COORD_SYSTEM_ENUM.MC_ACS_COORD; //always Act for this command

            CAM_TABLE_MODE_ENUM eCAMMode = CAM_TABLE_MODE_ENUM.camTableLoadFromFile;

            const int START_TABLE_POINT = 0;

             uint tableID;

            MMCCamTable camTable = new MMCCamTable(_maestroComm.ConnectionHandle);

            // tableID comes back through the out parameter and is stored in the variable. CAMIn
            // reads it from there and uses it as the cam table.
            camTable.SelectTable(controllingGroup, pathToTableFile, yAxisGap, xAxisoffset, coordSystem, eCAMMode, START_TABLE_POINT,  atXPos, atYPos, out tableID);

            variable.VariableValue = tableID;
        }


        /// <summary>
        /// Couples the slave axis given by "AxisName" to a master through the cam table whose ID is
        /// held in "Variable".
        /// </summary>
        public void CAMIn(Collection<IPropItem> propertyList)
        {

            ScriptVariable variable = propertyList.GetPropertyValue<ScriptVariable>("Variable");
            ThrowOnNull(variable, SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL);

            double masterOffset = propertyList.GetPropertyValue<double>("MasterOffset");
            double slaveOffset = propertyList.GetPropertyValue<double>("SlaveOffset");
            double masterScaling = propertyList.GetPropertyValue<double>("MasterScaling");
            double slaveScaling = propertyList.GetPropertyValue<double>("SlaveScaling");
            double startDistance = propertyList.GetPropertyValue<double>("MasterStartDistance");
            double syncPosition = propertyList.GetPropertyValue<double>("MasterSyncPosition");

            ECAM_VALUE_SRC_ENUM eMasterValueSource = propertyList.GetPropertyValue<ECAM_VALUE_SRC_ENUM>("MasterValueSource");
            CURVE_TYPE_ENUM eCurveType = propertyList.GetPropertyValue<CURVE_TYPE_ENUM>("CurveType");
            ECAM_PERIODIC_ENUM ePeriodicMode = propertyList.GetPropertyValue<ECAM_PERIODIC_ENUM>("PeriodicMode");

            bool bAutoOffset = propertyList.GetPropertyValue<bool>("AutoOffset");
            bool bExecute = propertyList.GetPropertyValue<bool>("Execute");

            MMCNode admMaster= null;
            // When "MasterReference" is not set, admMaster stays null and null is passed to CamIn
            // as the master.
            ScriptTargetModel axis = propertyList.GetPropertyValue<ScriptTargetModel>("MasterReference");
            if (axis != null)
            {
                admMaster = _maestroComm.GetSingleAxisInstance(axis.Name);
            }

           MMCNode admSlave = null;
            ScriptTargetModel targetModel = propertyList.GetPropertyValue<ScriptTargetModel>("AxisName");
           // Unlike the master, the slave is not null-checked. A missing "AxisName" value throws
           // NullReferenceException here.
           admSlave = _maestroComm.GetSingleAxisInstance(targetModel.Name);
           MC_BUFFERED_MODE_ENUM bufferMode = MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            uint executionOptions = 0;

            // The variable value is expected to hold the table ID written by ECAMTableSelect or
            // LoadTableFromFile.
            uint cameTable = variable.VariableValue;
            ((MMCAxis)admSlave).CamIn(admMaster,masterOffset, slaveOffset,masterScaling,slaveScaling, startDistance, syncPosition, eMasterValueSource, bufferMode, executionOptions,eCurveType, ePeriodicMode, cameTable, bAutoOffset, bExecute);
        }


        /// <summary>
        /// Takes the slave axis out of cam motion.
        /// </summary>
        public void CAMOut(Collection<IPropItem> propertyList)
        {
 
            bool bExecute = propertyList.GetPropertyValue<bool>("Execute");


            MMCNode admSlave = null;
            ScriptTargetModel targetModel = propertyList.GetPropertyValue<ScriptTargetModel>("AxisName");
            // When "AxisName" is null, admSlave stays null and the CamOut call below throws
            // NullReferenceException.
            if (targetModel != null)
            {
                admSlave = _maestroComm.GetSingleAxisInstance(targetModel.Name);
            }
          

            ((MMCAxis)admSlave).CamOut(bExecute);

        }

        /// <summary>
        /// Unloads the selected CAM table
        /// </summary>
        /// <param name="propertyList"></param>
        public void UnloadTable(Collection<IPropItem> propertyList)
        {
            bool bUnloadAll = (bool) propertyList.FirstOrDefault(x => x.Name == "UnloadAll").GetValue();
            uint handle;
            // With "UnloadAll" set, the handle uint.MaxValue is sent instead of the handle of a
            // single table.
            if (bUnloadAll)
            {
                handle = uint.MaxValue;
            }
            else
            {
                ScriptVariable variable = (ScriptVariable) propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();
                // With no handle variable, handle 0 is sent.
                handle = 0;

                if (variable != null)
                {
                    handle = variable.VariableValue;
                }
            }

            MMCConnection.UnloadTable(_maestroComm.ConnectionHandle, handle);
            log.Debug(MMCConnection.GetLastCommandLog(_maestroComm.ConnectionHandle));
        }

        /// <summary>
        /// Resets the mapper function block list
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        public void ClearFBList(Collection<IPropItem> propertyList)
        {
            // Without an axis target, the list for axis reference 0 is reset.
            ushort axisNumber = 0;

            var axisNameObj = propertyList.FirstOrDefault(x => x.Name == "AxisName").GetValue();

            var axis = axisNameObj as ScriptTargetModel;
            if (axis != null)
            {
                axisNumber = GetGroupOrSingleAxisInstance(axis).AxisReference;
            }
            
            MMCConnection.ResetFBList(_maestroComm.ConnectionHandle, axisNumber);
        }

        /// <summary>
        /// Sends command via SDO
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        public void  SendSdoCmd(Collection<IPropItem> propertyList, string targetName)
        {
           // The value must be a boxed int. Only the first dataLength bytes of its 4-byte form are
           // meant to be sent.
           int data = (int)propertyList.FirstOrDefault(x => x.Name == "Data").GetValue();
            uint dataLength = Convert.ToUInt32(propertyList.FirstOrDefault(x => x.Name == "DataLength").GetValue());
            ushort index = (ushort)propertyList.FirstOrDefault(x => x.Name == "Index").GetValue();
            byte subIndex = (byte) propertyList.FirstOrDefault(x => x.Name == "SubIndex").GetValue();
            byte command = Convert.ToByte(propertyList.FirstOrDefault(x => x.Name == "Service").GetValue());

            int outValue;
            
            // Service 2 is an upload (read) from the object dictionary. Every other service value
            // is sent as a download (write). Both directions use a timeout of 1000.
            if (command == 2)
            {
                // The uploaded value in outValue is discarded and no log line is written on this
                // path.
                _maestroComm.GetSingleAxisInstance(targetName).UploadSDO(index, subIndex, dataLength, out outValue, 1000);
                return;
            }
            // BitConverter follows the machine's byte order. On little-endian hosts 0x01020304
            // becomes 04 03 02 01.
            byte[] dataArray = BitConverter.GetBytes(data);

            _maestroComm.GetSingleAxisInstance(targetName).DownloadSDO(index, subIndex, dataArray, dataLength, 1000);
        }

        /// <summary>
        /// Sends command to node via SDO service object
        /// </summary>
        /// <param name="propertyList">List of properties</param>
        /// <param name="targetName">Axis name</param>
        public void SendCmdViaSDO(Collection<IPropItem> propertyList, string targetName)
        {
            string cmd = (string) propertyList.FirstOrDefault(x => x.Name == "Command").GetValue();
            int timeout = (int) propertyList.FirstOrDefault(x => x.Name == "Timeout").GetValue();
            int type = (int) propertyList.FirstOrDefault(x => x.Name == "CommandType").GetValue();


            MMCSingleAxis singleAxis = _maestroComm.GetSingleAxisInstance(targetName);

            // Only types 1 (int), 2 (float) and 3 (void) send anything. Any other type skips the
            // send but still logs the last command.
            switch (type)
            {
                case 1:
                    singleAxis.SendIntCmdViaSDO(cmd, timeout);
                    break;
                case 2:
                    singleAxis.SendFloatCmdViaSDO(cmd, timeout);
                    break;
                case 3:
                singleAxis.SendVoidCmdViaSDO(cmd, timeout);
                    break;
            }

            log.Debug(MMCConnection.GetLastCommandLog(singleAxis.ConnectionHandle));
        }

        public void LoadErrorCorrTable(Collection<IPropItem> propertyList)
        {
            MMCErrorCorr errCorr = new MMCErrorCorr(_maestroComm.ConnectionHandle);
            NC_ERROR_TABLE_NUMBER etTable = (NC_ERROR_TABLE_NUMBER)propertyList.FirstOrDefault(x => x.Name == "ETNumber").GetValue();
            double maxCorrection = (double)propertyList.FirstOrDefault(x => x.Name == "MaxCorrectionDelta").GetValue();
            // A null "PathToETFile" value becomes an empty string instead of throwing. The
            // property is looked up twice.
            string etFile = propertyList.FirstOrDefault(x => x.Name == "PathToETFile").GetValue() != null ? propertyList.FirstOrDefault(x => x.Name == "PathToETFile").GetValue().ToString() : "";

            // The table is built from the maximum correction delta, the table number and the file
            // path, and then loaded in a single call.
            ErrorCorrTable table = ErrorCorrTable.CreateErrorCorrTable(maxCorrection, etTable, etFile);

            errCorr.LoadErrorCorrTable(table);
            log.Debug(MMCConnection.GetLastCommandLog(_maestroComm.ConnectionHandle));
        }

        public void UnloadErrorCorrTable(Collection<IPropItem> propertyList)
        {
            // A new MMCErrorCorr object is created for each call on the shared connection handle,
            // as in the load method.
            MMCErrorCorr errCorr = new MMCErrorCorr(_maestroComm.ConnectionHandle);
            NC_ERROR_TABLE_NUMBER etTable = (NC_ERROR_TABLE_NUMBER)propertyList.FirstOrDefault(x => x.Name == "ETNumber").GetValue();

            errCorr.UnloadErrorCorrTable(etTable);
            log.Debug(MMCConnection.GetLastCommandLog(_maestroComm.ConnectionHandle));

        }

        #endregion


        /// <summary>
        /// FirstOrDefault returns null when "ETNumber" is absent, so GetValue throws
        /// NullReferenceException. The same applies to every required property lookup in this
        /// class.
        /// </summary>
        public void DisableErrorCorrTable(Collection<IPropItem> propertyList)
        {
            var objCorrTable = new MMCErrorCorr(_maestroComm.ConnectionHandle);
            var eTNumber = (NC_ERROR_TABLE_NUMBER)propertyList.FirstOrDefault(x => x.Name == "ETNumber").GetValue();
            objCorrTable.DisableErrorCorrTable(eTNumber);

            log.Debug(MMCConnection.GetLastCommandLog(this._maestroComm.ConnectionHandle));
        }

        public void EnableErrorCorrTable(Collection<IPropItem> propertyList)
        {
            var objCorrTable = new MMCErrorCorr(_maestroComm.ConnectionHandle);
            var eTNumber = (NC_ERROR_TABLE_NUMBER)propertyList.FirstOrDefault(x => x.Name == "ETNumber").GetValue();
            objCorrTable.EnableErrorCorrTable(eTNumber);

            log.Debug(MMCConnection.GetLastCommandLog(this._maestroComm.ConnectionHandle));
        }

        /// <summary>
        /// Links the target axis to the axis chosen under "SlaveReference". If that value is not a
        /// ScriptTargetModel, master reference 0 is sent. This method writes nothing to the log.
        /// </summary>
        public void LinkAxis(Collection<IPropItem> propertyList, string targetName)
        {
            ushort masterAxisReference = 0;
            var masterAxis = propertyList.FirstOrDefault(x => x.Name == "SlaveReference").GetValue();
            if (masterAxis is ScriptTargetModel)
            {
                // The cast to MMCAxis is needed to read AxisReference, which the controller uses
                // to identify the axis.
                masterAxisReference = ((DraleLix.GMAS.MMCLibDotNET.MMCAxis)this._maestroComm.GetSingleAxisInstance((masterAxis as ScriptTargetModel).Name)).AxisReference;
            }

            // Convert.ToByte throws OverflowException for values outside 0..255.
            var linkMode = Convert.ToByte( propertyList.FirstOrDefault(x => x.Name == "Mode").GetValue());
            this._maestroComm.GetSingleAxisInstance(targetName).LinkAxis(0, 0, 0, 0, masterAxisReference, linkMode);
        }

        public void UnLinkAxis(Collection<IPropItem> propertyList, string targetName)
        {
            MMCSingleAxis objSingleAxis = _maestroComm.GetSingleAxisInstance(targetName);

            objSingleAxis.UnLinkAxis();

            log.Debug(MMCConnection.GetLastCommandLog(objSingleAxis.ConnectionHandle));
        }

        /// <summary>
        /// The encoder call takes ucMode before ucGroupID, which is the reverse of the order they
        /// are read in.
        /// </summary>
        public void ConfigVirtualEncoder(Collection<IPropItem> propertyList, string targetName)
        {
            double lowPos = Convert.ToDouble(propertyList.FirstOrDefault(x => x.Name == "LowPos").GetValue());
            double highPos = Convert.ToDouble(propertyList.FirstOrDefault(x => x.Name == "HighPos").GetValue());
            // This is a direct unbox, so the stored value must already be a Single. A double or
            // int stored here throws InvalidCastException, whereas Convert.To* would not.
            Single fFactor = (Single)propertyList.FirstOrDefault(x => x.Name == "fFactor").GetValue();
            Byte ucGroupID = Convert.ToByte(propertyList.FirstOrDefault(x => x.Name == "ucGroupID").GetValue());
            Byte ucMode = Convert.ToByte(propertyList.FirstOrDefault(x => x.Name == "ucMode").GetValue());

            var objSingleAxis = _maestroComm.GetSingleAxisInstance(targetName);

            objSingleAxis.ConfigVirtualEncoder(lowPos, highPos, fFactor, ucMode, ucGroupID);

            log.Debug(MMCConnection.GetLastCommandLog(objSingleAxis.ConnectionHandle));
        }

        public void CancelVirtualEncoder(Collection<IPropItem> propertyList, string targetName)
        {
            MMCSingleAxis objSingleAxis = _maestroComm.GetSingleAxisInstance(targetName);

            objSingleAxis.CancelVirtualEncoder();

            log.Debug(MMCConnection.GetLastCommandLog(objSingleAxis.ConnectionHandle));
        }

        /// <summary>
        /// isGroup chooses between the group-axis and single-axis instance for the same target
        /// name.
        /// </summary>
        public void DWell(Collection<IPropItem> propertyList, string targetName, bool isGroup)
        {
            // This is a direct unbox, so the stored value must be a uint. A boxed int throws
            // InvalidCastException.
            uint dWellTime = (uint)propertyList.FirstOrDefault(x => x.Name == "DWellTime").GetValue();

            if (isGroup)
            {
                MMCGroupAxis objGroupAxis = _maestroComm.GetGroupAxisInstance(targetName);
                objGroupAxis.DWell(dWellTime);
                log.Debug(MMCConnection.GetLastCommandLog(objGroupAxis.ConnectionHandle));
            }
            else
            {
                MMCSingleAxis objSingleAxis = _maestroComm.GetSingleAxisInstance(targetName);
                objSingleAxis.DWell(dWellTime);
                log.Debug(MMCConnection.GetLastCommandLog(objSingleAxis.ConnectionHandle));
            }
        }

        /// <summary>
        /// Deceleration and Jerk must be stored as float. They are unboxed directly, not converted.
        /// </summary>
        public void GroupStop(Collection<IPropItem> propertyList, string targetName)
        {
            var deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            var jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            MC_BUFFERED_MODE_ENUM bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();

            var objGroupAxis = _maestroComm.GetGroupAxisInstance(targetName);

            objGroupAxis.GroupStop(deceleration, jerk, bufferMode);

            log.Debug(MMCConnection.GetLastCommandLog(objGroupAxis.ConnectionHandle));
        }

        public void GroupHalt(Collection<IPropItem> propertyList, string targetName)
        {
            var deceleration = (float)propertyList.FirstOrDefault(x => x.Name == "Deceleration").GetValue();
            var jerk = (float)propertyList.FirstOrDefault(x => x.Name == "Jerk").GetValue();
            MC_BUFFERED_MODE_ENUM bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();

            var objGroupAxis = _maestroComm.GetGroupAxisInstance(targetName);

            objGroupAxis.GroupHalt(deceleration, jerk, bufferMode);

            log.Debug(MMCConnection.GetLastCommandLog(objGroupAxis.ConnectionHandle));
        }

        public void GroupEnable(Collection<IPropItem> propertyList, string targetName)
        {
            MMCGroupAxis objGroupAxis = _maestroComm.GetGroupAxisInstance(targetName);

            objGroupAxis.GroupEnable();

            log.Debug(MMCConnection.GetLastCommandLog(objGroupAxis.ConnectionHandle));
        }

        public void GroupDisable(Collection<IPropItem> propertyList, string targetName)
        {
            MMCGroupAxis objGroupAxis = _maestroComm.GetGroupAxisInstance(targetName);

            objGroupAxis.GroupDisable();

            log.Debug(MMCConnection.GetLastCommandLog(objGroupAxis.ConnectionHandle));
        }

        /// <summary>
        /// Builds the whole transform in one parameter block before sending it. TrCoef arrives as a
        /// jagged array and is flattened row after row, so a 2x3 input becomes a 6-element array in
        /// row order.
        /// </summary>
        public void SetKinTransform(Collection<IPropItem> propertyList, string targetName)
        {
            var setTransformParam = new MmcSetkintransformParam();

            setTransformParam.TrCoef = ((double[][])propertyList.FirstOrDefault(x => x.Name == "TrCoef").GetValue()).SelectMany(x => x).ToArray();

            setTransformParam.NumAxes = (int)propertyList.FirstOrDefault(x => x.Name == "NumAxes").GetValue();

            // The buffer mode is fixed to MC_BLENDING_LOW_MODE for this command and is not read
            // from the property list.
            setTransformParam.BufferMode = MC_BUFFERED_MODE_ENUM.MC_BLENDING_LOW_MODE;
            var iKinTransFunTypes = (ListItemModel[])propertyList.FirstOrDefault(x => x.Name == "McsToAcsFuncID").GetValue();
            setTransformParam.McsToAcsFuncID = new NC_TR_FUNC_ID_ENUM[iKinTransFunTypes.Length];

            for (int i = 0; i < iKinTransFunTypes.Length; i++)
            {
                // A null entry leaves the enum default at that index instead of throwing. The
                // array length always matches the property list, including empty slots.
                if (iKinTransFunTypes[i].Value != null)
                {
                    setTransformParam.McsToAcsFuncID[i] = (NC_TR_FUNC_ID_ENUM)iKinTransFunTypes[i].Value;
                }
            }

            var refereceNode = (ListItemModel[])propertyList.FirstOrDefault(x => x.Name == "Node").GetValue();
            setTransformParam.Node = new UInt32[refereceNode.Length];
            ScriptTargetModel set = null;
            for (int i = 0; i < refereceNode.Length; i++)
            {
                set = refereceNode[i].Value as ScriptTargetModel;
                if (set != null)
                {
                    // A node whose axis lookup throws is skipped, and its slot keeps the default
                    // reference 0. The command is still sent with the remaining nodes.
                    try
                    {
                        setTransformParam.Node[i] = ((DraleLix.GMAS.MMCLibDotNET.MMCAxis)this._maestroComm.GetSingleAxisInstance(set.Name)).AxisReference;
                    }
                    catch (Exception)
                    {
                    }
                }
            }

            var iNcTypes = (ListItemModel[])propertyList.FirstOrDefault(x => x.Name == "NcType").GetValue();
            setTransformParam.NcType = new NC_AXIS_IN_GROUP_TYPE_ENUM[iNcTypes.Length];

            for (int i = 0; i < iNcTypes.Length; i++)
            {

                if (iNcTypes[i].Value != null)
                {
                    setTransformParam.NcType[i] = (NC_AXIS_IN_GROUP_TYPE_ENUM)iNcTypes[i].Value;
                }


            }

            // Execute = 1 tells the controller to apply the parameter block.
            setTransformParam.Execute = 1;

            var objGroupAxis = _maestroComm.GetGroupAxisInstance(targetName);

            objGroupAxis.SetKinTransform(ref setTransformParam);

            log.Debug(MMCConnection.GetLastCommandLog(objGroupAxis.ConnectionHandle));
        }

        /// <summary>
        /// Always sends 16 node slots. Only slots 1 through iNumAxes are filled from the "_i"
        /// suffixed properties; the rest stay default apart from a zeroed 3-element coefficient
        /// array.
        /// </summary>
        public void SetKinTransformExCartesian(Collection<IPropItem> propertyList, string targetName)
        {
            var setTransformParamEx = new MC_KIN_REF_CARTESIAN();

            setTransformParamEx.iNumAxes = (int)(propertyList.FirstOrDefault(x => x.Name == "NumAxes").GetValue());
            setTransformParamEx.sNode = new MC_KIN_NODE_DEF[16];

            // The loop runs from 1 because the property names carry 1-based suffixes ("NcType_1").
            // The node is stored at i - 1.
            for (var i = 1; i <= setTransformParamEx.sNode.Length; i++)
            {
                var node = new MC_KIN_NODE_DEF();
                // The coefficients default to three zeros. They are replaced only when the
                // function is FUN_SCALE_AND_OFFSET, so other function IDs always send zeros.
                node.ulTrCoef = new double[3];

                if (i <= setTransformParamEx.iNumAxes)
                {
                    var nodePropType = propertyList.FirstOrDefault(x => x.Name == "NcType_" + i);
                    if (nodePropType != null)
                    {
                        // The cast assumes the property is a PropItem<ListItemModel> whose Value
                        // is not null. A different item type or an empty selection throws here.
                        node.eType = (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)(nodePropType as PropItem<ListItemModel>).Value.Value;
                    }

                    var nodePropFuncId = propertyList.FirstOrDefault(x => x.Name == "McsToAcsFuncID_" + i);
                    if (nodePropFuncId != null)
                    {
                        node.iMcsToAcsFuncID = (NC_TR_FUNC_ID_ENUM)(nodePropFuncId as PropItem<ListItemModel>).Value.Value;
                    }

                    // This compares the value set just above. If "McsToAcsFuncID_i" is missing, it
                    // compares the enum default instead.
                    if (node.iMcsToAcsFuncID == NC_TR_FUNC_ID_ENUM.FUN_SCALE_AND_OFFSET)
                    {
                        node.ulTrCoef = GetTrCoefArray(propertyList, i);
                    }

                    ScriptTargetModel nodeTarget = null;

                    var nodePropTarget = propertyList.FirstOrDefault(x => x.Name == "Node_" + i);

                    if (nodePropTarget != null && nodePropTarget.GetValue() != null)
                    {
                        nodeTarget = nodePropTarget.GetValue() as ScriptTargetModel;
                        // Unlike SetKinTransform, a failed axis lookup here stops the whole
                        // command. The controller receives nothing, and the caller sees
                        // SCRIPT_EXCEPTION_AXIS_IS_NULL.
                        try
                        {
                            node.hNode = ((DraleLix.GMAS.MMCLibDotNET.MMCAxis)this._maestroComm.GetSingleAxisInstance(nodeTarget.Name)).AxisReference;
                        }
                        catch
                        {
                            throw new Exception(SCRIPT_EXCEPTION_AXIS_IS_NULL);
                        }
                    }
                }
                setTransformParamEx.sNode[i - 1] = node;
            }

            var objGroupAxis = _maestroComm.GetGroupAxisInstance(targetName);

            objGroupAxis.SetKinTransformCartesian(setTransformParamEx);

            log.Debug(MMCConnection.GetLastCommandLog(objGroupAxis.ConnectionHandle));
        }

        #region kin

        /// <summary>
        /// Builds a delta-robot kinematic setup from the property grid and sends it to the named
        /// group axis. The scalar properties (NumAxes, dbArm, dbForeArm, dbBaseRadius,
        /// dbEndEffectorRadius) must exist and hold boxed values of the exact cast type, or the
        /// unboxing casts below throw.
        /// </summary>
        public void SetKinTransformExDeltaRobot(Collection<IPropItem> propertyList, string targetName)
        {
            var group = new MC_KIN_REF_DELTA();
            group.iNumAxes = (int)propertyList.FirstOrDefault(x => x.Name == "NumAxes").GetValue();
            // The node table always has 16 entries whatever NumAxes says, so nodes past the
            // configured ones are still sent, filled with defaults.
            group.sNode = new MC_KIN_NODE_DEF[16];
            group.dbArm = (double)propertyList.FirstOrDefault(x => x.Name == "dbArm").GetValue();
            group.dbForeArm = (double)propertyList.FirstOrDefault(x => x.Name == "dbForeArm").GetValue();
            group.dbBaseRadius = (double)propertyList.FirstOrDefault(x => x.Name == "dbBaseRadius").GetValue();
            group.dbEndEffectorRadius = (double)propertyList.FirstOrDefault(x => x.Name == "dbEndEffectorRadius").GetValue();
            var nodeListEnded = false;
            // Nodes are numbered from 1 in property names ("eType1", "hNode1") but stored from
            // index 0, so property "eType3" lands in sNode[2].
            for (int i = 1; i <= group.sNode.Length; i++)
            {
                var param = new MC_KIN_NODE_DEF();
                // The first missing "eTypeN" ends node reading for good: every later node gets
                // defaults even if its properties exist. With eType1 and eType2 present and eType3
                // absent, only nodes 1 and 2 are read.
                if (!nodeListEnded)
                {
                    var eTypeItem = propertyList.FirstOrDefault(x => x.Name == "eType" + i);
                    if (eTypeItem != null)
                    {
                        // eType and iMcsToAcsFuncID must be PropItem<ListItemModel>; any other
                        // item type makes the "as" cast yield null and this line throws.
                        param.eType =
                            (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)
                            ((eTypeItem as PropItem<ListItemModel>).Value.Value);
                    }
                    else
                    {
                        nodeListEnded = true;
                    }

                }
                if (!nodeListEnded)
                {
                    // A missing "iMcsToAcsFuncID" leaves the field at its default value instead of
                    // stopping the loop.
                    var funcIdItem = propertyList.FirstOrDefault(x => x.Name == "iMcsToAcsFuncID" + i);
                    if (funcIdItem != null)
                    {
                        param.iMcsToAcsFuncID =
                            (NC_TR_FUNC_ID_ENUM)
                            ((funcIdItem as PropItem<ListItemModel>).Value.Value);
                    }

                    param.ulTrCoef = GetTrCoefArray(propertyList, i);

                    // A node with no "hNode" property, or one with a null value, keeps its default
                    // axis reference.
                    ScriptTargetModel scriptTargetModel = null;
                    var target = propertyList.FirstOrDefault(x => x.Name == "hNode" + i);
                    if (target != null && target.GetValue() != null)
                    {

                        scriptTargetModel = target.GetValue()
                            as ScriptTargetModel;
                        // Any failure while resolving the axis, including a value that is not a
                        // ScriptTargetModel or an axis that is not an MMCAxis, is reported as the
                        // same axis-is-null error, and the original exception is lost.
                        try
                        {
                            param.hNode =
                                ((MMCAxis)
                                 _maestroComm.GetSingleAxisInstance(
                                     scriptTargetModel.Name)).AxisReference;
                        }
                        catch
                        {
                            throw new Exception(SCRIPT_EXCEPTION_AXIS_IS_NULL);
                        }
                    }
                }
                else
                {
                    // Nodes that are not read still get a three-element zero coefficient array
                    // rather than null.
                    param.ulTrCoef = new double[3];
                }
                group.sNode[i - 1] = param;
            }
            // The node table is fully built before the group is looked up, so a bad target name is
            // only found after all properties have been parsed.
            MMCGroupAxis groupAxis = _maestroComm.GetGroupAxisInstance(targetName);
            groupAxis.SetKinTransformDelta(group);

            // This logs the controller's reply to the last command on this connection, so it must
            // run right after the send.
            string info = MMCConnection.GetLastCommandLog(groupAxis.ConnectionHandle);
            log.Debug(info);
        }

        /// <summary>
        /// SCARA variant of the same setup. The node handling matches the delta version; only the
        /// link geometry fields differ.
        /// </summary>
        public void SetKinTransformScara(Collection<IPropItem> propertyList, string targetName)
        {
            var group = new MC_KIN_REF_SCARA();
            group.iNumAxes = (int)propertyList.FirstOrDefault(x => x.Name == "NumAxes").GetValue();
            group.sNode = new MC_KIN_NODE_DEF[16];
            group.dInnerLinkLength = (double)propertyList.FirstOrDefault(x => x.Name == "dInnerLinkLength").GetValue();
            group.dOuterLinkLength = (double)propertyList.FirstOrDefault(x => x.Name == "dOuterLinkLength").GetValue();
            group.dShoulderOffset = (double)propertyList.FirstOrDefault(x => x.Name == "dShoulderOffset").GetValue();
            group.dWristOffset = (double)propertyList.FirstOrDefault(x => x.Name == "dWristOffset").GetValue();
            group.dWristTheta2OffsetCoef = (double)propertyList.FirstOrDefault(x => x.Name == "dWristTheta2OffsetCoef").GetValue();
            // cElbowSign is read through ToString and sbyte.Parse, so any value whose text is an
            // integer from -128 to 127 is accepted. A null value throws here.
            group.cElbowSign = sbyte.Parse(propertyList.FirstOrDefault(x => x.Name == "cElbowSign").GetValue().ToString());
            var nodeListEnded = false;
            for (int i = 1; i <= group.sNode.Length; i++)
            {
                var param = new MC_KIN_NODE_DEF();
                if(!nodeListEnded)
                {
                    var eTypeItem = propertyList.FirstOrDefault(x => x.Name == "eType" + i);
                    if (eTypeItem != null)
                    {
                        param.eType =
                            (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)
                            ((eTypeItem as PropItem<ListItemModel>).Value.Value);
                    }
                    else
                    {
                        nodeListEnded = true;
                    }
                }
                if(!nodeListEnded)
                {
                    var funcIdItem = propertyList.FirstOrDefault(x => x.Name == "iMcsToAcsFuncID" + i);
                    if (funcIdItem != null)
                    {
                        param.iMcsToAcsFuncID =
                            (NC_TR_FUNC_ID_ENUM)
                            ((funcIdItem as PropItem<ListItemModel>).Value.Value);
                    }

                    param.ulTrCoef = GetTrCoefArray(propertyList, i);

                    ScriptTargetModel scriptTargetModel = null;
                    var target = propertyList.FirstOrDefault(x => x.Name == "hNode" + i);
                    if (target != null && target.GetValue() != null)
                    {
                        scriptTargetModel = target.GetValue() as
                            ScriptTargetModel;
                        try
                        {
                            param.hNode =
                                ((MMCAxis)
                                 _maestroComm.GetSingleAxisInstance(
                                     scriptTargetModel.Name)).AxisReference;
                        }
                        catch
                        {
                            throw new Exception(SCRIPT_EXCEPTION_AXIS_IS_NULL);
                        }
                    }
                }
                else
                {
                    param.ulTrCoef = new double[3];
                }
                group.sNode[i - 1] = param;
            }
            MMCGroupAxis groupAxis = _maestroComm.GetGroupAxisInstance(targetName);
            groupAxis.SetKinTransformScara(group);
            string info = MMCConnection.GetLastCommandLog(groupAxis.ConnectionHandle);
            log.Debug(info);
        }


        /// <summary>
        /// Three-link variant of the same setup. It adds dMediumLinkLength to the SCARA fields, and
        /// the node handling is the same as in the other two methods.
        /// </summary>
        public void SetKinTransformThreeLink(Collection<IPropItem> propertyList, string targetName)
        {
            var group = new MC_KIN_REF_THREE_LINK();
            group.iNumAxes = (int)propertyList.FirstOrDefault(x => x.Name == "NumAxes").GetValue();
            group.sNode = new MC_KIN_NODE_DEF[16];
            group.dInnerLinkLength = (double)propertyList.FirstOrDefault(x => x.Name == "dInnerLinkLength").GetValue();
            group.dMediumLinkLength = (double)propertyList.FirstOrDefault(x => x.Name == "dMediumLinkLength").GetValue();
            group.dOuterLinkLength = (double)propertyList.FirstOrDefault(x => x.Name == "dOuterLinkLength").GetValue();
            group.dShoulderOffset = (double)propertyList.FirstOrDefault(x => x.Name == "dShoulderOffset").GetValue();
            group.dWristOffset = (double)propertyList.FirstOrDefault(x => x.Name == "dWristOffset").GetValue();
            group.dWristTheta2OffsetCoef = (double)propertyList.FirstOrDefault(x => x.Name == "dWristTheta2OffsetCoef").GetValue();
            // This follows the same parse rule as the SCARA elbow sign: the text must be an
            // integer that fits in an sbyte.
            group.cElbowSign = sbyte.Parse(propertyList.FirstOrDefault(x => x.Name == "cElbowSign").GetValue().ToString());

            var nodeListEnded = false;
            for (int i = 1; i <= group.sNode.Length; i++)
            {
                var param = new MC_KIN_NODE_DEF();
                if(!nodeListEnded)
                {
                    var eTypeItem = propertyList.FirstOrDefault(x => x.Name == "eType" + i);
                    if (eTypeItem != null)
                    {
                        param.eType =
                            (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)
                            ((eTypeItem as PropItem<ListItemModel>).Value.Value);
                    }
                    else
                    {
                       // From here on every remaining node, up to all 16, is sent with defaults.
                       nodeListEnded = true;
                    }                    
                }
                if(!nodeListEnded)
                {
                    var funcIdItem = propertyList.FirstOrDefault(x => x.Name == "iMcsToAcsFuncID" + i);
                    if (funcIdItem != null)
                    {
                        param.iMcsToAcsFuncID =
                            (NC_TR_FUNC_ID_ENUM)
                            ((funcIdItem as PropItem<ListItemModel>).Value.Value);
                    }

                    param.ulTrCoef = GetTrCoefArray(propertyList, i);

                    ScriptTargetModel scriptTargetModel = null;
                    var target = propertyList.FirstOrDefault(x => x.Name == "hNode" + i);
                    if (target != null && target.GetValue() != null)
                    {
                        scriptTargetModel = target.GetValue() as
                        ScriptTargetModel;
                        try
                        {
                            param.hNode =
                                ((MMCAxis)
                                 _maestroComm.GetSingleAxisInstance(
                                     scriptTargetModel.Name)).AxisReference;
                        }
                        catch
                        {
                            throw new Exception(SCRIPT_EXCEPTION_AXIS_IS_NULL);
                        }
                    }
                }
                else
                {
                    param.ulTrCoef = new double[3]{0,0,0};
                }
                group.sNode[i - 1] = param;
            }
            MMCGroupAxis groupAxis = _maestroComm.GetGroupAxisInstance(targetName);
            groupAxis.SetKinTransformThreeLink(group);
            string info = MMCConnection.GetLastCommandLog(groupAxis.ConnectionHandle);
            log.Debug(info);
        }
        #endregion

    #region Public Methods
    
    /// <summary>
    /// Reads the transform settings by exact item name and casts them. A missing name makes
    /// FirstOrDefault return null, so GetValue throws a NullReferenceException, and a value of the
    /// wrong type throws an InvalidCastException. The name strings must match the property grid
    /// exactly, including "RoteAgle".
    /// </summary>
    public void SetCartesianTransform(Collection<IPropItem> propertyList, string targetName)
    {
      var padding = (double[])propertyList.FirstOrDefault(x => x.Name == "padding").GetValue();
      var offset = (double[])propertyList.FirstOrDefault(x => x.Name == "Offset").GetValue();
      var roteAngle = (double[])propertyList.FirstOrDefault(x => x.Name == "RoteAgle").GetValue();
      var rotAngelUnits = (PCS_ROTATION_ANGLE_UNITS_ENUM)propertyList.FirstOrDefault(x => x.Name == "rotAngleUnits").GetValue();
      var bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
      var ExecutionMode = (MC_EXECUTION_MODE)propertyList.FirstOrDefault(x => x.Name == "ExecutionMode").GetValue();
      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);

      // The offset is passed before the rotation angle and the padding last, which is not the
      // order in which they are read.
      mmcGroupAxis.SetCartesianTransform(offset, roteAngle, padding, rotAngelUnits, bufferMode, ExecutionMode);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
    }

    public void GroupSetOverride(Collection<IPropItem> propertyList, string targetName)
    {
      var velFactor = 0.0f;
      var accelFactor = 0.0f;
      // Only the "VelFactor" setting is read, and it is passed in the first argument slot of
      // GroupSetOverride; the velocity and acceleration arguments are always 0 and the execution
      // mode is always 0.
      var jerkFactor = (float)propertyList.FirstOrDefault(x => x.Name == "VelFactor").GetValue();
      var executionMode = (ushort)0;
      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);

      mmcGroupAxis.GroupSetOverride(jerkFactor, velFactor, accelFactor, executionMode);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
    }

    public void SelectPath(Collection<IPropItem> propertyList, string targetName)
    {
      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);
      // The coordinate system is set on the group before the spline path is checked, so it stays
      // changed even when the method throws below.
      mmcGroupAxis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
      var pathToSplineFile = (string)propertyList.FirstOrDefault(x => x.Name == "PathToSplineFile").GetValue();
      if (string.IsNullOrWhiteSpace(pathToSplineFile))
      {
        throw new Exception(SCRIPT_EXCEPTION_PATH_TO_SPLINE_IS_NULL);
      }

      // Memory handle 1 is used here and in PathUnselect, so both refer to the same slot.
      byte appMemHandle = 1;
      var variable = (ScriptVariable)propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();

      if (variable == null)
      {
        throw new Exception(SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL);
      }

      var selectedPath = mmcGroupAxis.SelectPath(pathToSplineFile, appMemHandle);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
      // The null check above has already thrown, so this branch always runs; the path id returned
      // by the controller is stored in the script variable so a later PathUnselect can read it.
      if (variable != null)
      {
        variable.VariableValue = selectedPath;
      }
    }

    public void PathUnselect(Collection<IPropItem> propertyList, string targetName)
    {
      byte appMemHandle = 1;
      var unselectAll = (bool)propertyList.FirstOrDefault(x => x.Name == "UnselectAll").GetValue();
      uint pathId;
      if (unselectAll)
      {
        // uint.MaxValue is the path id sent when every path is to be unselected.
        pathId = uint.MaxValue;
      }
      else
      {
        var variable = (ScriptVariable)propertyList.FirstOrDefault(x => x.Name == "Variable").GetValue();

        // With no variable the path id sent is 0.
        pathId = 0;
        if (variable != null)
        {
          pathId = variable.VariableValue;
        }
      }

      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);
      mmcGroupAxis.UnSelectPath(pathId, appMemHandle);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
    }

    public OPM402 GetOpMode(string targetName, bool isGroup)
    {
      if (isGroup)
      {
        // A group always reports profile position mode; the controller is not queried and no log
        // line is written.
        return OPM402.PROFILE_POSITION_MODE;
      }

      var mmcGroupAxis = this._maestroComm.GetSingleAxisInstance(targetName);
      var res = mmcGroupAxis.GetOpMode();
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
      return res;
    }

    public void WaitUntilCondition(Collection<IPropItem> propertyList, string targetName, bool isGroup)
    {
      var waitUntilValue = (double)propertyList.FirstOrDefault(x => x.Name == "WaitUntilValue").GetValue();
      // Only a visible "ParameterNumber" item is taken, so when several items share that name the
      // hidden ones are skipped. If none is visible, FirstOrDefault returns null and GetValue
      // throws a NullReferenceException, not the script exception below.
      var parameterValue = propertyList.FirstOrDefault(x => x.Name == "ParameterNumber" && x.IsPropertyVisible).GetValue();

      int parameterNumber;
      if (parameterValue != null)
      {
        parameterNumber = Convert.ToInt32(((ScriptParameterModel)parameterValue).ParameterNumber);
      }
      else
      {
        throw new Exception(SCRIPT_EXCEPTION_PARAMETER_IS_NULL);
      }

      var parameterArrIndex = (int)propertyList.FirstOrDefault(x => x.Name == "ParameterArrIndex").GetValue();
      var operation = propertyList.FirstOrDefault(x => x.Name == "Operation").GetValue().ToString();
      // An operator string that matches no case stays OT_NONE and is still sent to the controller;
      // the match is exact and case-sensitive, so "AND" is not accepted.
      var operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_NONE;
      switch (operation)
      {
        case "==":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_EQUALS;
          break;
        case ">":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_GREATER_THEN;
          break;
        case ">=":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_EQUALS_OR_GREATE_THEN;
          break;
        case "<":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_LESS_THEN;
          break;
        case "<=":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_EQUALS_OR_LESS_THEN;
          break;
        case "and":
          operationType = MC_CONDITIONFB_OPERATION_TYPE.OT_AND;
          break;
      }

      // Reference axis 0 is sent when no target model is chosen; a group or single axis target
      // supplies its own AxisReference.
      ushort referenceAxis = 0;

      var refAxisValue = propertyList.FirstOrDefault(x => x.Name == "ReferenceAxisName").GetValue();
      if (refAxisValue is ScriptTargetModel targetModel)
      {
        if (targetModel.IsGroup)
        {
          referenceAxis = this._maestroComm.GetGroupAxisInstance(targetModel.Name).AxisReference;
        }
        else
        {
          referenceAxis = this._maestroComm.GetSingleAxisInstance(targetModel.Name).AxisReference;
        }
      }

      if (isGroup)
      {
        var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);
        // Convert.ToByte(true) is 1, so the wait is always sent with its last flag set.
        mmcGroupAxis.WaitUntilConditionFB(waitUntilValue, parameterNumber, parameterArrIndex, operationType, referenceAxis, Convert.ToByte(true));
        this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
      }
      else
      {
        var mmcGroupAxis = this._maestroComm.GetSingleAxisInstance(targetName);
        mmcGroupAxis.WaitUntilConditionFB(waitUntilValue, parameterNumber, parameterArrIndex, operationType, referenceAxis, Convert.ToByte(true));
        this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
      }
    }

    public void TrackConveyorBelt(Collection<IPropItem> propertyList, string targetName)
    {
      ushort beltReference = 0;
      var conveyor = propertyList.FirstOrDefault(x => x.Name == "ConveyorBelt");
      // When no belt is chosen, belt reference 0 is sent.
      if (conveyor != null && conveyor.GetValue() != null)
      {
        // If the value is not a ScriptTargetModel, belt is null and belt.Name throws inside the
        // try; that is reported the same way as an unknown axis.
        var belt = conveyor.GetValue() as ScriptTargetModel;

        try
        {
          beltReference = this._maestroComm.GetSingleAxisInstance(belt.Name).AxisReference;
        }
        catch
        {
          throw new Exception(SCRIPT_EXCEPTION_AXIS_IS_NULL);
        }
      } 

      var conveyorBeltOrigin = (double[])propertyList.FirstOrDefault(x => x.Name == "conveyorBeltOrigin").GetValue();
      var pcsOrigin = (double[])propertyList.FirstOrDefault(x => x.Name == "PCSOrigin").GetValue();
      var initialObjectPosition = (double[])propertyList.FirstOrDefault(x => x.Name == "initialObjectPosition").GetValue();
      var masterInitialPosition = (double)propertyList.FirstOrDefault(x => x.Name == "MasterInitialPosition").GetValue();
      var masterSyncPosition = (double)propertyList.FirstOrDefault(x => x.Name == "MasterSyncPosition").GetValue();
      var masterScaling = (double)propertyList.FirstOrDefault(x => x.Name == "MasterScaling").GetValue();
      var rampTrajectoryParams = (double[])propertyList.FirstOrDefault(x => x.Name == "RampTrajectoryParams").GetValue();
      var bufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
      var rotAngleUnits = (PCS_ROTATION_ANGLE_UNITS_ENUM)propertyList.FirstOrDefault(x => x.Name == "rotAngleUnits").GetValue();
      var trajectoryMode = (TRAJECTORY_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "TrajectoryMode").GetValue();
      // AutoSyncPosition is stored as a bool and is sent as 0 or 1, while Execute must already be
      // stored as a byte or the unboxing cast throws.
      var autoSyncPositionValue = Convert.ToByte((bool)propertyList.FirstOrDefault(x => x.Name == "AutoSyncPosition").GetValue());
      var executeValue = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
      var mmcGroupAxis = this._maestroComm.GetGroupAxisInstance(targetName);
      mmcGroupAxis.TrackConveyorBelt(beltReference,
                                      conveyorBeltOrigin,
                                      pcsOrigin,
                                      initialObjectPosition,
                                      masterInitialPosition,
                                      masterSyncPosition,
                                      masterScaling,
                                      rampTrajectoryParams,
                                      bufferMode,
                                      rotAngleUnits,
                                      trajectoryMode,
                                      autoSyncPositionValue,
                                      executeValue);
      this.log.Debug(MMCConnection.GetLastCommandLog(mmcGroupAxis.ConnectionHandle));
    }

    #endregion

        /// <summary>
        /// Reads every setting by its property-grid name and passes it to the group axis named by
        /// targetName. A missing name, or one holding a value of another type, throws before any
        /// command is sent.
        /// </summary>
        public void TrackRotaryTable(Collection<IPropItem> propertyList, string targetName)
        {
            /*A axis ref param*/
            ushort masterAxisRef = 0;
            // The rotary table is optional here. If the property is absent or null, masterAxisRef
            // stays 0 and that 0 is sent as the master reference.
            IPropItem prop = propertyList.FirstOrDefault(x => x.Name == "RotaryTable");
            if (prop != null && prop.GetValue() != null)
            {
                //As scriptTargetModel is a axis
                var tempAxis = prop.GetValue() as ScriptTargetModel;
                try
                {
                    // A missing axis, a non-MMCAxis instance or a null target name all end up in
                    // the catch below.
                    masterAxisRef = (_maestroComm.GetSingleAxisInstance(tempAxis.Name) as MMCAxis).AxisReference;
                }
                catch
                {
                    // Any failure in the lookup is reported as the same axis-is-null error, and
                    // the original exception is dropped.
                    throw new Exception(ScriptCommandSender.SCRIPT_EXCEPTION_AXIS_IS_NULL);
                }
            }
            double[] rotaryTableOrigin = (double[])propertyList.FirstOrDefault(x => x.Name == "rotaryTableOrigin").GetValue();
            double[] PCSOrigin = (double[])propertyList.FirstOrDefault(x => x.Name == "PCSOrigin").GetValue();
            double[] initialObjectPosition = (double[])propertyList.FirstOrDefault(x => x.Name == "initialObjectPosition").GetValue();
            double MasterInitialPosition = (double)propertyList.FirstOrDefault(x => x.Name == "MasterInitialPosition").GetValue();
            double MasterSyncPosition = (double)propertyList.FirstOrDefault(x => x.Name == "MasterSyncPosition").GetValue();
            double MasterScaling = (double)propertyList.FirstOrDefault(x => x.Name == "MasterScaling").GetValue();
            double[] rampTrajectoryParams = (double[])propertyList.FirstOrDefault(x => x.Name == "RampTrajectoryParams").GetValue();
            MC_BUFFERED_MODE_ENUM BufferMode = (MC_BUFFERED_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "BufferMode").GetValue();
            PCS_ROTATION_ANGLE_UNITS_ENUM rotAngleUnits = (PCS_ROTATION_ANGLE_UNITS_ENUM)propertyList.FirstOrDefault(x => x.Name == "rotAngleUnits").GetValue();
            TRAJECTORY_MODE_ENUM TrajectoryMode = (TRAJECTORY_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "TrajectoryMode").GetValue();
            // The grid holds a bool, and the controller call takes a byte, so true becomes 1 and
            // false becomes 0.
            byte AutoSyncPosition = Convert.ToByte((bool)propertyList.FirstOrDefault(x => x.Name == "AutoSyncPosition").GetValue());
            // Unlike AutoSyncPosition, the value must already be boxed as a byte. A boxed bool or
            // int throws InvalidCastException here.
            byte Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            MMCGroupAxis grAxis = _maestroComm.GetGroupAxisInstance(targetName);
            grAxis.TrackRotaryTable(masterAxisRef, rotaryTableOrigin, PCSOrigin, initialObjectPosition, MasterInitialPosition, MasterSyncPosition, MasterScaling, rampTrajectoryParams, BufferMode, rotAngleUnits, TrajectoryMode, AutoSyncPosition, Execute);
            // The group axis is cast to MMCAxis to reach its connection handle. If it is not an
            // MMCAxis, the cast yields null and this line throws after the command was already
            // sent.
            log.Debug(MMCConnection.GetLastCommandLog((grAxis as MMCAxis).ConnectionHandle));
        }

        public void TrackSyncOut(Collection<IPropItem> propertyList, string targetName)
        {
            double[] MasterOrigin = (double[])propertyList.FirstOrDefault(x => x.Name == "MasterOrigin").GetValue();
            double[] TargetPosition = (double[])propertyList.FirstOrDefault(x => x.Name == "TargetPosition").GetValue();
            double[] rampTrajectoryParams = (double[])propertyList.FirstOrDefault(x => x.Name == "RampTrajectoryParams").GetValue();
            double MasterScaling = (double)propertyList.FirstOrDefault(x => x.Name == "MasterScaling").GetValue();
            double Time = (double)propertyList.FirstOrDefault(x => x.Name == "Time").GetValue();
            // Goes through ToString so that any boxed numeric or numeric string is accepted. The
            // parse uses the current culture, so "1.5" may fail to parse under a comma-decimal
            // locale.
            double StopDeceleration = Convert.ToDouble(propertyList.FirstOrDefault(x => x.Name == "StopDeceleration").GetValue().ToString());
            TRAJECTORY_MODE_ENUM TrajectoryMode = (TRAJECTORY_MODE_ENUM)propertyList.FirstOrDefault(x => x.Name == "TrajectoryMode").GetValue();
            ushort masterAxisRef = 0;
            // The master axis is optional. If it is absent or null, 0 is sent as the master
            // reference.
            var tempMaster = propertyList.FirstOrDefault(x => x.Name == "Master");
            if (tempMaster != null && tempMaster.GetValue() != null)
            {
                //As scriptTargetModel should be an axis
                ScriptTargetModel scriptTargetModel = tempMaster.GetValue() as ScriptTargetModel;
                try
                {
                    masterAxisRef = ((MMCAxis)_maestroComm.GetSingleAxisInstance(scriptTargetModel.Name)).AxisReference;
                }
                catch
                {
                    throw new Exception(ScriptCommandSender.SCRIPT_EXCEPTION_AXIS_IS_NULL);
                }
            }
            // Converted from a bool to 0 or 1, the same as AutoSyncPosition.
            byte Instantly = Convert.ToByte((bool)propertyList.FirstOrDefault(x => x.Name == "Instantly").GetValue());
            byte Execute = (byte)propertyList.FirstOrDefault(x => x.Name == "Execute").GetValue();
            MMCGroupAxis grAxis = _maestroComm.GetGroupAxisInstance(targetName);
            grAxis.TrackSyncOut(MasterOrigin, TargetPosition, rampTrajectoryParams, MasterScaling, Time, StopDeceleration, TrajectoryMode, masterAxisRef, Instantly, Execute);
            log.Debug(MMCConnection.GetLastCommandLog((grAxis as MMCAxis).ConnectionHandle));
        }

        private void ThrowOnNull(object obj, string errorId)
        {
            if (obj == null)
            {
                throw new Exception(errorId);
            }
        }

        /// <summary>
        /// Returns null for a null target. Otherwise IsGroup decides whether the name is looked up
        /// as a group axis or a single axis.
        /// </summary>
        private MMCAxis GetGroupOrSingleAxisInstance(ScriptTargetModel scriptTargetModel)
        {
            if (scriptTargetModel == null)
            {
                return null;
            }
            MMCAxis axis;
            if (!scriptTargetModel.IsGroup)
            {
                axis = _maestroComm.GetSingleAxisInstance(scriptTargetModel.Name);
            }
            else
            {
                axis = _maestroComm.GetGroupAxisInstance(scriptTargetModel.Name);
            }
            return axis;
        }

        private double[] GetTrCoefArray(Collection<IPropItem> propertyList, int i)
        {
            double[] coefArray = new double[3];
            // Both properties are looked up by index, so i=2 reads "TransformationCoefficient2"
            // and "TransformationOffset2".
            coefArray[0] = (double)propertyList.FirstOrDefault(x => x.Name == "TransformationCoefficient" + i).GetValue();
            // Index 1 holds the reciprocal, so a coefficient of 4 gives 0.25. A coefficient of 0
            // gives positive infinity rather than an exception.
            coefArray[1] = 1d / coefArray[0];
            coefArray[2] = (double)propertyList.FirstOrDefault(x => x.Name == "TransformationOffset" + i).GetValue();
            return coefArray;
        }
    }
}
