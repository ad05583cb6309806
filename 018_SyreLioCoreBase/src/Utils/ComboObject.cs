using System.Resources;

namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// One entry of a combo box built from an enum: the value and the text shown for it, read from
    /// the resources under "{EnumType}_{Value}" (for example "EmulationWaveType_Pulse_Direction").
    /// Equality stays by reference.
    /// </summary>
    public class ComboObject
    {
        public ComboObject(object enumValue, ResourceManager resourceManager)
        {
            EnumValue = enumValue;
            DisplayText = GetDisplayText(enumValue, resourceManager);
        }

        public object EnumValue { get; private set; }

        public string DisplayText { get; set; }

        /// <summary>
        /// The combo box shows this text.
        /// </summary>
        public override string ToString()
        {
            return DisplayText;
        }

        /// <summary>
        /// The resource text for the value, or the value's own name when there is none.
        /// </summary>
        internal static string GetDisplayText(object enumValue, ResourceManager resourceManager)
        {
            if (enumValue == null)
            {
                return string.Empty;
            }

            string name = enumValue.ToString();
            string text = null;
            if (resourceManager != null)
            {
                try
                {
                    text = resourceManager.GetString(enumValue.GetType().Name + "_" + name);
                }
                catch (MissingManifestResourceException)
                {
                    text = null;
                }
            }

            return string.IsNullOrEmpty(text) ? name : text;
        }
    }
}
