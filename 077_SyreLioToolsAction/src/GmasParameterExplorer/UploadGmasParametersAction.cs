/*
 * Looks up the first ParametersExplorerModel among the current toolset's tools through the
 * MainModel singleton and keeps it in a local.
 */
#region Using Directives

using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
using SyreLio.Main.Model;
using System.Linq;
using DraleLix.GMAS.MMCLibDotNET;

#endregion Using Directives

namespace SyreLio.Tools.Action.GmasParameterExplorer
{
	public class UploadGmasParametersAction : IActionBase
	{
		Options options;

		public void Execute()
		{
			// Where filters by runtime type, and FirstOrDefault yields null when the toolset holds
			// no such model.
			var tool = MainModel.Instance.CurrentActivity.CurrentToolset.Tools.Where(t => t is ParametersExplorerModel).FirstOrDefault();
        }
	}
}
