/*
 * Contract for a suggestion with a name and an integer type code.
 */
namespace SyreLio.Core.Base.Interfaces
{
	public interface ISuggestionInfo
	{
		string Name { get; }
		int Type { get; }
	}
}
