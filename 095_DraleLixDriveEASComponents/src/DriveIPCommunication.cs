/*
 * Drive communication over IP that picks a TCP or UDP transport when it is built, accepts only
 * connection info that is valid for IP links, and allows firmware download only on PlatDrive
 * hardware.
 */
using System;
using DraleLix.Drive.EASComponents.Locator;
using DraleLix.Drive.EASComponents.UploadsAndDownloads;

namespace DraleLix.Drive.EASComponents
{
    public class DriveIPCommunication : DriveCommunication
    {
        
        internal DriveIPCommunication(CommunicationType type)
        {
            // Any type other than TCP gets a UDPCom, not only UDP.
            if (type == CommunicationType.TCP)
                comm = new TCPCom();
            else
                comm = new UDPCom();
        }
  
        public override bool InitCommunication(IDriveCommunicationInfo comInfo)
        {
            // The info is stored before it is checked, so it stays set even when false is
            // returned.
            CommunicationInfo = comInfo;
            if (!(CommunicationInfo.IsValidForIPBaseConnection()))
            {
                return false;
            }
            return true;
        }

        public override IUploadDownloadModel DownloadFirmware(string path, out IDriveErrorObject errorObject)
        {
              if (ProductInfo.HardwareType == DriveHardwareType.PlatDrive)
            {
                
                return base.DownloadFirmware(path, out errorObject);
            }
            // Other hardware types get NotSupportedException instead of an error object.
            throw new NotSupportedException();
        }


        public override IUploadDownloadModel DownloadPal(string path, PalSettings settings, out IDriveErrorObject errorObject)
        {
           
            throw new NotSupportedException();
        }
    }
}
