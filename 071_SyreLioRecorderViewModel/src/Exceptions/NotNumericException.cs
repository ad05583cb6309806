/*
 * An exception for a text value that does not parse as a number; its message comes from a resource
 * format string filled with the property name.
 */
using System;
using System.Runtime.Serialization;
using SyreLio.Recorder.ViewModel.Properties;

namespace SyreLio.Recorder.ViewModel.Exceptions
{
    [Serializable]
    public class NotNumericException : Exception
    {
        public NotNumericException() { }
        public NotNumericException(string propName) : base(string.Format(Resources.NotNumericExceptionMsg, propName)) { }
        public NotNumericException(string propName, Exception inner) : base(string.Format(Resources.NotNumericExceptionMsg, propName), inner) { }
        /// <summary>
        /// The serialization constructor restores the message from SerializationInfo instead of
        /// rebuilding it from the resource.
        /// </summary>
        protected NotNumericException(
            SerializationInfo info,
            StreamingContext context) : base(info, context) { }
    }
}
