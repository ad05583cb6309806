/*
 * Extends IPropItem with unit types, display units, text mask settings and two flags; it declares
 * no behaviour, so every rule lives in implementers such as UUSupportedPropItem.
 */
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.UI.WPF.UserUnits;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// An IPropItem interface with User units
    /// </summary>
    public interface IUUSupportedPropItem : IPropItem
    {
        int TargetUnitType { get; set; }

        int ScriptUnitType { get; set; }

        DispalyUnitsType DispalyUnitsType { get; set; }

        string TextMask { get; set; }

        string MaskFormat { get; set; }

        bool IsInLoopOnAxes { get; set; }

        bool UseDriveUnits { get; set; }

    }
}
