/*
 * Contract for an object that can raise a property-change notification by property name.
 */
namespace SyreLio.Core.Base.Interfaces
{
	public interface IUpdateTargetProperty
	{
		void RaisePropertyChanged(string propertyName);
	}
}
