using System.Collections.Generic;
using System.Linq;

namespace SyreLio.Core.Base.Extensions
{
    /// <summary>
    /// Custom Extenstions method class
    /// </summary>
    public static class Extensions
    {
        /// <summary>
        /// Extension method for copying IList
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="listToClone"></param>
        /// <returns></returns>
        public static IList<T> Clone<T>(this IList<T> listToClone) where T : System.ICloneable
        {
            // How deep the copy goes is up to each item's Clone; a null item throws, and the
            // result is always a new List.
            return listToClone.Select(item => (T) item.Clone()).ToList();
        }
    }
}
