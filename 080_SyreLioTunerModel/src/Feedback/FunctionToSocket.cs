/*
 * Pairs a control function with the socket it is connected to, and reports socket changes through
 * two events. Setting ConnectedSocket to a different value first raises SocketChanged, which
 * carries the previous socket, and then raises PropertyChanged. Assigning the current socket again
 * raises neither.
 */
using System;
using System.ComponentModel;
using SyreLio.Communication.Drive;

namespace SyreLio.Tuner.Model.Feedback
{
    public class FunctionToSocket : INotifyPropertyChanged
    {
        #region Properties

        public ControlFunctionEnum Function { get; set; }

        private Socket _connectedSocket = null;
        public Socket ConnectedSocket
        {
            get { return _connectedSocket; }
            set
            {
                if (_connectedSocket != value)
                {
                    // The previous socket is saved before it is overwritten, so SocketChanged
                    // handlers get the old socket from the event args and the new one from
                    // ConnectedSocket.
                    Socket oldSocket = _connectedSocket;
                 
                    _connectedSocket = value;
                    if (SocketChanged != null)
                    {
                        SocketChanged(this, new SocketEventArgs{OldSocket = oldSocket});
                    }

                    RaisePropertyChanged("ConnectedSocket");
                }
            }
        }

        #endregion

        public event EventHandler<SocketEventArgs> SocketChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged(string name)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(name));
            }
        }
    }
}
