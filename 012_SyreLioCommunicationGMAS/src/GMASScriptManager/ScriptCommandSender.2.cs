using System;
using System.Collections.ObjectModel;
using System.Linq;
using Common.Logging;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    /// <summary>
    /// Turns script property lists into single-axis commands. Each public command looks up the axis
    /// by targetName, applies the settings and logs the controller's last command text.
    /// </summary>
    public class ScriptCommandSender
    {
        private IGMASCommunication _maestroComm;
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
                    string tmp = value;
                    int commaLoc;
                    byte val;
                    // Raw data takes up to three comma-separated bytes, filling rawValue in order:
                    // "1,2,3" gives {1, 2, 3} and "7" gives {7, 0, 0}. The loop stops after two
                    // commas, so whatever follows the second comma is handled by the single parse
                    // below.
                    while (-1 != (commaLoc = tmp.IndexOf(',')))
                    {
                        if (Byte.TryParse(tmp.Substring(0, commaLoc), out val))
                            rawValue[counter] = val;
                        else
                            return false;
                        tmp = tmp.Substring(commaLoc + 1);
                        ++counter;
                        if (counter == 2)
                            break;
                    }
                    // Only the first character of the remaining text is parsed here, so each final
                    // element is a single digit 0 to 9. A non-digit there makes the whole
                    // conversion fail and nothing is written.
                    if (byte.TryParse(tmp.Substring(0, 1), out rawValue[counter]))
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
                    string tmp = value;
                    int commaLoc;
                    byte val;
                    // This uses the same three-byte comma rule as the small raw data case: "4,5,6"
                    // gives {4, 5, 6}.
                    while (-1 != (commaLoc = tmp.IndexOf(',')))
                    {
                        if (Byte.TryParse(tmp.Substring(0, commaLoc), out val))
                            rawValue[counter] = val;
                        else
                            return false;
                        tmp = tmp.Substring(commaLoc + 1);
                        ++counter;
                        if (counter == 2)
                            break;
                    }
                    // As with the small type, only the first character left after the last comma
                    // is parsed.
                    if (byte.TryParse(tmp.Substring(0, 1), out rawValue[counter]))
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
    }
}
