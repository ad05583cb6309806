using System;
using System.Collections.ObjectModel;
using System.Linq;
using SyreLio.Communication.Base;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    public partial class ScriptCommandSender
    {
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

    }
}
