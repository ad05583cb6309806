using System.Collections.Generic;

namespace SyreLio.Communication.Base
{
    /// <summary>
    ///The interface represents the availability to commuciate 
    ///with one or more communications object in one time.
    /// </summary>
    public interface IMultiCommutable
    {
        /// <summary>
        /// IDictionary of communications identifed by Unique name.
        /// </summary>
        Dictionary<string, ICommunication> Communications { get; set; }
    }
}
