namespace SyreLio.Core.Messages
{
    /// <summary>
    /// An error for the output pane, e.g. one of the standard texts in Errors.
    /// </summary>
    public class ErrorMessage : BaseMessage
    {
        /// <summary>
        /// Indexes of the standard texts in Errors; a failed process reports an unknown failure.
        /// </summary>
        public enum ErrorCode
        {
            UnknownFailure = 0,
            InvalidName = 1,
            CantSaveFile = 2,
            CantOpenFile = 3,
            CantFind = 4,
            InvalidConnection = 5,
            CantGetProductInformation = 6,
            DriveNotReady = 7,
            ProcessFailed = UnknownFailure
        }

        /// <summary>
        /// The standard error texts, by id.
        /// </summary>
        public static readonly string[] Errors =
        {
            Properties.Resources.Errors0_UnknownFailure,
            Properties.Resources.Errors1_InvalidName,
            Properties.Resources.Errors2_CantSaveFile,
            Properties.Resources.Errors3_CantOpenFile,
            Properties.Resources.Errors4_CantFind,
            Properties.Resources.Errors5_InvalidConnection,
            Properties.Resources.Errors6_CantGetProductInformation,
            Properties.Resources.Errors7_DriveNotReady_TryLater
        };

        public ErrorMessage(object sender, string text, int id = 0)
            : base(MessageType.Error, sender, text)
        {
            ID = id;
        }

        public int ID { get; set; }

        /// <summary>
        /// "Error: text".
        /// </summary>
        public override string PrintMessage()
        {
            return string.Format("{0}: {1}", Properties.Resources.ErrorMessagePrintMessage, Name);
        }
    }

    /// <summary>
    /// A warning for the output pane, e.g. one of the standard texts in Warnings.
    /// </summary>
    public class WarningMessage : BaseMessage
    {
        /// <summary>
        /// The standard warning texts, by id.
        /// </summary>
        public static readonly string[] Warnings =
        {
            Properties.Resources.Warnings0_Note,
            Properties.Resources.Warnings1_CantOpenLayout,
            Properties.Resources.Warnings2_DeviceInTheBootMode
        };

        public WarningMessage(object sender, string text, int id = 0)
            : base(MessageType.Warning, sender, text)
        {
            ID = id;
        }

        public int ID { get; set; }

        /// <summary>
        /// "Warning: text".
        /// </summary>
        public override string PrintMessage()
        {
            return string.Format("{0}: {1}", Properties.Resources.WarningMessagePrintMessage, Name);
        }
    }

    /// <summary>
    /// Start or end of loading a program to a drive (Downloader...) or of uploading a file from
    /// it (DownloaderFile...).
    /// </summary>
    public class DownloaderInformationMessage : BaseMessage
    {
        public DownloaderInformationMessage(MessageType messageType)
            : base(messageType)
        {
        }

        /// <summary>
        /// Gets or sets the file loaded or stored.
        /// </summary>
        public string Path { get; set; }

        public override string PrintMessage()
        {
            string text;
            switch (MessageType)
            {
                case MessageType.DownloaderStart:
                    text = Properties.Resources.DownloaderInformationMessage_PrintMessage_LoadStarted;
                    break;
                case MessageType.DownloaderEnd:
                    text = Properties.Resources.DownloaderInformationMessage_PrintMessage_LoadFinished;
                    break;
                case MessageType.DownloaderFileStart:
                    text = Properties.Resources.DownloaderInformationMessage_PrintMessage_UpLoadStarted;
                    break;
                case MessageType.DownloaderFileEnd:
                    text = Properties.Resources.DownloaderInformationMessage_PrintMessage_UpLoadFinished;
                    break;
                default:
                    text = Name;
                    break;
            }

            return string.IsNullOrEmpty(Path) ? text : string.Format("{0}: {1}", text, Path);
        }
    }
}
