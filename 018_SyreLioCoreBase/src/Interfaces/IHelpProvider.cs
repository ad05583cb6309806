/*
 * Contract exposing a read-only HelpKey string.
 */
namespace SyreLio.Core.Base.Interfaces
{
	public interface IHelpProvider
	{
		string HelpKey { get; }
	}
}
