namespace SyreLio.UploadsAndDownloads.Model.Action
{
	/// <summary>
	/// The operations of parameters handling, listed by the single action view's Operation box.
	/// No caller names an operation yet, so it holds none.
	/// </summary>
	public enum ParametersHandlingActions
	{
	}
}
