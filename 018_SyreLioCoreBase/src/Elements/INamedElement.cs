/*
 * Contract for an element with a settable name and NameChanging and NameChanged events.
 */
using System;

namespace SyreLio.Core.Base.Elements
{
	public interface INamedElement
	{
		string Name { get; set; }
        event EventHandler<NamedElementCancelEventArgs> NameChanging;
		event EventHandler<NamedElementEventArgs> NameChanged;
	}
}
