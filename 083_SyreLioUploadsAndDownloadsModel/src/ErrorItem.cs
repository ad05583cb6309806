namespace SyreLio.UploadsAndDownloads.Model
{
    /// <summary>
    /// One line of the upload/download output log: the device it is about, its message, and
    /// whether it is an error (counted as a failure for that device) or only information.
    /// </summary>
    public class ErrorItem
    {
        public ErrorItem(string device, string message)
            : this(device, message, false)
        {
        }

        public ErrorItem(string device, string message, bool isError)
        {
            Device = device;
            Message = message;
            IsError = isError;
        }

        /// <summary>Name of the target the message is about.</summary>
        public string Device { get; set; }

        public string Message { get; set; }

        public bool IsError { get; set; }

        public override string ToString()
        {
            return string.IsNullOrEmpty(Device) ? Message : string.Format("[{0}] {1}", Device, Message);
        }
    }
}
