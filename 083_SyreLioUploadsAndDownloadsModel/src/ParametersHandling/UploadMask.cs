namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
	/// <summary>
	/// Which parameters a drive download takes: all of them (a drive on its own) or the rest
	/// (a drive reached through a controller gateway).
	/// </summary>
	public enum UploadMask
	{
        ALL,
        REST
	}
}
