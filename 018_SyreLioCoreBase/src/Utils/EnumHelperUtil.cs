using System;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// Enum values by their description text, and a shallow property comparison.
    /// </summary>
    public static class EnumHelperUtil
    {
        /// <summary>
        /// The description of the value: the text of its [Description] attribute, or of any other
        /// attribute on it with a string Description property. A value that is no member of the
        /// enum gives the description of defaultValue; a member without one gives its name.
        /// </summary>
        public static string GetEnumDescription<T>(this T value, T defaultValue) where T : struct
        {
            if (!Enum.IsDefined(typeof(T), value))
            {
                value = defaultValue;
            }

            return GetDescription(value) ?? value.ToString();
        }

        /// <summary>
        /// The member whose description or name matches the text (ignoring case), or
        /// defaultValue when none does.
        /// </summary>
        public static T GetEnumValue<T>(string text, T defaultValue) where T : struct
        {
            if (string.IsNullOrEmpty(text))
            {
                return defaultValue;
            }

            text = text.Trim();
            foreach (T value in Enum.GetValues(typeof(T)))
            {
                if (string.Equals(GetDescription(value), text, StringComparison.OrdinalIgnoreCase))
                {
                    return value;
                }
            }

            T parsed;
            return Enum.TryParse(text, true, out parsed) && Enum.IsDefined(typeof(T), parsed) ? parsed : defaultValue;
        }

        /// <summary>
        /// Whether every public readable property (but the ignored ones and indexers) holds equal
        /// values in both; two nulls are equal, one null is not.
        /// </summary>
        public static bool PublicInstancePropertiesEqual<T>(T first, T second, params string[] ignore) where T : class
        {
            if (first == null || second == null)
            {
                return first == second;
            }

            var ignored = ignore ?? new string[0];
            foreach (PropertyInfo property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!property.CanRead || property.GetIndexParameters().Length > 0 || ignored.Contains(property.Name))
                {
                    continue;
                }

                if (!Equals(property.GetValue(first, null), property.GetValue(second, null)))
                {
                    return false;
                }
            }

            return true;
        }

        private static string GetDescription(object value)
        {
            FieldInfo field = value.GetType().GetField(value.ToString());
            if (field == null)
            {
                return null;
            }

            foreach (object attribute in field.GetCustomAttributes(false))
            {
                var description = attribute as DescriptionAttribute;
                if (description != null)
                {
                    return description.Description;
                }

                PropertyInfo property = attribute.GetType().GetProperty("Description", typeof(string));
                if (property != null)
                {
                    return (string)property.GetValue(attribute, null);
                }
            }

            return null;
        }
    }
}
