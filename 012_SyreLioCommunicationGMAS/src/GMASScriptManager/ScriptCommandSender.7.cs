using DraleLix.GMAS.MMCLibDotNET;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public partial class ScriptCommandSender
    {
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
    }
}
