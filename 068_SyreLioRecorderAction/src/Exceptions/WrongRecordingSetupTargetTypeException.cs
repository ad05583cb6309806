///////////////////////////////////////////////////////////////////////////////
//
// Description: Exception classes for wrong recording setup target type
//
///////////////////////////////////////////////////////////////////////////////
using System;
using System.Runtime.Serialization;
using SyreLio.Target.Model;
using SyreLio.Recorder.Action.Properties;

namespace SyreLio.Recorder.Action.Exceptions
{
    /// <summary>
    /// Reports that a recording setup was given one target type when another was expected, building
    /// its message from a resource format string filled with both type names; serialization support
    /// lets it cross serialization boundaries.
    /// </summary>
    [Serializable]
    public class WrongRecordingSetupTargetTypeException : Exception
    {
        /// <summary>
        /// The format string receives the expected type's ToString text as argument 0 and the
        /// specified type's as argument 1.
        /// </summary>
        public WrongRecordingSetupTargetTypeException (TargetType expected, TargetType specified)
            : base (string.Format (Resources.ERR_WRONG_RECORDING_SETUP_TARGET_TYPE, expected.ToString (), specified.ToString ()))
        {
        }

        /// <summary>
        /// Same message as above, keeping the inner exception as the cause.
        /// </summary>
        public WrongRecordingSetupTargetTypeException (TargetType expected, TargetType specified, Exception inner)
            : base (string.Format (Resources.ERR_WRONG_RECORDING_SETUP_TARGET_TYPE, expected.ToString (), specified.ToString ()), inner)
        {
        }

        /// <summary>
        /// Rebuilds the exception during deserialization; no fields are added, so only base state
        /// is restored.
        /// </summary>
        protected WrongRecordingSetupTargetTypeException (SerializationInfo info, StreamingContext context)
            : base (info, context)
        {
        }
    }
}
