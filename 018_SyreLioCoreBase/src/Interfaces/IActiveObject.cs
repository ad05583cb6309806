/*
 * Contract exposing an active and an attached object plus a SetActive method taking two objects.
 */
namespace SyreLio.Core.Base.Interfaces
{
	public interface IActiveObject
	{
		object ActiveObject { get; }
		object AttachedObject { get; }

		void SetActive(object obj1, object obj2);
	}
}
