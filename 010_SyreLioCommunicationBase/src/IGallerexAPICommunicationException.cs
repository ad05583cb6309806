using System;
using System.Xml.Serialization;

namespace SyreLio.Communication.Base
{
    /// <summary>
    /// Physical layer Gallerex Exception.
    /// </summary>
    public interface IGallerexAPICommunicationException
    {
        /// <summary>
        /// Represents the exception type.
        /// </summary>
        ExceptionType ExceptType { get; }

        /// <summary>
        /// Returns the communication object.
        /// </summary>
        ICommunication Communication { get; }

        /// <summary>
        /// Returns the real exception.
        /// </summary>
        Exception Except { get; }
    }
}
