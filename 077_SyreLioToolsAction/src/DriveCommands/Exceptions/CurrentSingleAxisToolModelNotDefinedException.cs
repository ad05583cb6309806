/*
 * Signals that no current single-axis tool model is set; both public constructors take their
 * message from one resource string, so callers supply at most an inner cause.
 */
using SyreLio.Tools.Action.Properties;
using System;
using System.Runtime.Serialization;

namespace SyreLio.Tools.Action.DriveCommands.Exceptions
{
    [Serializable]
    public class CurrentSingleAxisToolModelNotDefinedException : Exception
    {
        #region Constructors

        public CurrentSingleAxisToolModelNotDefinedException()
            : base(Resource.ERR_CURRENT_SINGLE_AXIS_TOOL_MODEL_NOT_DEFINED)
        { }

        public CurrentSingleAxisToolModelNotDefinedException(Exception inner)
            : base(Resource.ERR_CURRENT_SINGLE_AXIS_TOOL_MODEL_NOT_DEFINED, inner)
        { }

        /// <summary>
        /// Deserialization constructor: rebuilds the exception from serialized data.
        /// </summary>
        protected CurrentSingleAxisToolModelNotDefinedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }
        #endregion
    }
}
