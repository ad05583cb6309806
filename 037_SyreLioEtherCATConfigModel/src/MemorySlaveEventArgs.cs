using System;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// Raised when the diagnostic page is given another tool model; carries the previous one.
    /// </summary>
    public class MemorySlaveEventArgs : EventArgs
    {
        public EtherCATConfigToolModel OldToolModel { get; set; }
    }
}
