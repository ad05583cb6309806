/*
 * Deletes files and folders from disk after stripping attributes that can block deletion, and
 * pulls a bracketed number out of a string. The folder helpers report failure through a boolean
 * instead of stopping at the first file that cannot be removed.
 */
using System;
using System.IO;

namespace DraleLix.Drive.EASComponents.DriveCompiler
{
    public class Utils
    {

        /// <summary>
        /// Empties the folder but keeps it. Each file is tried separately, and a failure only sets
        /// the result to false. Subfolders are removed with a recursive DirectoryInfo.Delete whose
        /// exceptions are not caught here, so they reach the caller.
        /// </summary>
        public static bool CleanFolder(string path)
        {
            bool success = true;
            var files = Directory.GetFiles(path);
            var dirs = Directory.GetDirectories(path);
            foreach (var f in files)
            {
                try
                {
                    RemoveReadOnlyAttribute(f);
                    File.Delete(f);
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            foreach (var d in dirs)
            {
                DirectoryInfo directory = new DirectoryInfo(d);
                directory.Delete(true);
            }
            return success;
        }


        /// <summary>Deletes a directory and all of its contents.</summary>
        /// <returns>True if was deleted succesfully, otherwise false.</returns>
        public static bool DeleteFolder(string root)
        {
            // Works bottom-up: first the files, then each subfolder by recursion, then the root
            // itself after its attributes are set to Normal. Any failure along the way makes the
            // result false, but the remaining items are still attempted.
            bool success = true;
            var files = Directory.GetFiles(root);
            var dirs = Directory.GetDirectories(root);

            foreach (var f in files)
            {
                try
                {
                    RemoveReadOnlyAttribute(f);
                    File.Delete(f);
                }
                catch (Exception)
                {
                    success = false;
                }
            }
            foreach (var d in dirs)
            {
                var subfolderSuccesfullyDeleted = DeleteFolder(d);
                if (!subfolderSuccesfullyDeleted) success = false;
            }
            try
            {
                DirectoryInfo directory = new DirectoryInfo(root)
                                          {
                                              Attributes = FileAttributes.Normal
                                          };
                directory.Delete(true);
            }
            catch (Exception)
            {
                success = false;
            }
            return success;
        }

        /// <summary>
        /// Clears only the ReadOnly, System and Hidden bits and keeps the rest, so ReadOnly|Archive
        /// becomes Archive. A missing file or any error here is ignored.
        /// </summary>
        private static void RemoveReadOnlyAttribute(string path)
        {
            try
            {
                if (!File.Exists(path)) return;

                Func<FileAttributes, FileAttributes, FileAttributes> removeAssifiedAttributes =
                    (attributesCurrent, attributesToRemove) => attributesCurrent & ~attributesToRemove;

                FileAttributes attributes = File.GetAttributes(path);

                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    attributes = removeAssifiedAttributes(attributes, FileAttributes.ReadOnly);

                if ((attributes & FileAttributes.System) == FileAttributes.System)
                    attributes = removeAssifiedAttributes(attributes, FileAttributes.System);

                if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                    attributes = removeAssifiedAttributes(attributes, FileAttributes.Hidden);

                File.SetAttributes(path, attributes);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Uses the first '[' and the first ']': "Axis[3]" gives 3, and a string lacking either
        /// bracket gives -1. Empty or non-numeric content such as "[]" makes Convert.ToInt32 throw.
        /// </summary>
        public static int GetEnumIndex(string str)
        {
            int begin = str.IndexOf("[", StringComparison.Ordinal);
            int end = str.IndexOf("]", StringComparison.Ordinal);
            if (begin == -1 || end == -1)
                return -1;

            return Convert.ToInt32(str.Substring(begin + 1, end - begin - 1));
        }
    }
}
