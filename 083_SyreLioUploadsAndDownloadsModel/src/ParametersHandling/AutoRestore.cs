namespace SyreLio.UploadsAndDownloads.Model.ParametersHandling
{
	/// <summary>
	/// This enum holds autorestore mode possibilities
	/// </summary>
	public enum AutoRestore
	{
        Retain = 0,
        FileContents = 1
	}
}
