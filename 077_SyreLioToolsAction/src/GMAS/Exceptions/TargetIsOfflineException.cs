/*
 * Defines an exception whose public constructors take the message from
 * Resource.ERR_TARGET_OFFLINE, so every thrown instance reads the same text.
 */
using System;
using System.Runtime.Serialization;


using SyreLio.Tools.Action.Properties;


namespace SyreLio.Tools.Action.GMAS.Exceptions
{
    /// <summary>
    /// thrown when a target, due to any reason, is not online
    /// </summary>
    [Serializable]
    public class TargetIsOfflineException : Exception
    {

        #region Properties

        #endregion

        #region Constructor
        public TargetIsOfflineException() : base(Resource.ERR_TARGET_OFFLINE) { }
        /// <summary>
        /// keeps the fixed message and records the failure that caused it as InnerException.
        /// </summary>
        public TargetIsOfflineException(Exception inner) : base(Resource.ERR_TARGET_OFFLINE, inner) { }
        /// <summary>
        /// lets the base Exception restore an instance from serialized data.
        /// </summary>
        protected TargetIsOfflineException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
        #endregion
    }
}
