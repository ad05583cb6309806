/*
 * Stores the given layout on the current toolset's current perspective, assigning it with no
 * checks. The parameterless Execute has an empty body.
 */
namespace SyreLio.Perspectives.Action
{
    using SyreLio.Core.UI.ToolContainer;
    using SyreLio.Main.Model;
    using SyreLio.Controller.Action;

    public class SetLayoutAction : IActionBaseExt<ToolLayout>
    {
        #region Public Methods and Operators

        public void Execute(ToolLayout toolLayout)
        {
            MainModel.Instance.CurrentActivity.CurrentToolset.CurrentPerspective.ToolLayout = toolLayout;
        }

        public void Execute()
        {
        }
        #endregion
    }
}
