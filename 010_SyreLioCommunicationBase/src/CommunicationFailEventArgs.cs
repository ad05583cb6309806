/*
 * Event data carrying one command string, set at construction and readable but not publicly
 * settable.
 */
namespace SyreLio.Communication.Base
{
    using System;

    public class CommunicationFailEventArgs : EventArgs
    {
        public string Command { get; protected set; }

        public CommunicationFailEventArgs(string command)
        {
            this.Command = command;
        }
    }
}
