#region

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Common.Logging;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Core.PropertyGrid.PropertyGridModels;

#endregion

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public partial class ScriptCommandSender
    {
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
            var isTempChanged = false;
            // Nodes are numbered from 1 in property names ("eType1", "hNode1") but stored from
            // index 0, so property "eType3" lands in sNode[2].
            for (int i = 1; i <= group.sNode.Length; i++)
            {
                var param = new MC_KIN_NODE_DEF();
                // The first missing "eTypeN" ends node reading for good: every later node gets
                // defaults even if its properties exist. With eType1 and eType2 present and eType3
                // absent, only nodes 1 and 2 are read.
                if (!isTempChanged)
                {
                    var coef = propertyList.FirstOrDefault(x => x.Name == "eType" + i);
                    if (coef != null)
                    {
                        // eType and iMcsToAcsFuncID must be PropItem<ListItemModel>; any other
                        // item type makes the "as" cast yield null and this line throws.
                        param.eType =
                            (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)
                            ((coef as PropItem<ListItemModel>).Value.Value);
                    }
                    else
                    {
                        isTempChanged = true;
                    }

                }
                if (!isTempChanged)
                {
                    // A missing "iMcsToAcsFuncID" leaves the field at its default value instead of
                    // stopping the loop.
                    var tmp = propertyList.FirstOrDefault(x => x.Name == "iMcsToAcsFuncID" + i);
                    if (tmp != null)
                    {
                        param.iMcsToAcsFuncID =
                            (NC_TR_FUNC_ID_ENUM)
                            ((tmp as PropItem<ListItemModel>).Value.Value);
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
            group.cElbowSign = sbyte.Parse(((object)(propertyList.FirstOrDefault(x => x.Name == "cElbowSign").GetValue())).ToString());
            var isTempChanged = false;
            for (int i = 1; i <= group.sNode.Length; i++)
            {
                var param = new MC_KIN_NODE_DEF();
                if(!isTempChanged)
                {
                    var coef = propertyList.FirstOrDefault(x => x.Name == "eType" + i);
                    if (coef != null)
                    {
                        param.eType =
                            (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)
                            ((coef as PropItem<ListItemModel>).Value.Value);
                    }
                    else
                    {
                        isTempChanged = true;
                    }
                }
                if(!isTempChanged)
                {
                    var tmp = propertyList.FirstOrDefault(x => x.Name == "iMcsToAcsFuncID" + i);
                    if (tmp != null)
                    {
                        param.iMcsToAcsFuncID =
                            (NC_TR_FUNC_ID_ENUM)
                            ((tmp as PropItem<ListItemModel>).Value.Value);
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
            group.cElbowSign = sbyte.Parse(((object)(propertyList.FirstOrDefault(x => x.Name == "cElbowSign").GetValue())).ToString());

            var isTempChanged = false;
            for (int i = 1; i <= group.sNode.Length; i++)
            {
                var param = new MC_KIN_NODE_DEF();
                if(!isTempChanged)
                {
                    var coef = propertyList.FirstOrDefault(x => x.Name == "eType" + i);
                    if (coef != null)
                    {
                        param.eType =
                            (NC_AXIS_IN_GROUP_TYPE_ENUM_EX)
                            ((coef as PropItem<ListItemModel>).Value.Value);
                    }
                    else
                    {
                       // From here on every remaining node, up to all 16, is sent with defaults.
                       isTempChanged = true;
                    }                    
                }
                if(!isTempChanged)
                {
                    var tmp = propertyList.FirstOrDefault(x => x.Name == "iMcsToAcsFuncID" + i);
                    if (tmp != null)
                    {
                        param.iMcsToAcsFuncID =
                            (NC_TR_FUNC_ID_ENUM)
                            ((tmp as PropItem<ListItemModel>).Value.Value);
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
    }
}
