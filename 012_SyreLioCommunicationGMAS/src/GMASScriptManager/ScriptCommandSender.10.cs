using Common.Logging;
using SyreLio.Communication.Base;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;
using System;
using System.Collections.ObjectModel;
using System.Linq;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public partial class ScriptCommandSender
    {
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
                    masterAxisRef = (_maestroComm.GetSingleAxisInstance(tempAxis.Name as string) as MMCAxis).AxisReference;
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
                    masterAxisRef = ((MMCAxis)_maestroComm.GetSingleAxisInstance(scriptTargetModel.Name as string)).AxisReference;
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
