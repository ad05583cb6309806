using System;

namespace SyreLio.EtherCATConfig.Model.Abstracts
{
    /// <summary>
    /// Event data holding one flag.
    /// </summary>
    public class BoolEventArgs : EventArgs
    {
        public BoolEventArgs(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }
}
