using System;
using System.Collections;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;

namespace SyreLio.Communication.GMAS
{
    /// <summary>
    /// Text form of the controller's event data for the event log: the public fields of a reply
    /// structure as "name=value" pairs, arrays (raw event bytes) as hex bytes.
    /// </summary>
    public static class StructHelper
    {
        public static string GetStructInfo(object data)
        {
            if (data == null)
            {
                return "null";
            }

            var bytes = data as byte[];
            if (bytes != null)
            {
                return string.Join(" ", bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
            }

            if (data is IEnumerable && !(data is string))
            {
                return "[" + string.Join(", ", ((IEnumerable)data).Cast<object>().Select(GetStructInfo)) + "]";
            }

            Type type = data.GetType();
            if (type.IsPrimitive || type.IsEnum || data is string || data is decimal)
            {
                return Convert.ToString(data, CultureInfo.InvariantCulture);
            }

            var text = new StringBuilder();
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (text.Length > 0)
                {
                    text.Append("; ");
                }
                text.Append(field.Name).Append('=').Append(GetStructInfo(field.GetValue(data)));
            }
            return text.ToString();
        }
    }
}
