using SyreLio.Core.Messages;

namespace SyreLio.EtherCATConfig.Model.Errors
{
    /// <summary>
    /// An EtherCAT error for the output pane.
    /// </summary>
    public class EtherCATErrorMessage : ErrorMessage
    {
        public EtherCATErrorMessage(object sender, string text)
            : base(sender, text)
        {
        }
    }

    /// <summary>
    /// An EtherCAT warning for the output pane.
    /// </summary>
    public class EtherCATWarningMessage : WarningMessage
    {
        public EtherCATWarningMessage(object sender, string text)
            : base(sender, text)
        {
        }
    }

    /// <summary>
    /// A plain EtherCAT text for the output pane, printed as it is.
    /// </summary>
    public class EtherCATTextMessage : BaseMessage
    {
        public EtherCATTextMessage(object sender, string text)
            : base(MessageType.Information, sender, text)
        {
        }

        public override string PrintMessage()
        {
            return Name;
        }
    }
}
