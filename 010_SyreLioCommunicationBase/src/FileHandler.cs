namespace SyreLio.Communication.Base
{
    using System;
    using System.IO;

    /// <summary>
    /// File access handling functions.
    /// </summary>
    public static class FileHandler
    {
        /// <summary>
        /// Determines whether the current user account has access to the file.
        /// </summary>
        /// <param name="filePath">The file to check its accessability.</param>
        /// <param name="access">The access needed.</param>
        /// <returns>A boolean value indicating whether or not the file has access</returns>
        public static bool IsDirectoryAccessible(string filePath, FileAccess access)
        {
            bool isAllowed;
            FileStream fileStream = null;

            try
            {
                // A missing file is created only to probe access and is removed again when the
                // stream closes, so the check leaves no file behind.
                FileOptions fileOptions = File.Exists(filePath) ? FileOptions.None : FileOptions.DeleteOnClose;
                // Opening with FileShare.None also fails when another process holds the file,
                // which is reported as not accessible.
                fileStream = new FileStream(filePath, FileMode.OpenOrCreate, access, FileShare.None, 8, fileOptions);
                switch (access)
                {
                    case FileAccess.Write:
                        isAllowed = fileStream.CanWrite;
                        break;
                    case FileAccess.Read:
                        isAllowed = fileStream.CanRead;
                        break;
                    case FileAccess.ReadWrite:
                        isAllowed = fileStream.CanRead && fileStream.CanWrite;
                        break;
                    default:
                        isAllowed = true;
                        break;
                }
            }
            catch (Exception)
            {
                isAllowed = false;
            }
            finally
            {
                // The stream is null when the constructor threw, so there is nothing to close.
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return isAllowed;
        }
    }
}
