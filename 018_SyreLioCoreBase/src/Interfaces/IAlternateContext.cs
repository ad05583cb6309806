/*
 * Contract exposing one read-only Context object.
 */
namespace SyreLio.Core.Base.Interfaces
{
	public interface IAlternateContext
	{
		object Context { get; }
	}
}
