namespace SyreLio.Target.Model
{
	/// <summary>
	///   This Interface is used by the error processing library in order to get the
	///   error text and codes.
	/// </summary>
	public interface IErrorHandler
	{
		/// <summary>
		/// Maps an error string to a numeric ID. GetErrorText goes the other way but takes the ID
		/// as a string.
		/// </summary>
		int GetErrorID(string error);

		string GetErrorText(string id);
	}
}
