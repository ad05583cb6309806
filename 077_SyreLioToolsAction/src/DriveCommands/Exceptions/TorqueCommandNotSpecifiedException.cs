/*
 * Signals that no torque command was given; both public constructors use the same resource string
 * as the message, and only the second carries an inner exception.
 */
using SyreLio.Tools.Action.Properties;
using System;
using System.Runtime.Serialization;

namespace SyreLio.Tools.Action.DriveCommands.Exceptions
{
    [Serializable]
    public class TorqueCommandNotSpecifiedException : Exception
    {
        #region Constructors

        public TorqueCommandNotSpecifiedException()
            : base(Resource.ERR_TORQUE_COMMAND_NOT_SPECIFIED)
        {
        }

        public TorqueCommandNotSpecifiedException(Exception inner)
            : base(Resource.ERR_TORQUE_COMMAND_NOT_SPECIFIED, inner)
        { }

        /// <summary>
        /// Called by the runtime to deserialize the exception.
        /// </summary>
        protected TorqueCommandNotSpecifiedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion
    }
}
