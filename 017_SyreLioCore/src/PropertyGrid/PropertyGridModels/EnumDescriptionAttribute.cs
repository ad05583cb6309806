using System;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    /// <summary>
    /// Text that EnumHelper.GetDescription returns for an enum member.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class EnumDescriptionAttribute : Attribute
    {
        public EnumDescriptionAttribute(string description)
        {
            Description = description;
        }

        public string Description { get; private set; }
    }
}
