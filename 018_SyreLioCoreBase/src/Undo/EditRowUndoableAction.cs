/*
 * Undoes and redoes property edits on one object through reflection. Each property is looked up by
 * name on the item's runtime type; the caller supplies the old value, and the current value is
 * read at construction as the new value. Undo writes the old values back in reverse order; Redo
 * writes the new values in the original order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace SyreLio.Core.Base.Undo
{
    public class EditRowUndoableAction : IUndoableAction
    {
        private object _item;
        public EditRowUndoableAction(object item, string propertyName, object oldValue) : this(item, new List<KeyValuePair<string, object>>() { new KeyValuePair<string, object>(propertyName, oldValue) }) { }

        private class ExtendedPropertyInfo
        {
            public PropertyInfo PropertyInfo { get; set; }
            public object OldValue { get; set; }
            public object NewValue { get; set; }
        }
        List<ExtendedPropertyInfo> PropertiesInfo = new List<ExtendedPropertyInfo>();

        /// <summary>
        /// Must be built after the edit is applied, since NewValue is read from the item now; an
        /// unknown property name makes GetProperty return null, and the GetValue call then throws.
        /// </summary>
        public EditRowUndoableAction(object item, IList<KeyValuePair<string, object>> propertyNamesOldValues)
        {
            _item = item;
            Type type = item.GetType();
            PropertyInfo propertyInfo;
            foreach (KeyValuePair<string, object> kvp in propertyNamesOldValues)
            {
                propertyInfo = type.GetProperty(kvp.Key);
                PropertiesInfo.Add(new ExtendedPropertyInfo() { PropertyInfo = propertyInfo, OldValue = kvp.Value, NewValue = propertyInfo.GetValue(item) });
            }
        }

        public void Undo(object parameter)
        {
            // Reverse order means that if one property is listed twice, the value from its first
            // entry is the last one written.
            for (int i = PropertiesInfo.Count - 1; i > -1; i--)
                PropertiesInfo[i].PropertyInfo.SetValue(_item, PropertiesInfo[i].OldValue);
        }

        public void Redo(object parameter)
        {
            foreach (ExtendedPropertyInfo extendedPropertyInfo in PropertiesInfo)
                extendedPropertyInfo.PropertyInfo.SetValue(_item, extendedPropertyInfo.NewValue);
        }
    }
}
