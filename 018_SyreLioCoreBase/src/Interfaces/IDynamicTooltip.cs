/*
 * Contract giving tooltip text and accepting an IUpdateTargetProperty target.
 */
namespace SyreLio.Core.Base.Interfaces
{
	public interface IDynamicTooltip
	{         
		string Tooltip { get;  }

		void SetUpdateTarget(IUpdateTargetProperty target);
	}
}
