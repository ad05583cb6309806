namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
	/// <summary>
	/// This enum holds possibilities for GMAS types to download or upload (Parameters
	/// for one, and the other is the GMAS Resource
	/// </summary>
	public enum DownUploadGmasType
	{
        /// <summary>
        /// GmasResource is zero and the values after it count up from there.
        /// </summary>
        GmasResource = 0,
        GmasParameters,
        GmasFirmware
	}
}
