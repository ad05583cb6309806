/*
 * Extension methods that read enum metadata: GetDescription returns the EnumDescriptionAttribute
 * text for a value, and ToList turns an enum type into display pairs, leaving out values marked
 * not browsable.
 */
using SyreLio.Core.Base.Enums;
using SyreLio.Core.Properties;
using SyreLio.Core.UI.WPF;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;

namespace SyreLio.Core.PropertyGrid.PropertyGridModels
{
    public static class EnumHelper
    {
        public static string GetDescription(this Enum value)
        {
            if (value == null)
            {
                throw new ArgumentNullException(Properties.Resources.EnumHelperToListArgNullExceptionValue);
            }

            // The field is found by the value's name; with no EnumDescriptionAttribute on it the
            // result is an empty string.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            var attributes = (EnumDescriptionAttribute[])fi.GetCustomAttributes(typeof(EnumDescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            return string.Empty;
        }

        public static IList ToList(this Type type)
        {
            if (type == null)
            {
                throw new ArgumentNullException(Properties.Resources.EnumHelperToListArgNullExceptionType);
            }
            ArrayList list = new ArrayList();
            Array enumValues = Enum.GetValues(type);

            foreach (Enum value in enumValues)
            {
                FieldInfo fi = value.GetType().GetField(value.ToString());
                // The display text comes from the type's converter, which for an enum without a
                // custom converter is the member name.
                string description = (string)TypeDescriptor.GetConverter(value).ConvertTo(value, typeof(string));
                EnumItemAttribute[] attributes = fi.GetCustomAttributes(typeof(EnumItemAttribute), false) as EnumItemAttribute[];

                // Values with no EnumItemAttribute are kept; only a first attribute with Browsable
                // false drops a value from the list of KeyValuePair items.
                if (attributes == null || attributes.Length == 0 || attributes[0].Browsable)
                    list.Add(new KeyValuePair<Enum, string>(value, description));
            }

            return list;
        }


    }
}
