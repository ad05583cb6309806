using System;
using System.Text;
using DraleLix.GMAS.MMCLibDotNET;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.GmasScriptManager.Model.Properties;

namespace SyreLio.GmasScriptManager.Command.FileCommands
{
    /// <summary>
    /// Load Prop Items Utils.
    /// </summary>
    public class LoadPropItemsUtils
    {
        /// <summary>
        /// Gets or sets Error Messages.
        /// </summary>
        public StringBuilder ErrorMessages { get; set; }
        /// <summary>
        /// Gets or sets Axes.
        /// </summary>
        public Dictionary<string, MMCAxis> Axes { get; set; }   

        /// <summary>
        /// Sets a property item from the text a file holds for it. An array value, when given, is
        /// set as it is. A list item is chosen from the item's values list by its value's text,
        /// else by its display name (the text or displayName). An enum value (the item's own type,
        /// or enumType when given) is parsed from its name or number. Any other value is converted
        /// from the text with the invariant culture; "1" and "0" are read as true and false. A
        /// value that can't be set leaves the item as it is and adds a warning, naming the command
        /// and the axis type, to ErrorMessages.
        /// </summary>
        public void SetPropItem(IPropItem propItem, string text, string displayName, Array arrayValue = null, Type enumType = null, string commandName = null, string axisType = null)
        {
            if (propItem == null)
            {
                AddError(Resources.ScriptFileOldMessagePropertyNotInList, displayName, commandName, axisType);
                return;
            }

            try
            {
                if (arrayValue != null)
                {
                    propItem.SetValue(arrayValue);
                    return;
                }

                Type valueType = GetValueType(propItem);

                if (valueType == typeof(ListItemModel))
                {
                    ListItemModel listItem = null;
                    if (propItem.ValuesList != null)
                    {
                        listItem = propItem.ValuesList.FirstOrDefault(i => i.Value != null && string.Equals(Convert.ToString(i.Value, CultureInfo.InvariantCulture), text, StringComparison.OrdinalIgnoreCase))
                                   ?? propItem.ValuesList.FirstOrDefault(i => i.DisplayName == text || (!string.IsNullOrEmpty(displayName) && i.DisplayName == displayName));
                    }

                    if (listItem == null)
                    {
                        AddError(Resources.ScriptFileOldMessageValueNotInList, propItem.Name, commandName, axisType);
                        return;
                    }

                    propItem.SetValue(listItem);
                    return;
                }

                Type targetEnum = enumType ?? (valueType.IsEnum ? valueType : null);
                if (targetEnum != null)
                {
                    object enumValue = null;
                    if (text != null)
                    {
                        try
                        {
                            enumValue = Enum.Parse(targetEnum, text.Trim(), true);
                        }
                        catch (ArgumentException)
                        {
                        }
                    }

                    // A number parses into any enum, so only a defined member counts.
                    if (enumValue == null || !Enum.IsDefined(targetEnum, enumValue))
                    {
                        AddError(Resources.ScriptFileOldMessageValueNotInEnumList, propItem.Name, commandName, axisType);
                        return;
                    }

                    propItem.SetValue(valueType.IsEnum ? enumValue : Convert.ChangeType(enumValue, Enum.GetUnderlyingType(targetEnum), CultureInfo.InvariantCulture));
                    return;
                }

                if (valueType == typeof(bool) && (text == "1" || text == "0"))
                {
                    text = text == "1" ? bool.TrueString : bool.FalseString;
                }

                Type convertType = Nullable.GetUnderlyingType(valueType) ?? valueType;
                if (typeof(IConvertible).IsAssignableFrom(convertType) && convertType != typeof(string))
                {
                    propItem.SetValue(Convert.ChangeType(text, convertType, CultureInfo.InvariantCulture));
                }
                else
                {
                    propItem.SetValue(text);
                }
            }
            catch (Exception)
            {
                AddError(Resources.ScriptFileOldMessageFailedToSetValue, propItem.Name, commandName, axisType);
            }
        }

        /// <summary>
        /// The T of the PropItem&lt;T&gt; the item is built on; object when there is none.
        /// </summary>
        private static Type GetValueType(IPropItem propItem)
        {
            for (Type type = propItem.GetType(); type != null; type = type.BaseType)
            {
                if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(PropItem<>))
                {
                    return type.GetGenericArguments()[0];
                }
            }

            return typeof(object);
        }

        private void AddError(string message, string propertyName, string commandName, string axisType)
        {
            if (ErrorMessages == null)
            {
                ErrorMessages = new StringBuilder();
            }

            ErrorMessages.AppendLine(string.Format("{0} ({1}{2}): {3}", commandName, propertyName,
                string.IsNullOrEmpty(axisType) ? string.Empty : ", " + axisType, message));
            ErrorMessages.AppendLine();
        }
    }
}
