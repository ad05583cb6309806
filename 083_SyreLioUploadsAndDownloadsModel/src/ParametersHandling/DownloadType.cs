/*
 * Lists nine download kinds, with NG and IQ variants of firmware, flash image and parameters.
 */
namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
	public enum DownloadType
	{
        FirmwareNG,
        FirmwareIQ,
        FlashImageNG,
        FlashImageIQ,
        ParameterNG,
        ParameterIQ,
        GmasFirmware,
        GmasResource,
        FoEDownload
	}
}
