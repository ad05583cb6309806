using System;

namespace SyreLio.Core.Programs
{
    /// <summary>
    /// Reports the new state of the user program on a drive.
    /// </summary>
    public class ProgramStatusEventArgs : EventArgs
    {
        public ProgramStatusEventArgs(ProgramStatus status)
        {
            Status = status;
        }

        public ProgramStatus Status { get; private set; }
    }
}
