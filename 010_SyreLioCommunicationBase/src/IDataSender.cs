namespace SyreLio.Communication.Base
{
    /// <summary>
    /// Virtual Transmitter abstraction .
    /// </summary>
    public interface IDataSender
    {
        /// <summary>
        /// Send data to external request.
        /// </summary>
        /// <param name="obj">Data to send.</param>
        /// <param name="resp">Response as string.</param>
        /// <param name="size">Transmit size.</param>
        void SendData(object obj, uint size, out string resp, uint timeout);
    }
}
