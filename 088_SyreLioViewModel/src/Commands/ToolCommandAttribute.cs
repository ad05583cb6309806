using System;

namespace SyreLio.View.Model.Commands
{
    /// <summary>
    /// Marks a command that acts on a tool model (ICommandWithToolModel).
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
    public class ToolCommandAttribute : Attribute
    {
    }
}
