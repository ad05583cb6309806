using System.Net.Sockets;
using System.Text;

namespace SyreLio.UploadsAndDownloads.ViewModel
{
    /// <summary>
    /// Plain telnet session with the controller's shell: writes command lines and reads what has
    /// arrived, refusing every option the other side offers.
    /// </summary>
    public class TelnetUtil
    {
        private const byte IAC = 255;
        private const byte DONT = 254;
        private const byte DO = 253;
        private const byte WONT = 252;
        private const byte WILL = 251;

        public TelnetUtil(TcpClient client)
        {
            client.ReceiveTimeout = 1000;
        }

        /// <summary>
        /// Sends one line, ended by CR LF.
        /// </summary>
        public void WriteLine(string command, TcpClient client)
        {
            byte[] buffer = Encoding.ASCII.GetBytes(command + "\r\n");
            client.GetStream().Write(buffer, 0, buffer.Length);
        }

        /// <summary>
        /// Returns the text that has arrived so far; option requests are answered and left out.
        /// </summary>
        public string Read(TcpClient client)
        {
            NetworkStream stream = client.GetStream();
            StringBuilder text = new StringBuilder();
            while (client.Available > 0)
            {
                int input = stream.ReadByte();
                if (input == -1)
                {
                    break;
                }

                if (input != IAC)
                {
                    text.Append((char)input);
                    continue;
                }

                int verb = stream.ReadByte();
                if (verb == IAC)
                {
                    text.Append((char)verb);
                }
                else if (verb == DO || verb == DONT || verb == WILL || verb == WONT)
                {
                    int option = stream.ReadByte();
                    if (option == -1)
                    {
                        break;
                    }

                    // Nothing is agreed: a DO is answered WONT, a WILL is answered DONT.
                    byte answer = (verb == DO || verb == DONT) ? WONT : DONT;
                    stream.Write(new byte[] { IAC, answer, (byte)option }, 0, 3);
                }
            }

            return text.ToString();
        }
    }
}
