using System;
using System.Linq;

using SyreLio.Core.PropertyGrid.PropertyGridModels;
using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    using System.Collections.ObjectModel;

    using Common.Logging;

    using SyreLio.Core.Console;

    /// <summary>
    /// Script Processor class with GMAS mode behavior
    /// </summary>
    public partial class ScriptCommandSender
    {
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
            this.FillTransition(propertyList, axis);
            axis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();

            // Superimposed is always sent as 0, whatever the property list holds.
            axis.Superimposed = (byte)0;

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
            this.FillTransition(propertyList, axis);
            axis.CoordSystem = (MC_COORD_SYSTEM_ENUM)propertyList.FirstOrDefault(x => x.Name == "CoordSystem").GetValue();
            axis.Superimposed = (byte)0;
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

            axis.Superimposed = (byte)0;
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
    }
}
