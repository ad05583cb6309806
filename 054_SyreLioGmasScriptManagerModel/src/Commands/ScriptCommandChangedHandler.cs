using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Commands;
using System.Collections.Generic;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// Occurs when a ScriptCommand in ScriptModel has changed.
    /// </summary>
    /// <param name="command">The ScriptCommand.</param>
    /// <param name="listProperty">The list of properties in the ScriptCommand.</param>
    public delegate void ScriptCommandUndoChangedHandler(ScriptCommand command, IList<IPropItem> listProperty);
}
