/*
 * Defines an exception whose public constructors take the message from Resource.ERR_NO_TARGET, so
 * callers never pass their own text.
 */
using System;
using System.Runtime.Serialization;


using SyreLio.Tools.Action.Properties;


namespace SyreLio.Tools.Action.GMAS.Exceptions
{
    /// <summary>
    /// thrown when a target, due to any reason, is not selected
    /// </summary>
    [Serializable]
    public class NoTargetSelectedException : Exception
    {

        #region Properties

        #endregion

        #region Constructor
        public NoTargetSelectedException() : base(Resource.ERR_NO_TARGET) { }
        /// <summary>
        /// keeps the fixed message and stores the causing exception as InnerException.
        /// </summary>
        public NoTargetSelectedException(Exception inner) : base(Resource.ERR_NO_TARGET, inner) { }
        /// <summary>
        /// lets the base Exception rebuild an instance from serialized data.
        /// </summary>
        protected NoTargetSelectedException(
            SerializationInfo info,
            StreamingContext context)
            : base(info, context) { }
        #endregion
    }
}
