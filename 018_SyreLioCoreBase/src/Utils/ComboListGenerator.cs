using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.Reflection;
using System.Resources;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// Fills a combo box's item list with <see cref="ComboObject"/> entries for enum values. The
    /// list is cleared first, so calling again rebuilds it.
    /// </summary>
    public static class ComboListGenerator
    {
        /// <summary>
        /// Every value of the enum in declaration order, except those marked
        /// [EnumItem(false)] (not browsable).
        /// </summary>
        public static void SetupComboBox(ObservableCollection<ComboObject> list, Type enumType, ResourceManager resourceManager)
        {
            list.Clear();
            foreach (FieldInfo field in enumType.GetFields(BindingFlags.Public | BindingFlags.Static))
            {
                var attribute = Attribute.GetCustomAttribute(field, typeof(EnumItemAttribute)) as EnumItemAttribute;
                if (attribute != null && !attribute.Browsable)
                {
                    continue;
                }

                list.Add(new ComboObject(field.GetValue(null), resourceManager));
            }
        }

        /// <summary>
        /// The values given, in their order.
        /// </summary>
        public static void SetupComboBox(ObservableCollection<ComboObject> list, ResourceManager resourceManager, IEnumerable values)
        {
            list.Clear();
            foreach (object value in values)
            {
                list.Add(new ComboObject(value, resourceManager));
            }
        }

        public static void SetupComboBox<T>(ObservableCollection<ComboObject> list, Type enumType, ResourceManager resourceManager)
        {
            SetupComboBox(list, enumType ?? typeof(T), resourceManager);
        }

        public static void SetupComboBox<T>(ObservableCollection<ComboObject> list, ResourceManager resourceManager, IEnumerable values)
        {
            SetupComboBox(list, resourceManager, values);
        }
    }
}
