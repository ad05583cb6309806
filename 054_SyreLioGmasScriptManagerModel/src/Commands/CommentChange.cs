using SyreLio.GmasScriptManager.Model.Commands;

namespace SyreLio.GmasScriptManager.Model.Commands
{
    /// <summary>
    /// Occurs when the comment value is changed.
    /// </summary>
    /// <param name="command">The ScriptCommand whose comment has been updated.</param>
    public delegate void CommentChange(ScriptCommand command);

}
