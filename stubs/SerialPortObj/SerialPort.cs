// Stand-in for the serial port library SerialPortObj: the framework's serial port under the
// library's namespace, with the library's own error event types.
namespace SerialPortObj.System.IO.Ports
{
    using global::System;
    using global::System.IO.Ports;

    public class SerialErrorReceivedEventArgs : EventArgs
    {
        public SerialErrorReceivedEventArgs(SerialError eventType)
        {
            EventType = eventType;
        }

        public SerialError EventType { get; private set; }
    }

    public delegate void SerialErrorReceivedEventHandler(object sender, SerialErrorReceivedEventArgs e);

    public class SerialPort : global::System.IO.Ports.SerialPort
    {
        private SerialErrorReceivedEventHandler _errorReceived;

        public SerialPort(string portName)
            : base(portName)
        {
            base.ErrorReceived += (sender, e) =>
            {
                var handler = _errorReceived;
                if (handler != null)
                    handler(this, new SerialErrorReceivedEventArgs(e.EventType));
            };
        }

        public new event SerialErrorReceivedEventHandler ErrorReceived
        {
            add { _errorReceived += value; }
            remove { _errorReceived -= value; }
        }
    }
}
