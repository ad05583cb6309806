using System.Collections.Generic;
using System.Linq;

namespace SyreLio.GmasScriptManager.Model
{
    public static class Extensions
    {
        /// <summary>
        /// Creates a deep copy of the List object
        /// </summary>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : System.ICloneable
        {
            // The copy is only as deep as each item's Clone; the result is always a new List, even
            // when the input list is empty.
            return listToClone.Select(item => (T)item.Clone()).ToList();
        }
    }
}
