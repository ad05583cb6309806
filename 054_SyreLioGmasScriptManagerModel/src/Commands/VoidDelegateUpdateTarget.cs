using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Commands;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// Updates the target axis.
    /// </summary>
    /// <param name="target">The target emlement to update.</param>
    /// <param name="item"> item that is fetch from the appropriate PropItemModel.</param>
    public delegate void VoidDelegateUpdateTarget(AxisPropItem target, ListItemModel item);
}
