/*
 * Contract for an element with a settable name, events around name changes, and tags.
 */
namespace SyreLio.Core.Base.Elements
{
	public interface IElement
	{
		string Name { get; set; }

		event ElementNameChangeEventHandler BeforeNameChange;
		event ElementNameChangeEventHandler AfterNameChange;

		ITags Tags { get; }
	}
}
