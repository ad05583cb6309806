/*
 * Root model of the move-and-settle tool; at construction it installs the move-and-settle settings
 * and process models into the base.
 */
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.MoveAndSettle.Model
{
    public class MoveAndSettleModel : ExperimentBaseModel
    {
        public MoveAndSettleModel()
        {
            this.ExperimentSettings = new MoveAndSettleExperimentSettingsModel();
            this.ExperimentProcess = new MoveAndSettleExperimentProcessModel();
        }
    }
}
