/*
 * Contract for a tag store read and written by any object key.
 */
namespace SyreLio.Core.Base.Elements
{
	public interface ITags
	{
		object this[object key] { get; set; }
	}
}
