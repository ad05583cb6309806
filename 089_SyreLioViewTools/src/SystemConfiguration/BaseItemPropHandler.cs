/*
 * Base for property-grid handlers that show, hide or set read-only on an item, ignoring null
 * items.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;

namespace SyreLio.View.Tools.SystemConfiguration
{
	public abstract class BaseItemPropHandler
	{
		protected void SetVisable(IPropItem item)
		{
			if (item != null)
			{
				// FromHandler is set true only around each write and reset to false afterward.
				item.FromHandler = true;
				item.IsPropertyVisible = true;
				item.FromHandler = false;
			}
		}

		protected void SetNonVisable(IPropItem item)
		{
			if (item != null)
			{
				item.FromHandler = true;
				item.IsPropertyVisible = false;
				item.FromHandler = false;
			}
		}

		protected void SetReadOnly(IPropItem item, bool IsReadOnly)
		{
			if (item != null)
			{
				item.FromHandler = true;
				item.IsReadOnly = IsReadOnly;
				item.FromHandler = false;
			}
		}
	}
}
