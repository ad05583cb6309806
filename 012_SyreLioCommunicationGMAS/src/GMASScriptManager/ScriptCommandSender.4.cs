using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.PropertyGrid.Utils;
using DraleLix.GMAS.MMCLibDotNET;
using Common.Logging;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    /// <summary>
    /// class for inserting script parameters 
    /// </summary>
    public partial class ScriptCommandSender
    {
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
    }
}
