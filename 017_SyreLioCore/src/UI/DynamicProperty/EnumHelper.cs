/*
 * Reflection helpers for enums: member values are read from the enum type's literal fields, and
 * the min, max and validity helpers cast those values to int. SetValue assigns an enum variable
 * from an int and, when the int names no member, can fall back on the enum's smallest or largest
 * value as EnumDefaultValue selects. A non-enum type throws ArgumentException, and the min, max
 * and validity helpers also throw it for an enum with no members.
 */
using System;
using System.Linq;
using System.Reflection;
using SyreLio.Core.Resources.Properties;

namespace SyreLio.Core.UI.DynamicProperty
{
    public static class EnumHelper
    {
        public static T[] GetValues<T>()
        {
            Type enumType = typeof(T);
            if (!enumType.IsEnum)
                throw new ArgumentException(string.Format(Resources.Properties.Resources.EnumValueArgumentException, enumType.Name));
            // Only literal fields are enum members; the test drops the enum's backing instance
            // field.
            return enumType.GetFields().Where(field => field.IsLiteral).Select(field => field.GetValue(enumType)).Select(value => (T)value).ToArray();
        }

        public static object[] GetValues(Type enumType)
        {
            if (!enumType.IsEnum)
                throw new ArgumentException(string.Format(Resources.Properties.Resources.EnumValueArgumentException, enumType.Name));
            return enumType.GetFields().Where(field => field.IsLiteral).Select(field => field.GetValue(enumType)).ToArray();
        }

        public static int GetMinValue(Type enumType)
        {
            object[] vals = GetValues(enumType);
            if (vals == null || !vals.Any())
                throw new ArgumentException(string.Format(Resources.Properties.Resources.EnumEmptyValueArgumentException, enumType.Name));
            // The added int.MaxValue can never beat a real member, so with members -1, 0 and 5 the
            // result is -1.
            return vals.Cast<int>().Concat(new[] { int.MaxValue }).Min();
        }

        public static int GetMaxValue(Type enumType)
        {
            object[] vals = GetValues(enumType);
            if (vals == null || !vals.Any())
                throw new ArgumentException(string.Format(Resources.Properties.Resources.EnumEmptyValueArgumentException, enumType.Name));
            return vals.Cast<int>().Concat(new[] { int.MinValue }).Max();
        }

        /// <summary>
        /// Despite its name, this overload returns both bounds, with the maximum in the first out
        /// parameter.
        /// </summary>
        public static void GetMinValue(Type enumType, out int maxVal, out int minVal)
        {
            object[] vals = GetValues(enumType);
            if (vals == null || !vals.Any())
                throw new ArgumentException(string.Format(Resources.Properties.Resources.EnumEmptyValueArgumentException, enumType.Name));
            minVal = int.MaxValue;
            maxVal = int.MinValue;

            foreach (var val in vals)
            {
                if ((int)val < minVal)
                    minVal = (int)val;
                if ((int)val > maxVal)
                    maxVal = (int)val;
            }
        }

        public static bool IsValidValue(Type enumType, int enumVal)
        {
            object[] vals = GetValues(enumType);
            if (vals == null || !vals.Any())
                throw new ArgumentException(string.Format(Resources.Properties.Resources.EnumEmptyValueArgumentException, enumType.Name));

            return vals.Any(val => (int)val == enumVal);
        }

        public enum EnumDefaultValue
        {
            NoVal = 0,
            MinVal = 1,
            MaxVal = 2,
            MinMaxVal = 3
        }

        public static bool SetValue<T>(ref T enumObj, int enumVal, EnumDefaultValue defVal = EnumDefaultValue.NoVal)
        {
            Type enumType = typeof(T);
            if (!enumType.IsEnum)
                throw new ArgumentException(string.Format(Resources.Properties.Resources.EnumValueArgumentException, enumType.Name));

            object[] vals = GetValues(enumType);
            if (Enum.IsDefined(enumType, enumVal))
            {
                // A defined value is assigned from the first matching member found, and true is
                // returned at once.
                foreach (object value in vals.Where(val => (int)val == enumVal))
                {
                    enumObj = (T)value;
                    return true;
                }
            }

            // Undefined values reach this switch: NoVal leaves enumObj untouched and returns
            // false, while the other choices assign a bound and return true.
            switch (defVal)
            {
                case EnumDefaultValue.NoVal:
                    return false;
                case EnumDefaultValue.MinVal:
                    enumObj = (T)(object)GetMinValue(enumType);
                    break;
                case EnumDefaultValue.MaxVal:
                    enumObj = (T)(object)GetMaxValue(enumType);
                    break;
                case EnumDefaultValue.MinMaxVal:
                    // With members 1, 2 and 5, an input of 0 gives 1, while undefined inputs such
                    // as 3 or 9 both give 5.
                    enumObj = enumVal < GetMinValue(enumType) ? (T)(object)GetMinValue(enumType) : (T)(object)GetMaxValue(enumType);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(Resources.Properties.Resources.EnumHelperArgumentOutOfRange_defVal);

            }
            return true;
        }
    }
}
