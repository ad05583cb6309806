/*
 * Contract for a place in a file: path, line number and column.
 */
namespace SyreLio.Core.Base.Interfaces
{
	public interface ILocationInFile
	{
		string Path { get; set; }
		int LineNumber { get; set; }
		int Column { get; set; }
	}
}
