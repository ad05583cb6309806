using System;

namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// Tells the mailbox wait dialog to open, close or show progress: Value of MaxValue.
    /// </summary>
    public class MailboxWaitedDialogEventArgs : EventArgs
    {
        public MailboxWaitedDialogEventArgs(ParamMailboxWaitedDialog parameter, int value, int maxValue)
        {
            Parameter = parameter;
            Value = value;
            MaxValue = maxValue;
        }

        public ParamMailboxWaitedDialog Parameter { get; private set; }

        public int Value { get; private set; }

        public int MaxValue { get; private set; }
    }
}
