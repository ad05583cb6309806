/*
 * Signals that a drive command failed, building its message by formatting a resource string with
 * the command text, and optionally keeping the underlying exception as the inner cause.
 */
using SyreLio.Tools.Action.Properties;
using System;
using System.Runtime.Serialization;

namespace SyreLio.Tools.Action.DriveCommands.Exceptions
{
    [Serializable]
    public class DriveCommandFailedException : Exception
    {
        #region Constructors

        /// <summary>
        /// A null command is formatted as an empty string.
        /// </summary>
        public DriveCommandFailedException(string command)
            : base(string.Format(Resource.ERR_DRIVE_COMMAND_FAILED, command))
        { }

        public DriveCommandFailedException(string command, Exception inner)
            : base(string.Format(Resource.ERR_DRIVE_COMMAND_FAILED, command), inner)
        { }

        protected DriveCommandFailedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion
    }
}
