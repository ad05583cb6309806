using SyreLio.GmasScriptManager.Model.Commands;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// Occurs when the PropItemModel value has changed.
    /// </summary>
    /// <param name="value">The new value.</param>
    /// <param name="name">The name of item.</param>
    /// <param name="command">The ScriptCommand from where the PropItemModel is fetched.</param>
    public delegate void PropItemModelValueChanged(object value, string name, ScriptCommand command);
}
