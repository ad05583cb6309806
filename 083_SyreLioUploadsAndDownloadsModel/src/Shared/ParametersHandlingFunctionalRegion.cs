namespace SyreLio.UploadsAndDownloads.Model.Shared
{
	/// <summary>
	/// The functional regions of parameters handling, passed with ParametersHandlingActions to the
	/// single action view's Operation box. No caller names a region yet, so it holds none.
	/// </summary>
	public enum ParametersHandlingFunctionalRegion
	{
	}
}
