using System;
using System.IO;
using Common.Logging;

namespace SyreLio.Workspace.Model
{
    /// <summary>
    /// File operations on workspace files that log a failure and report it as false instead of
    /// throwing; a read-only file is made writable before it is overwritten or deleted.
    /// </summary>
    public static class FileSystemUtil
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(FileSystemUtil));

        public static bool Copy(string sourceFileName, string destFileName, bool overwrite = false)
        {
            try
            {
                if (overwrite && File.Exists(destFileName))
                {
                    File.SetAttributes(destFileName, FileAttributes.Normal);
                }
                File.Copy(sourceFileName, destFileName, overwrite);
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Can not copy {0} to {1}", sourceFileName, destFileName), ex);
                return false;
            }
        }

        /// <summary>
        /// A file that is not there counts as deleted.
        /// </summary>
        public static bool Delete(string path)
        {
            try
            {
                if (File.Exists(path))
                {
                    File.SetAttributes(path, FileAttributes.Normal);
                    File.Delete(path);
                }
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("{0} {1}", Properties.Resource.Can_not_delete_file, path), ex);
                return false;
            }
        }

        public static bool SetAttributes(string path, FileAttributes attributes)
        {
            try
            {
                File.SetAttributes(path, attributes);
                return true;
            }
            catch (Exception ex)
            {
                log.Error(string.Format("Can not set the attributes of {0}", path), ex);
                return false;
            }
        }
    }
}
