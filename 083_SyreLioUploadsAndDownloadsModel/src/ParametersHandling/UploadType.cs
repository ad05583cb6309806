using SyreLio.UploadsAndDownloads.Model.Properties;

namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
	/// <summary>
	/// This enum holds types of upload, once for .pld and one for .pls
	/// </summary>
	public enum UploadType
	{
        /// <summary>
        /// Values come in NG and SimpleIQ pairs for flash images and parameters.
        /// </summary>
        FlashImageNG,
        FlashImageSimpleIQ,
        ParameterNG,
        ParameterSimpleIQ
	}
}
