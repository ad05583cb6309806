/*
 * Contract for an object that exposes the BaseElement it holds.
 */
namespace SyreLio.Core.Base.Elements
{
	public interface IBaseElementOwner
	{
		BaseElement BaseElement { get; }
	}
}
