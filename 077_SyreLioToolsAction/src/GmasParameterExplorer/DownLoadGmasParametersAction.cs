/*
 * Finds the parameter explorer tool in the current activity's toolset, taking the first tool that
 * is a ParametersExplorerModel. When such a tool exists, its selected target is read into a local.
 */
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.UI;
using SyreLio.ErrorProcessing;
using SyreLio.Main.Model;
using SyreLio.Target.Model;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using System.Windows;
using System.Windows.Threading;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;
namespace SyreLio.Tools.Action.GmasParameterExplorer
{
    public class DownLoadGmasParametersAction : IActionBase
    {
        private Options options;


        public void Execute()
        {
            // FirstOrDefault returns null when no tool matches, and the check below handles that
            // case.
            var tool = MainModel.Instance.CurrentActivity.CurrentToolset.Tools.Where(t => t is ParametersExplorerModel).FirstOrDefault();

            if (tool != null)
            {
                var firstSelectedTarget = tool.SelectedTarget;
            }
        }
    }
}
