using System;

namespace SyreLio.Target.Model.Config.Enums
{
    /// <summary>
    /// Gives an enum member its display order, its display text and its tooltip.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
    public class DescriptionAndTooltipAttribute : Attribute
    {
        public DescriptionAndTooltipAttribute(int order, string description, string tooltip)
        {
            Order = order;
            Description = description;
            Tooltip = tooltip;
        }

        public int Order { get; private set; }

        public string Description { get; private set; }

        public string Tooltip { get; private set; }
    }
}
