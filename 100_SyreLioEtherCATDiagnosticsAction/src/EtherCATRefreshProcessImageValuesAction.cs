/*
 * Reads the current process-image values of the EtherCAT slaves from a connected target and stores
 * them as text in the target's per-slave process-image entries. Execute(IToolModel) first checks
 * the tool model, a connected Maestro target that is not still connecting, and support for at
 * least one of two process-image features. It then walks the master's slave list. For each slave
 * it finds the entry lists by slave number and reads each input entry, then each output entry,
 * through the slave's MMC node. One of the two private converters turns each raw union into the
 * display string written back into the entry.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.EtherCATDiagnostics.Model;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Model;
using DraleLix.GMAS.MMCLibDotNET.Recording;
using System;
namespace SyreLio.EtherCATDiagnostics.Action
{
    /// <summary>
    /// Holds no instance state, so each call to Execute(IToolModel) re-reads every value from
    /// scratch.
    /// </summary>
    public class EtherCATRefreshProcessImageValuesAction : IActionBaseExt<IToolModel>
    {
        /// <summary>
        /// Returns silently when any precondition fails, including for a model that is not an
        /// EtherCATDiagnosticsToolModel. Failures on a single entry are logged and skipped, so one
        /// bad entry does not stop the other entries from refreshing.
        /// </summary>
        public void Execute(IToolModel param)
        {
            if (!(param is EtherCATDiagnosticsToolModel))
            {
                return;
            }
            EtherCATDiagnosticsToolModel model = param as EtherCATDiagnosticsToolModel;
            if (null == model || null == model.MasterModel || null == model.MasterModel.SlavesList)
            {
                return;
            }
            // With no target, or a disconnected one, nothing is read and every stored value keeps
            // its previous text.
            if (null == model.SelectedTarget || (!model.SelectedTarget.Connected) )
            {
                return;
            }
            MaestroTargetModel target = model.SelectedTarget as MaestroTargetModel;
            if (null == target || target.IsEstablishingConnection)
            {
                return;
            }
            // Either feature is enough to continue. The two flags are not used after this check,
            // so inputs and outputs are both read whenever at least one feature is present.
            bool bInputsSupported = target.IsContainsFeature(Core.Base.Strings.NotationConventions.MaestroFeatureVersion_PI_MANAGER2);
            bool bOutOutsSupported = target.IsContainsFeature(Core.Base.Strings.NotationConventions.MaestroFeatureVersion_PI_MANAGER3);
            if (!(bInputsSupported || bOutOutsSupported))
            {
                return;
            }
            // Slaves without a target model or MMC node are logged and skipped. Slaves with no
            // entry in the target's process-image dictionary are skipped without a log.
            foreach (SlaveModel slave in model.MasterModel.SlavesList)
            {
                if(slave.TargetModel == null)
                {
                    Log.Warn("slave.TargetModel = null, skip slave");
                    continue;
                }
                MMCNode mmcNode = slave.TargetModel.MmcNode;
                if (mmcNode == null)
                {
                    Log.Warn("Failed to convert slave to MmcAxis for target, skip slave " + slave.TargetModel.Name);
                    continue;
                }
                SlaveGallerexPI piSlave;
                // The dictionary is keyed by slave number. The entry lists of piSlave supply both
                // the type information and the positions used as read indices below.
                if (!target.GallerexPI.SlaveGallerexPIList.TryGetValue(slave.slaveNum, out piSlave))
                {
                    continue;
                }
                       
                if (piSlave.InputList != null)
                {
                    // The list position is passed as the variable index to the read call, so entry
                    // i is filled from the node's variable i in the given direction.
                    for (UInt16 index = 0; index < piSlave.InputList.Count; index++)
                    {
                        try
                        {
                            short len;
                            // BitSize is held as text. An entry whose size does not parse as a
                            // short is skipped and keeps its old value.
                            if (!short.TryParse(piSlave.InputList[index].BitSize, out len))
                            {
                                continue;
                            }
                            // Sizes up to 32 bits, for example 8 or 16, use the small union chosen
                            // by VarType. Larger sizes, for example 64, use the large union chosen
                            // by LargeVarType. A size of exactly 32 still takes the small path.
                            if (len <= 32)
                            {
                                VAR_TYPE type = piSlave.InputList[index].VarType;
                                // Unmapped small entries are skipped without a warning, unlike
                                // unmapped large entries below.
                                if (type != VAR_TYPE.VAR_TYPE_NOT_MAP)
                                {
                                    PI_VAR_UNION value = new PI_VAR_UNION();
                                    mmcNode.ReadPIVar(index, PIVarDirection.IN, type, ref value);
                                    string TextValue;
                                    // The converter's bool result is not checked. For a type it
                                    // does not handle it returns an empty string, and that empty
                                    // string is stored as the entry's value.
                                    ConvertUnionToValue(value, type, out TextValue);

                                    SlaveGallerexPI PISlave;
                                    // The slave's entry is looked up again with the same slave
                                    // number before the text is written back into the same list
                                    // position.
                                    if (target.GallerexPI.SlaveGallerexPIList.TryGetValue(slave.slaveNum, out PISlave))
                                    {
                                        PISlave.InputList[index].Value = TextValue.ToString();
                                    }
                                }
                            }
                            else
                            {
                                PI_LARGE_VAR_UNION value = new PI_LARGE_VAR_UNION();
                                LARGE_VAR_TYPE type = piSlave.InputList[index].LargeVarType;
                                if (type != LARGE_VAR_TYPE.LARGE_VAR_TYPE_NOT_MAP)
                                {
                                    mmcNode.ReadLargePIVar(index, PIVarDirection.IN, type, ref value);
                                    string TextValue;
                                    ConvertLargeUnionToValue(value, type, out TextValue);

                                    SlaveGallerexPI PISlave;
                                    if (target.GallerexPI.SlaveGallerexPIList.TryGetValue(slave.slaveNum, out PISlave))
                                    {
                                        PISlave.InputList[index].Value = TextValue.ToString();
                                    }
                                }
                                else
                                {
                                    // An unmapped large entry is logged with its DataType and
                                    // skipped, leaving its value unchanged.
                                    Log.Warn("Ilegal Data Type " + piSlave.InputList[index].DataType);
                                    continue;
                                }
                            }
                        }
                        catch
                        {
                            // An exception from the read or the conversion of one entry is logged
                            // with the slave number and index, and the loop continues with the
                            // next index.
                            Log.Warn(string.Format("Exception while try to Read Input Value for Slave Number{0} Index {1}", slave.slaveNum, index));
                        }
                    }
                }
                // Outputs follow the same steps as inputs, but are read with PIVarDirection.OUT
                // and stored into OutputList.
                if (piSlave.OutputList != null)
                {
                    for (UInt16 index = 0; index < piSlave.OutputList.Count; index++)
                    {
                        try
                        {
                            short len;
                            if (!short.TryParse(piSlave.OutputList[index].BitSize, out len))
                            {
                                continue;
                            }
                            if (len <= 32)
                            {
                                VAR_TYPE type = piSlave.OutputList[index].VarType;
                                if (type != VAR_TYPE.VAR_TYPE_NOT_MAP)
                                {
                                    PI_VAR_UNION value = new PI_VAR_UNION();
                                    mmcNode.ReadPIVar(index, PIVarDirection.OUT, type, ref value);
                                    string TextValue;
                                    ConvertUnionToValue(value, type, out TextValue);

                                    SlaveGallerexPI PISlave;
                                    if (target.GallerexPI.SlaveGallerexPIList.TryGetValue(slave.slaveNum, out PISlave))
                                    {
                                        PISlave.OutputList[index].Value = TextValue;
                                    }
                                }
                            }
                            else
                            {
                                PI_LARGE_VAR_UNION value = new PI_LARGE_VAR_UNION();
                                LARGE_VAR_TYPE type = piSlave.OutputList[index].LargeVarType;
                                if (type != LARGE_VAR_TYPE.LARGE_VAR_TYPE_NOT_MAP)
                                {
                                    mmcNode.ReadLargePIVar(index, PIVarDirection.OUT, type, ref value);
                                    string TextValue;
                                    ConvertLargeUnionToValue(value, type, out TextValue);

                                    SlaveGallerexPI PISlave;
                                    if (target.GallerexPI.SlaveGallerexPIList.TryGetValue(slave.slaveNum, out PISlave))
                                    {
                                        PISlave.OutputList[index].Value = TextValue;
                                    }
                                }
                                else
                                {
                                    Log.Warn("Ilegal Data Type " + piSlave.OutputList[index].DataType);
                                    continue;
                                }

                            }
                        }
                        catch
                        {
                            Log.Warn(string.Format("Exception while try to Read Output Value for Slave Number{0} Index {1}", slave.slaveNum, index));
                        }
                    }
                }
            }
        }
        /// <summary>
        /// The parameterless overload does nothing; a refresh only happens through
        /// Execute(IToolModel).
        /// </summary>
        public void Execute()
        {
        }

        /// <summary>
        /// Turns a small union into text by reading the field that matches varT, formatted with the
        /// current culture's defaults. VAR_TYPE_NONE prints the raw bytes, each followed by an
        /// apostrophe, so {1, 2, 3} becomes "1'2'3'". Any other type, including VAR_TYPE_NOT_MAP,
        /// gives "" and false. An exception is logged and also gives "" and false.
        /// </summary>
        private bool ConvertUnionToValue(PI_VAR_UNION varUnion, VAR_TYPE varT, out string value)
        {
            try
            {
                switch (varT)
                {
                    case VAR_TYPE.VAR_TYPE_UINT8:
                        {
                            value = varUnion._byte.ToString();
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_INT8:
                        {
                            value = varUnion.s_byte.ToString();
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_INT16:
                        {
                            value = varUnion._int16.ToString();
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_UINT16:
                        {
                            value = varUnion._uint16.ToString();
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_INT32:
                        {
                            value = varUnion._int32.ToString();
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_UINT32:
                        {
                            value = varUnion._uint32.ToString();
                        }
                        break;
                    case VAR_TYPE.VAR_TYPE_FLOAT:
                        {
                            value = varUnion._single.ToString();
                        }
                        break;
                    // The loop runs over the whole _rawData array, so the text has one number and
                    // one apostrophe per byte.
                    case VAR_TYPE.VAR_TYPE_NONE:
                        {
                            var data = "";
                            for (int i = 0; i < varUnion._rawData.Length; ++i)
                            {
                                data = data + varUnion._rawData[i].ToString() + "'";
                            }
                            value = data;
                        }
                        break;
                    default:
                        {
                            value = "";
                            return false;
                        }
                }
                return true;
            }
            catch
            {
                Log.Error("failed to Convert Union to Value , Type = " + varT.ToString());
                value = "";
                return false;
            }
        }
        /// <summary>
        /// Large counterpart of the small converter. It reads the double, UInt64 or Int64 field
        /// according to varT. LARGE_VAR_TYPE_NONE prints raw bytes in the same
        /// apostrophe-terminated form. Any other type, or an exception, gives "" and false.
        /// </summary>
        private bool ConvertLargeUnionToValue(PI_LARGE_VAR_UNION varUnion, LARGE_VAR_TYPE varT, out string value)
        {
            try
            {
                switch (varT)
                {
                    case LARGE_VAR_TYPE.LARGE_VAR_TYPE_DOUBLE:
                        value = varUnion._double.ToString();
                        break;
                    case LARGE_VAR_TYPE.LARGE_VAR_TYPE_UINT64:
                        value = varUnion._uint64.ToString();
                        break;
                    case LARGE_VAR_TYPE.LARGE_VAR_TYPE_INT64:
                        value = varUnion._int64.ToString();
                        break;
                    case LARGE_VAR_TYPE.LARGE_VAR_TYPE_NONE:
                        {
                            var data = "";
                            for (int i = 0; i < varUnion._rawData.Length; ++i)
                            {
                                data = data + varUnion._rawData[i].ToString() + "'";
                            }
                            value = data;
                        }
                        break;
                    default:
                        value = "";
                        return false;
                }
                return true;
            }
            catch
            {
                Log.Error("failed to Convert Larger Union to Value , Type = " + varT.ToString());
                value = "";
                return false;
            }
        }
        /// <summary>
        /// A static logger shared by all instances and named after this class. It serves both the
        /// per-entry warnings and the conversion errors.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(typeof(EtherCATRefreshProcessImageValuesAction));
    }
}
