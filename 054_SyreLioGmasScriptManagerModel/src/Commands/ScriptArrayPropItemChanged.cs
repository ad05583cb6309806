using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Commands;
using System;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// Occurs when the Item of Array PropItemModel has changed.
    /// </summary>
    /// <param name="propItem">The PropItemModel which contains the array.</param>
    /// <param name="index">The index of the item changed in the array.</param>
    /// <param name="oldValue">The value before the change.</param>
    /// <param name="array">The array.</param>
    /// <param name="command">The ScriptCommand from where the PropItemModel array is fetched.</param>
    public delegate void ScriptArrayPropItemChanged(IPropItem propItem, int index, object oldValue, Array array, ScriptCommand command);
}
