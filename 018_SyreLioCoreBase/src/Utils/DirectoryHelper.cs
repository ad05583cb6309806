using System;
using System.IO;

namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// Folder checks that never throw.
    /// </summary>
    public static class DirectoryHelper
    {
        public static bool IsDirectoryExists(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }

        /// <summary>
        /// A rooted path with no character a folder name may not hold.
        /// </summary>
        public static bool IsValidDirectoryName(string path)
        {
            return CommonUtils.IsValidFolderName(path);
        }

        /// <summary>
        /// True when the folder itself exists. existingPath is the folder, or else its nearest
        /// existing parent, or empty when none exists.
        /// </summary>
        public static bool DirectoryOrItsParentsExists(string path, out string existingPath)
        {
            existingPath = string.Empty;
            if (string.IsNullOrEmpty(path))
            {
                return false;
            }

            string current = path;
            try
            {
                while (!string.IsNullOrEmpty(current))
                {
                    if (Directory.Exists(current))
                    {
                        existingPath = current;
                        return current == path;
                    }

                    current = Path.GetDirectoryName(current);
                }
            }
            catch (ArgumentException)
            {
                // A path with characters no folder may hold has no existing parent.
            }

            return false;
        }
    }
}
