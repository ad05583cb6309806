using System.IO;
using System.Linq;

namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// File name helpers.
    /// </summary>
    public static class FileUtils
    {
        /// <summary>
        /// The name with every character a file name may not hold replaced by '_':
        /// "Slot 1/2" gives "Slot 1_2".
        /// </summary>
        public static string ToValidFileName(string name)
        {
            if (name == null)
            {
                return null;
            }

            var invalid = Path.GetInvalidFileNameChars();
            return new string(name.Select(c => invalid.Contains(c) ? '_' : c).ToArray());
        }
    }
}
