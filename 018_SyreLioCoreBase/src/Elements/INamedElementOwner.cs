/*
 * Contract for an object that exposes the INamedElement it carries.
 */
namespace SyreLio.Core.Base.Elements
{
	public interface INamedElementOwner
	{
		INamedElement INamedElement { get; }
	}
}
