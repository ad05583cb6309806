using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.Serialization;
using SyreLio.Recorder.Action.Properties;

namespace SyreLio.Recorder.Action.Exceptions
{
    /// <summary>
    /// Exception to indicate there is no recorded data.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Standard Exception Code.")]
    [Serializable]
    public class NoRecordedDataException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="NoRecordedDataException" /> class with no parameters.
        /// </summary>
        public NoRecordedDataException() : base(Resources.ERR_NO_RECORDED_DATA)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoRecordedDataException" /> class with reference to inner.
        /// </summary>
        /// <param name="inner">The inner.</param>
        public NoRecordedDataException(Exception inner)
            : base(Resources.ERR_NO_RECORDED_DATA, inner)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="NoRecordedDataException" /> class with serialized data.
        /// </summary>
        /// <param name="info">
        /// The <see cref="T:System.Runtime.Serialization.SerializationInfo" /> that holds the serialized object data about the exception being
        /// thrown.
        /// </param>
        /// <param name="context">
        /// The <see cref="T:System.Runtime.Serialization.StreamingContext" /> that contains contextual information about the source or
        /// destination.
        /// </param>
        protected NoRecordedDataException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }
    }
}
