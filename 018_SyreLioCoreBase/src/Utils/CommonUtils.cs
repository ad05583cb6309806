using System;
using System.IO;
using Common.Logging;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Core.Base.Utils
{
    /// <summary>
    /// File, folder and EtherCAT state helpers that never throw.
    /// </summary>
    public static class CommonUtils
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(CommonUtils));

        /// <summary>
        /// Deletes the file if it is there; a failure is logged, not thrown.
        /// </summary>
        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Can not delete file '{0}': {1}", path, ex.Message));
            }
        }

        /// <summary>
        /// Files in the folder (not its subfolders) matching the pattern; none when the folder is
        /// missing or unreadable.
        /// </summary>
        public static string[] GetFiles(string directory, string searchPattern)
        {
            try
            {
                if (!string.IsNullOrEmpty(directory) && Directory.Exists(directory))
                {
                    return Directory.GetFiles(directory, searchPattern);
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Can not list files '{0}' in '{1}': {2}", searchPattern, directory, ex.Message));
            }

            return new string[0];
        }

        /// <summary>
        /// A rooted path with no character a folder name may not hold.
        /// </summary>
        public static bool IsValidFolderName(string path)
        {
            if (string.IsNullOrWhiteSpace(path) || path.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
            {
                return false;
            }

            try
            {
                if (!Path.IsPathRooted(path))
                {
                    return false;
                }

                string root = Path.GetPathRoot(path);
                string rest = path.Substring(root.Length);
                foreach (string part in rest.Split(new[] { Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar }, StringSplitOptions.RemoveEmptyEntries))
                {
                    if (part.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                    {
                        return false;
                    }
                }

                return true;
            }
            catch (ArgumentException)
            {
                return false;
            }
        }

        /// <summary>
        /// Whether both name the same file: full paths compared without regard to case or a
        /// trailing separator. Two null or empty paths are equal.
        /// </summary>
        public static bool PathEquals(string path1, string path2)
        {
            if (string.IsNullOrEmpty(path1) || string.IsNullOrEmpty(path2))
            {
                return string.IsNullOrEmpty(path1) && string.IsNullOrEmpty(path2);
            }

            return string.Equals(Normalize(path1), Normalize(path2), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The state as the EtherCAT tools show it: "Init", "Pre-Op", "Safe-Op", "Op", "Boot",
        /// "None".
        /// </summary>
        public static string GetEtherCATStateAsString(EtherCATState state)
        {
            switch (state)
            {
                case EtherCATState.INIT:
                    return "Init";
                case EtherCATState.PRE_OPERATIONAL:
                    return "Pre-Op";
                case EtherCATState.SAFE_OPERATIONAL:
                    return "Safe-Op";
                case EtherCATState.OPERATIONAL:
                    return "Op";
                case EtherCATState.BOOTSTRAP:
                    return "Boot";
                case EtherCATState.NONE:
                    return "None";
                default:
                    return state.ToString();
            }
        }

        private static string Normalize(string path)
        {
            try
            {
                path = Path.GetFullPath(path);
            }
            catch (Exception)
            {
                // A path that is not valid is compared as written.
            }

            return path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }
    }
}
