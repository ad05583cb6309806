/*
 * Signals that no sine tester is defined, with a message read from a resource string; callers may
 * pass an inner exception to keep the original cause.
 */
using SyreLio.Tools.Action.Properties;
using System;
using System.Runtime.Serialization;

namespace SyreLio.Tools.Action.DriveCommands.Exceptions
{
    [Serializable]
    public class SineTesterNotDefinedException : Exception
    {
        #region Constructors

        public SineTesterNotDefinedException()
            : base(Resource.ERR_SINE_TESTER_NOT_DEFINED)
        { }

        public SineTesterNotDefinedException(Exception inner)
            : base(Resource.ERR_SINE_TESTER_NOT_DEFINED, inner)
        { }

        /// <summary>
        /// Restores the exception during deserialization.
        /// </summary>
        protected SineTesterNotDefinedException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        { }

        #endregion
    }
}
