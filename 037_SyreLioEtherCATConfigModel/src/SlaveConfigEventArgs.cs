using System;
using SyreLio.EtherCAT.ConfigurationFile;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// Names the slave whose tree entries (inputs, outputs, state, name) are to be refreshed.
    /// </summary>
    public class SlaveConfigEventArgs : EventArgs
    {
        public SlaveConfig SlaveConfig { get; set; }
    }
}
