/*
 * Writes one user-entered value into a slave's process image. Execute(HierarchyProcessImage) takes
 * the item's NewValue text and parses it into a small or a large process-image union, chosen by
 * the entry's variable type. It then writes the union through the slave target's MMC node at the
 * index parsed from the entry's VarOffset. If the text does not parse, NewValue is reset to the
 * entry's current Value so the edit reverts. After a write returns, Value takes NewValue. If the
 * write throws, the exception is logged and both texts stay as they were.
 */
using SyreLio.Controller.Action;
using SyreLio.EtherCATDiagnostics.Model;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model.TargetDevices;
using System;
using Common.Logging;

namespace SyreLio.EtherCATDiagnostics.Action
{
    /// <summary>
    /// Holds no instance state; everything needed comes from the HierarchyProcessImage passed in.
    /// </summary>
    public class EtherCATUpdateOutValueAction : IActionBaseExt<HierarchyProcessImage>
    {
        /// <summary>
        /// The parameterless overload does nothing; a write only happens through
        /// Execute(HierarchyProcessImage).
        /// </summary>
        public void Execute() {}

        /// <summary>
        /// Returns without any change when the item, its NewValue or its slave target is null.
        /// </summary>
        public void Execute(HierarchyProcessImage hierarchy)
        {
            if (null == hierarchy)
            {
                return;
            }
            if (null == hierarchy.NewValue)
            {
                return;
            }
            GMASNetworkTargetModel target = hierarchy.SlaveTargetModel;
            if (null == target)
            {
                return;
            }

            MMCNode mmcNode = target.MmcNode;
            UInt16 index;
            // VarOffset is converted to text and parsed as UInt16. An offset outside 0 to 65535,
            // for example 70000 or -1, ends the call without writing and without resetting
            // NewValue.
            if (!UInt16.TryParse(hierarchy.Pi.VarOffset.ToString(), out index))
            {
                return;
            }

            
            // Any VarType other than VAR_TYPE_NOT_MAP takes the small path. An unmapped small type
            // sends the entry down the large path, where LargeVarType decides the parse.
            if (hierarchy.Pi.VarType != VAR_TYPE.VAR_TYPE_NOT_MAP)
            {
                PI_VAR_UNION outValue = new PI_VAR_UNION();
                if (!GetVarUnionForType(hierarchy.NewValue, hierarchy.Pi.VarType, outValue))
                {
                    // The rejected text is discarded by copying the stored Value back into
                    // NewValue, so the edit reverts.
                    hierarchy.NewValue = hierarchy.Pi.Value;
                    return;
                }
                try
                {
                    if (null != mmcNode)
                    {
                        mmcNode.WritePIVar(index, outValue, hierarchy.Pi.VarType);
                    }
                    // An exception from WritePIVar skips this assignment. The stored Value then
                    // keeps its old text while NewValue keeps the new one.
                    hierarchy.Pi.Value = hierarchy.NewValue;
                }
                catch
                {
                    // The warning reports the target's SerialNumber and the index. The exception
                    // is swallowed, so the caller sees no failure.
                    Log.Warn(string.Format("Exception while try to Write Value for Slave Number{0} Index {1}",target.SerialNumber, index));
                }
             
            }
            else
            {
                PI_LARGE_VAR_UNION outValuelarge = new PI_LARGE_VAR_UNION();
                if (!GetVarUnionForLargeType(hierarchy.NewValue, hierarchy.Pi.LargeVarType, outValuelarge))
                {
                    hierarchy.NewValue = hierarchy.Pi.Value;
                    return;
                }
                try
                {
                    // The same pattern applies to large variables: a parse failure was already
                    // reverted above, an exception is logged, and Value changes only after a write
                    // that returns.
                    mmcNode.WriteLargePIVar(index, outValuelarge, hierarchy.Pi.LargeVarType);
                    hierarchy.Pi.Value = hierarchy.NewValue;
                }
                catch
                {
                    Log.Warn(string.Format("Exception while try to Write Value for Slave Number{0} Index {1}", target.SerialNumber, index));
                }
            }


        }
        /// <summary>
        /// Parses text into the small union field that matches type, using that type's TryParse
        /// with current-culture rules. For example, "300" fails for VAR_TYPE_UINT8 and "-5" fails
        /// for VAR_TYPE_UINT16. It returns true only after a field is set. A failed parse falls
        /// through to the final false, and unhandled types, including VAR_TYPE_NOT_MAP, return
        /// false directly. Exceptions are logged and give false.
        /// </summary>
        private bool GetVarUnionForType(string value, VAR_TYPE type, PI_VAR_UNION varUnion)
        {
            try
            {
                switch (type)
                {
                    case VAR_TYPE.VAR_TYPE_UINT8:
                        {
                            byte val;
                            if (byte.TryParse(value, out val))
                            {
                                varUnion._byte = val;
                                return true;
                            }
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_INT8:
                        {
                            sbyte val;
                            if (sbyte.TryParse(value, out val))
                            {
                                varUnion.s_byte = val;
                                return true;
                            }
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_INT16:
                        {
                            Int16 val;
                            if (Int16.TryParse(value, out val))
                            {
                                varUnion._int16 = val;
                                return true;
                            }
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_UINT16:
                        {
                            UInt16 val;
                            if (UInt16.TryParse(value, out val))
                            {
                                varUnion._uint16 = val;
                                return true;
                            }
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_INT32:
                        {
                            Int32 val;
                            if (Int32.TryParse(value, out val))
                            {
                                varUnion._int32 = val;
                                return true;
                            }
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_UINT32:
                        {
                            UInt32 val;
                            if (UInt32.TryParse(value, out val))
                            {
                                varUnion._uint32 = val;
                                return true;
                            }
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_FLOAT:
                        {
                            float val;
                            if (float.TryParse(value, out val))
                            {
                                varUnion._single = val;
                                return true;
                            }
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_NONE:
                        {
                            // VAR_TYPE_NONE takes up to three comma-separated bytes into a new
                            // three-byte array. Trailing bytes that are not given stay 0, so "7"
                            // gives {7, 0, 0} and "1,2" gives {1, 2, 0}. A part before a comma
                            // that is not a byte fails at once.
                            byte[] data = new byte[3];
                            int i = 0;
                            string temp = value;
                            int index;
                            while (-1 != (index = temp.IndexOf(',')))
                            {
                                byte val;
                                if (byte.TryParse(temp.Substring(0, index), out val))
                                {
                                    data[i] = val;
                                }
                                else
                                {
                                    return false;
                                }
                                temp = temp.Substring(index + 1);
                                i++;
                                // Stopping after two commas keeps i within the three slots. Any
                                // remaining text must then parse as a single byte, so "1,2,3,4"
                                // leaves "3,4" and fails.
                                if (i == 2)
                                {
                                    break;
                                }
                            }

                            // The final byte is parsed from the whole remaining text. For
                            // example, "1,2,3" gives bytes 1, 2 and 3.
                            if (byte.TryParse(temp, out data[i]))
                            {
                                // The union's raw data is replaced by the new three-byte array
                                // rather than filled in place.
                                varUnion._rawData = data;
                                return true;
                            }
                        }
                        break;
                    default:
                        return false;

                }
                return false;
            }
            catch
            {
                Log.Error(" Try to do ilegal conversion to value " + value);
                return false;
            }
            
        }
        /// <summary>
        /// Large counterpart of the small parser. LARGE_VAR_TYPE_NONE uses the same
        /// up-to-three-bytes comma format. LARGE_VAR_TYPE_DOUBLE, INT64 and UINT64 use their
        /// TryParse into the matching field. Any other type, a failed parse or an exception gives
        /// false, and the caller then reverts NewValue.
        /// </summary>
        private bool GetVarUnionForLargeType(string value, LARGE_VAR_TYPE type, PI_LARGE_VAR_UNION varUnion)
        {
            try
            {
                switch (type)
                {
                    case LARGE_VAR_TYPE.LARGE_VAR_TYPE_NONE:
                        {
                            byte[] data = new byte[3];
                            int i = 0;
                            string temp = value;
                            int index;
                            while (-1 != (index = temp.IndexOf(',')))
                            {
                                byte val;
                                if (byte.TryParse(temp.Substring(0, index), out val))
                                {
                                    data[i] = val;
                                }
                                else
                                {
                                    return false;
                                }
                                temp = temp.Substring(index + 1);
                                i++;
                                // The same two-comma limit as the small parser applies, so at most
                                // three bytes are accepted.
                                if (i == 2)
                                {
                                    break;
                                }
                            }
                            if (byte.TryParse(temp, out data[i]))
                            {
                                varUnion._rawData = data;
                                return true;
                            }

                        }
                        break;
                    case LARGE_VAR_TYPE.LARGE_VAR_TYPE_DOUBLE:
                        {
                            double val;
                            if (double.TryParse(value, out val))
                            {
                                varUnion._double = val;
                                return true;
                            }
                        }
                        break;
                    case LARGE_VAR_TYPE.LARGE_VAR_TYPE_INT64:
                        {
                            Int64 val;
                            if (Int64.TryParse(value, out val))
                            {
                                varUnion._int64 = val;
                                return true;
                            }
                        }
                        break;
                    case LARGE_VAR_TYPE.LARGE_VAR_TYPE_UINT64:
                        {
                            UInt64 val;
                            if (UInt64.TryParse(value, out val))
                            {
                                varUnion._uint64 = val;
                                return true;
                            }
                        }
                        break;
                    default:
                        return false;
                }
                return false;
            }
            catch
            {
                Log.Error(" Try to do ilegal conversion to value " + value);
                return false;
            }
            
        }
        /// <summary>
        /// A static logger shared by all instances and named after this class. It records both
        /// write warnings and conversion errors.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATUpdateOutValueAction));
    }
}
