/*
 * Assigns a tool to one of slots 0 to 3 in the current activity's toolset. The ID is resolved to a
 * model through the tool factory, and the model is handed to the toolset. A missing ID, an
 * out-of-range slot or an unknown tool returns without any change.
 */
namespace SyreLio.Perspectives.Action
{
    using SyreLio.Controller.Action;
    using SyreLio.Main.Model;
    using SyreLio.Tools.Model;

    public class AssignToolAction : IActionBaseExt<AssignToolProperties>
    {
        #region Public Methods and Operators

        public void Execute(AssignToolProperties assignToolProperties)
        {
            // Index defaults to -1 in AssignToolProperties, so properties built without an index
            // stop here.
            if (assignToolProperties == null || assignToolProperties.ToolID == null || assignToolProperties.Index < 0 || assignToolProperties.Index > 3)
            {
                return;
            }

            IToolModel toolModel = ToolModelFactory.Instance.GetToolModel(assignToolProperties.ToolID);
            if (toolModel == null)
            {
                return;
            }

            MainModel.Instance.CurrentActivity.CurrentToolset.AssignTool(toolModel, assignToolProperties.Index);
        }

        public void Execute()
        {
        }

        #endregion
    }
}
