using SyreLio.Core.PropertyGrid.PropertyGridModels;
using System;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// ShowAllAxesPropItem.
    /// </summary>
    public class ShowAllAxesPropItem : PropItem<Boolean>
    {
    }
}
