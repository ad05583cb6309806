/*
 * Contract for a table row that carries a settable integer index.
 */
namespace SyreLio.Core.Base.Elements
{
	public interface ITableRow
	{
		int Index { get; set; }
	}
}
