/*
 * Sets Loaded on every ParametersExplorerHeader in the selected model's tree, handling each
 * header's children before the header itself. Items that are not such headers are skipped together
 * with everything beneath them.
 */
using System.Collections;
using SyreLio.Controller.Action;
using SyreLio.Tools.Model;
using SyreLio.Tools.Model.GmasParameterExplorer;

namespace SyreLio.Tools.Action.ParameterExplorer
{
    public class MarkDataAsLoadedAction : IActionBaseExt<ParametersExplorerModel>
    {
        public void Execute(ParametersExplorerModel param)
        {
            MarkAsLoaded(param.SelectedModel.Data);
        }

        private static void MarkAsLoaded(IList children)
        {
            foreach (IChildrenContainer tree in children)
            {
                if (tree is ParametersExplorerHeader)
                {
                    MarkAsLoaded(tree.Children);
                    (tree as ParametersExplorerHeader).Loaded = true;
                }
            }
        }

        public void Execute()
        {
        }
    }
}
