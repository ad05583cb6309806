/*
 * Base for serial drive links that always creates a USBCom transport and exposes the buffer sizes
 * of its port.
 */
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    public abstract class DriveSerialCommunication : DriveCommunication
    {
        public DriveSerialCommunication()
            : base()
        {
            comm = new USBCom();
        }

        public int ReadBufferSize 
        { 
            get 
            { 
                // Throws if read before the port is opened or after Disconnect, because _port is
                // null at those times.
                return ((USBCom)comm)._port.ReadBufferSize; 
            }
        }

        public int WriteBufferSize 
        { 
            get 
            { 
                return ((USBCom)comm)._port.WriteBufferSize; 
            }
        }
    }
}
