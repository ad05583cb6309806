/*
 * Firmware targets: GMAS, a drive over USB or RS232, or an EtherCAT slave drive.
 */
namespace SyreLio.UploadsAndDownloads.Model.WorkspaceFilesDownload
{
    public enum FirmwareTargetTypeEnum
    {
        GMAS, 
        DriveUSB_RS232,
        DriveEtherCATSlave
    }
}
