using System;
using SyreLio.Core.Base;

namespace SyreLio.Communication.Base
{
    /// <summary>
    /// Interface for creator.
    /// </summary>
    public interface ICommunicationFactory : IDisposable
    {
        /// <summary>
        /// Creates communication object.
        /// </summary>
        ICommunication CreateCommunication(ICommunicationInfo info);
    }
}
