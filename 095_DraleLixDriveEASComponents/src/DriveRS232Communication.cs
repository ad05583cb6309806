/*
 * RS-232 drive communication that accepts only connection info valid for RS-232 and sends firmware
 * records over the underlying USBCom serial port. Every failure becomes a Load_Fail
 * acknowledgement plus an error text instead of an exception.
 */
using DraleLix.Drive.EASComponents.Properties;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    public class DriveRS232Communication : DriveSerialCommunication
    {


        public override bool InitCommunication(IDriveCommunicationInfo comInfo)
        {
            // CommunicationInfo keeps comInfo even when validation fails and false is returned.
            CommunicationInfo = comInfo;
            if (!(CommunicationInfo.IsValidForRS232Connection()))
            {
                return false;
            }
            return true;
        }


        internal bool SendSimpliqRecords(string @string, out SimpliqDownloadFirmwareAck ack,out string error,uint timeout)
        {
                // Holding _syncObject for the whole write-and-acknowledge exchange serializes it
                // against any other code that locks the same object.
                lock (_syncObject)
                {
                    var com = comm as USBCom;
                    if (com == null)
                    {
                        ack = SimpliqDownloadFirmwareAck.Load_Fail;
                        error = LibraryErrorDescriptions.WrongCommunication;
                        return false;
                    }
                    try
                    {
                        com.SendSimpliqRecords(@string, out ack, timeout);
                        error = null;
                        return true;
                    }
                    catch (System.TimeoutException)
                    {
                        // A missing acknowledgement byte within timeout surfaces as
                        // TimeoutException and is reported as a connection error; any other
                        // exception gets the generic failure text.
                        ack = SimpliqDownloadFirmwareAck.Load_Fail;
                        error = LibraryErrorDescriptions.ConnectionErrors;
                        return false;
                    }
                    catch (System.Exception)
                    {
                        ack = SimpliqDownloadFirmwareAck.Load_Fail;
                        error = LibraryErrorDescriptions.Failed;
                        return false;
                    }
                }
        }
  
    
    }
}
