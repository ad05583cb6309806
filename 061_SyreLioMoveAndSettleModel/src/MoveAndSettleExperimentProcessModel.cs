/*
 * Move-and-settle experiment process; adds nothing to the base beyond running its constructor.
 */
using SyreLio.ExperimentBaseTool.Model;

namespace SyreLio.MoveAndSettle.Model
{
    public class MoveAndSettleExperimentProcessModel : ExperimentProcessModel
    {
        public MoveAndSettleExperimentProcessModel() : base()
        {
        }
    }
}
