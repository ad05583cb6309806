/*
 * Signature for handlers given an element and a name string value.
 */
namespace SyreLio.Core.Base.Elements
{
	public delegate void ElementNameChangeEventHandler(IElement element, string value);
}
