using System;

namespace SyreLio.Core.Base.Errors
{
    /// <summary>
    /// An error meant for the user: what went wrong (Details) and what to do about it
    /// (Resolution).
    /// </summary>
    public class EasException : Exception
    {
        public EasException()
        {
        }

        public string Details { get; set; }

        public string Resolution { get; set; }

        public override string Message
        {
            get { return string.IsNullOrEmpty(Details) ? base.Message : Details; }
        }
    }
}
