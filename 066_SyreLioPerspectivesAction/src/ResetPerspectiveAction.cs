/*
 * Restores the perspective of the current activity's toolset by calling the toolset's
 * ResetPerspective; the action takes no arguments.
 */
namespace SyreLio.Perspectives.Action
{
    using SyreLio.Controller.Action;
    using SyreLio.Main.Model;

    public class ResetPerspectiveAction : IActionBase
    {
        #region Public Methods and Operators

        public void Execute()
        {
            MainModel.Instance.CurrentActivity.CurrentToolset.ResetPerspective();
        }

        #endregion
    }
}
