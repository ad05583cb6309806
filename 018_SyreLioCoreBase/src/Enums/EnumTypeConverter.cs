using System;
using System.Collections;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using EnumResources = SyreLio.Core.Resources.Properties.Enums;

namespace SyreLio.Core.Base.Enums
{
    /// <summary>
    /// Shows enum values by the texts in SyreLio.Core.Resources.Properties.Enums, under
    /// "{EnumType}_{Value}" (the description under "{EnumType}_{Value}_Description"). A value with
    /// no text there shows its [EnumItem] display name, else its own name. Values marked
    /// [EnumItem(false)] are left out of the standard values.
    /// </summary>
    public class EnumTypeConverter : EnumConverter
    {
        public EnumTypeConverter(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// ("SocketEnum", "Socket1", false) gives "SocketEnum_Socket1"; with true,
        /// "SocketEnum_Socket1_Description".
        /// </summary>
        public static string GetEnumResourceKey(string enumName, string valueName, bool description)
        {
            return enumName + "_" + valueName + (description ? "_Description" : string.Empty);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string) && value != null && EnumType.IsInstanceOfType(value))
            {
                FieldInfo field = EnumType.GetField(Enum.GetName(EnumType, value) ?? string.Empty);
                if (field != null)
                {
                    return GetDisplayName(field, culture);
                }
            }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string text = value as string;
            if (text != null)
            {
                text = text.Trim();
                foreach (FieldInfo field in EnumType.GetFields(BindingFlags.Public | BindingFlags.Static))
                {
                    if (string.Equals(GetDisplayName(field, culture), text, StringComparison.CurrentCultureIgnoreCase))
                    {
                        return field.GetValue(null);
                    }
                }
            }

            return base.ConvertFrom(context, culture, value);
        }

        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            var values = EnumType.GetFields(BindingFlags.Public | BindingFlags.Static)
                .Where(f => IsBrowsable(f))
                .Select(f => f.GetValue(null))
                .ToArray();
            return new StandardValuesCollection(values);
        }

        private static bool IsBrowsable(FieldInfo field)
        {
            var attribute = Attribute.GetCustomAttribute(field, typeof(EnumItemAttribute)) as EnumItemAttribute;
            return attribute == null || attribute.Browsable;
        }

        private string GetDisplayName(FieldInfo field, CultureInfo culture)
        {
            string text = null;
            try
            {
                text = EnumResources.ResourceManager.GetString(GetEnumResourceKey(EnumType.Name, field.Name, false), culture);
            }
            catch (System.Resources.MissingManifestResourceException)
            {
                text = null;
            }

            if (string.IsNullOrEmpty(text))
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(EnumItemAttribute)) as EnumItemAttribute;
                text = attribute != null && !string.IsNullOrEmpty(attribute.DisplayName) ? attribute.DisplayName : field.Name;
            }

            return text;
        }
    }
}
