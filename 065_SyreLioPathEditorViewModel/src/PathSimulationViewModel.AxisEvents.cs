using System.Linq;
using SyreLio.Communication.GMAS.GMASScriptManager;
using SyreLio.GmasScriptManager.Model;
using SyreLio.PathEditor.Model;
using SyreLio.Target.Model;

namespace SyreLio.PathEditor.ViewModel
{
    public partial class PathSimulationViewModel
    {
        /// <summary>
        /// An axis picked in the motion command of a row of the shown table becomes the row's
        /// target. scriptCommand_AxisChanging is held meanwhile, so the target change keeps the
        /// command and its values instead of building the command again.
        /// </summary>
        private void ScriptCommand_AxisPropItemChanged(AxisPropItemChangedEventData data)
        {
            if (TableModel == null || data.AxisPropItem == null || data.AxisPropItem.Value == null)
                return;

            PathSimulationTableRowModel rowModel = TableModel.TableRows.OfType<PathSimulationTableRowModel>().FirstOrDefault(r => r.MotionCommand == data.ScriptCommand);
            ScriptTargetModel targetModel = data.AxisPropItem.Value.Value as ScriptTargetModel;
            if (rowModel == null || targetModel == null)
                return;

            TargetModel target = AxisTargets.FirstOrDefault(x => x.ID == targetModel.ID && (x.TargetType == TargetType.Group) == targetModel.IsGroup) as TargetModel;
            if (target == null || target == rowModel.Target)
                return;

            scriptCommand_AxisChanging = true;
            rowModel.Target = target;
            scriptCommand_AxisChanging = false;
        }
    }
}
