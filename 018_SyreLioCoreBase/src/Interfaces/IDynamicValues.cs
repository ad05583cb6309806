/*
 * Contract exposing a settable observable dictionary of DoubleValue entries keyed by object.
 */
using SyreLio.Core.Base.Collections;

namespace SyreLio.Core.Base.Interfaces
{
	public interface IDynamicValues
	{
		ObservableDictionary<object, DoubleValue> Values { get; set; }
	}
}
