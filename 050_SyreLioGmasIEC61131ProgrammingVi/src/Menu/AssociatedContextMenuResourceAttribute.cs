using System;

namespace SyreLio.GmasIEC61131Programming.View.Menu
{
    /// <summary>
    /// Names the context menu (its definition file) a context menu command shows.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AssociatedContextMenuResourceAttribute : Attribute
    {
        public AssociatedContextMenuResourceAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}
