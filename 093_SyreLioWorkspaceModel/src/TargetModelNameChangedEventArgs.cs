/*
 * Event data for a target rename: the previous name, the renamed target, and whether the rename
 * came from its parent's name change (false unless the caller says otherwise).
 */
using System;
using SyreLio.Target.Model;

namespace SyreLio.Workspace.Model
{
	public class TargetModelNameChangedEventArgs : EventArgs
	{
		public string OldName { get; private set; }
		public TargetModel Target { get; private set; }
		public bool ChangedDueToParentNameChanging { get; private set; }

		public TargetModelNameChangedEventArgs(string oldName, TargetModel target, bool changedDueToParentNameChanging = false)
		{
			OldName = oldName;
			Target = target;
			ChangedDueToParentNameChanging = changedDueToParentNameChanging;
		}
	}
}
