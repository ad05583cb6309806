namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
	/// <summary>
	/// This enum holds possibilities for upload and download status
	/// </summary>
	public enum UpDownloadStaus
	{
        /// <summary>
        /// The values are explicit and not consecutive, so casts from outside codes must use
        /// exactly 2, 3 and 5.
        /// </summary>
        Success = 2,
        Failure = 3,
        Canceled = 5
	}
}
