/*
 * Wraps one tool model, set once at construction, as the payload of an event.
 */
using System;

namespace SyreLio.Tools.Model.Drive
{
	public class AxisMotionToolModelChangedEventArgs<T> : EventArgs where T : ToolModel
	{
		public T ToolModel { get; private set; }

		public AxisMotionToolModelChangedEventArgs(T toolModel)
		{
			ToolModel = toolModel;
		}
	}
}
