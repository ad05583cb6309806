/*
 * Null-tolerant equality for objects, and for arrays compared element by element.
 */
using System;

namespace SyreLio.Core.Base.Utils
{
    public class SafeCompare
    {
        public static bool Equal(object first, object second)
        {
            // Two nulls are equal; null against non-null is not.
            if (first == null)
            {
                return second == null;
            }

            return first.Equals(second);
        }

        public static bool Equal(Array first, Array second)
        {
            if (first == null)
            {
                return second == null;
            }

            if (second == null)
            {
                return false;
            }

            if (first.Length != second.Length)
            {
                return false;
            }

            for (int i = 0; i < first.Length; i++)
            {
                // Elements come back as object, so each pair goes through the object overload, and
                // a nested array is compared by its own Equals.
                if (Equal(first.GetValue(i), second.GetValue(i)) == false)
                {
                    return false;
                }
            }

            return true;
        }
    }
}
