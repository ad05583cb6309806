/*
 * Parameterless action whose Execute has an empty body, so calling it leaves the model unchanged.
 */
namespace SyreLio.Perspectives.Action
{
    using SyreLio.Controller.Action;

    public class ChangeTargetSelectionAction : IActionBase
    {
        #region Public Methods and Operators

        public void Execute()
        {
        }

        #endregion
    }
}
