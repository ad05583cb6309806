using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Principal;
using Common.Logging;
using SyreLio.Core.Base.Strings;

namespace SyreLio.GmasIEC61131Programming.Helper.Tools
{
    /// <summary>
    /// File and folder work for IEC 61131 programming: the fixed places its files live in, and
    /// copy, delete, read and write operations that report failure as false instead of throwing.
    /// Per-user data (project list, licence files, options, templates) lives in the IEC 61131
    /// folder under the user's local application data; shipped configuration lives beside the
    /// program.
    /// </summary>
    public static class FileHelper
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(FileHelper));

        /// <summary>
        /// Suffix of the copy that MakeBackup keeps, e.g. "appli.xml" is saved as "appli.xml.bak".
        /// </summary>
        public const string BackupExtension = ".bak";

        #region Folders and files

        /// <summary>
        /// The per-user IEC 61131 data folder, created when missing:
        /// "(local application data)\SyreLio\Application Studio\IEC61131".
        /// </summary>
        public static string IECProgrammingDataFolder()
        {
            var folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                                      "SyreLio", "Application Studio", "IEC61131");
            CreateFolderIfNeed(folder);
            return folder;
        }

        /// <summary>
        /// The configuration folder that ships beside the program (context menu definitions).
        /// </summary>
        public static string ConfigurationFolder()
        {
            return CombineFolders(AppDomain.CurrentDomain.BaseDirectory, NotationConventions.SettingsFolder.Trim('\\'));
        }

        /// <summary>
        /// The folder holding the project templates, one sub-folder per template.
        /// </summary>
        public static string TemplateFolder()
        {
            return CombineFolders(IECProgrammingDataFolder(), NotationConventions.TemplateFolder.Trim('\\'));
        }

        /// <summary>
        /// The folder the native editors load their definitions from.
        /// </summary>
        public static string GetActPath()
        {
            return IECProgrammingDataFolder();
        }

        public static string GdiOptionsFile()
        {
            return CombinePath(IECProgrammingDataFolder(), "GdiOptions.ini");
        }

        public static string GuiOptionsFile()
        {
            return CombinePath(IECProgrammingDataFolder(), "GuiOptions.ini");
        }

        public static string PrefixOptionsFile()
        {
            return CombinePath(IECProgrammingDataFolder(), "PrefixOptions.ini");
        }

        /// <summary>
        /// The XML description of the function block tree.
        /// </summary>
        public static string FBTreeFile()
        {
            return CombinePath(IECProgrammingDataFolder(), "FBTree.xml");
        }

        /// <summary>
        /// The root file that points the IEC 61131 engine at its data, help and licence folders.
        /// </summary>
        public static string K5RootFile()
        {
            return CombinePath(IECProgrammingDataFolder(), "K5Root.ini");
        }

        /// <summary>
        /// The licence file that the licence library writes into the data folder.
        /// </summary>
        public static string K5LicenseFile()
        {
            return CombinePath(IECProgrammingDataFolder(), "K5License.lic");
        }

        #endregion

        #region Paths

        /// <summary>
        /// Appends a file name (or a relative path) to a folder. A leading separator on the second
        /// part does not make it absolute: ("C:\P", @"\a.txt") gives "C:\P\a.txt".
        /// </summary>
        public static string CombinePath(string folder, string fileName)
        {
            return Join(folder, fileName);
        }

        /// <summary>
        /// Appends a sub-folder (or a file) to a folder, with no separator added at the end.
        /// </summary>
        public static string CombineFolders(string folder, string subFolder)
        {
            return Join(folder, subFolder);
        }

        private static string Join(string first, string second)
        {
            first = first ?? string.Empty;
            second = (second ?? string.Empty).TrimStart('\\', '/');
            if (first.Length == 0)
            {
                return second;
            }

            return second.Length == 0 ? first : Path.Combine(first, second);
        }

        /// <summary>
        /// Resolves a path relative to a root folder, e.g. ("C:\K5\", @"Libs\std") gives
        /// "C:\K5\Libs\std".
        /// </summary>
        public static string MakeAbsolutePath(string rootFolder, string relativePath)
        {
            var path = Join(rootFolder, relativePath);
            try
            {
                return Path.GetFullPath(path);
            }
            catch (Exception)
            {
                return path;
            }
        }

        /// <summary>
        /// The folder that holds the given folder, or an empty string for a root or an empty path.
        /// </summary>
        public static string GetParentFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return string.Empty;
            }

            var parent = Directory.GetParent(folder.TrimEnd('\\', '/'));
            return parent != null ? parent.FullName : string.Empty;
        }

        /// <summary>
        /// True when both paths name the same folder, ignoring letter case and a trailing separator.
        /// </summary>
        public static bool IsSameFolders(string first, string second)
        {
            if (string.IsNullOrEmpty(first) || string.IsNullOrEmpty(second))
            {
                return false;
            }

            return string.Compare(Normalize(first), Normalize(second), StringComparison.InvariantCultureIgnoreCase) == 0;
        }

        private static string Normalize(string path)
        {
            try
            {
                path = Path.GetFullPath(path);
            }
            catch (Exception)
            {
                // A path the file system rejects is compared as written.
            }

            return path.TrimEnd('\\', '/');
        }

        public static bool HasInvalidFileNameChars(string name)
        {
            return !string.IsNullOrEmpty(name) && name.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0;
        }

        /// <summary>
        /// True when the name holds a character outside the ASCII range, which the IEC 61131
        /// engine does not accept in names.
        /// </summary>
        public static bool HasNotLatinChars(string name)
        {
            return !string.IsNullOrEmpty(name) && name.Any(c => c > 127);
        }

        #endregion

        #region Access rights

        /// <summary>
        /// True when the file exists and can be opened for writing (it is not read-only, locked or
        /// forbidden).
        /// </summary>
        public static bool HasAccessRightsToFile(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return false;
            }

            try
            {
                if ((File.GetAttributes(file) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    return false;
                }

                using (new FileStream(file, FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite))
                {
                }

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Like HasAccessRightsToFile, but a file that does not exist yet counts as accessible when
        /// its folder can be written.
        /// </summary>
        public static bool HasAccessRightsToFileEx(string file)
        {
            if (string.IsNullOrEmpty(file))
            {
                return false;
            }

            return File.Exists(file) ? HasAccessRightsToFile(file) : HasAccessRightsToFolder(Path.GetDirectoryName(file));
        }

        /// <summary>
        /// Whether the IEC 61131 data folder can be written.
        /// </summary>
        public static bool HasAccessRightsToFolder()
        {
            return HasAccessRightsToFolder(IECProgrammingDataFolder());
        }

        public static bool HasAccessRightsToFolder(string folder)
        {
            return HasAccessRightsToFolderEx(folder, "~access_test_" + Guid.NewGuid().ToString("N") + ".tmp");
        }

        /// <summary>
        /// Tries to create, and then deletes, the named test file in the folder.
        /// </summary>
        public static bool HasAccessRightsToFolderEx(string folder, string testFileName)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return false;
            }

            var testFile = CombinePath(folder, testFileName);
            try
            {
                using (new FileStream(testFile, FileMode.Create, FileAccess.Write, FileShare.None))
                {
                }

                File.Delete(testFile);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static bool IsRunAsAdministrator()
        {
            try
            {
                using (var identity = WindowsIdentity.GetCurrent())
                {
                    return new WindowsPrincipal(identity).IsInRole(WindowsBuiltInRole.Administrator);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        public static void RemoveReadOnlyAttribute(string file)
        {
            try
            {
                if (!string.IsNullOrEmpty(file) && File.Exists(file))
                {
                    var attributes = File.GetAttributes(file);
                    if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
                    }
                }
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot remove the read-only attribute of '{0}'", file), ex);
            }
        }

        #endregion

        #region Files

        /// <summary>
        /// Deletes the file, read-only or not. A file that is not there counts as deleted.
        /// </summary>
        public static bool DeleteFile(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return true;
            }

            try
            {
                RemoveReadOnlyAttribute(file);
                File.Delete(file);
                return true;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot delete '{0}'", file), ex);
                return false;
            }
        }

        public static bool CopyFile(string source, string destination, bool overwrite)
        {
            try
            {
                if (overwrite)
                {
                    RemoveReadOnlyAttribute(destination);
                }

                File.Copy(source, destination, overwrite);
                return true;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot copy '{0}' to '{1}'", source, destination), ex);
                return false;
            }
        }

        /// <summary>
        /// Copies an existing file to the same name plus ".bak". With overwrite false an older
        /// backup is kept and false is returned. A missing file has nothing to back up.
        /// </summary>
        public static bool MakeBackup(string file, bool overwrite)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return false;
            }

            return CopyFile(file, file + BackupExtension, overwrite);
        }

        /// <summary>
        /// The lines of a text file, or null when it is missing or cannot be read. The file may be
        /// open for writing elsewhere.
        /// </summary>
        public static ObservableCollection<string> ReadTextFile(string file)
        {
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return null;
            }

            try
            {
                var lines = new ObservableCollection<string>();
                using (var stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        lines.Add(line);
                    }
                }

                return lines;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot read '{0}'", file), ex);
                return null;
            }
        }

        /// <summary>
        /// Writes the text as the whole file. With overwrite false an existing file is left as it
        /// is and false is returned.
        /// </summary>
        public static bool CreateTextFile(string file, string text, bool overwrite)
        {
            if (string.IsNullOrEmpty(file) || (!overwrite && File.Exists(file)))
            {
                return false;
            }

            try
            {
                RemoveReadOnlyAttribute(file);
                File.WriteAllText(file, text ?? string.Empty);
                return true;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot write '{0}'", file), ex);
                return false;
            }
        }

        /// <summary>
        /// Writes the lines as the whole file, one per line.
        /// </summary>
        public static bool CreateTextFile(string file, IEnumerable<string> lines, bool overwrite)
        {
            if (string.IsNullOrEmpty(file) || (!overwrite && File.Exists(file)))
            {
                return false;
            }

            try
            {
                RemoveReadOnlyAttribute(file);
                File.WriteAllLines(file, lines ?? Enumerable.Empty<string>());
                return true;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot write '{0}'", file), ex);
                return false;
            }
        }

        #endregion

        #region Folders

        /// <summary>
        /// Creates the folder and any missing parents; true when it exists afterwards.
        /// </summary>
        public static bool CreateFolderIfNeed(string folder)
        {
            if (string.IsNullOrEmpty(folder))
            {
                return false;
            }

            try
            {
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                return true;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot create folder '{0}'", folder), ex);
                return false;
            }
        }

        /// <summary>
        /// Deletes the folder with everything in it, read-only files too. A folder that is not there
        /// counts as deleted.
        /// </summary>
        public static bool DeleteFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return true;
            }

            try
            {
                foreach (var file in Directory.GetFiles(folder, "*", SearchOption.AllDirectories))
                {
                    RemoveReadOnlyAttribute(file);
                }

                Directory.Delete(folder, true);
                return true;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot delete folder '{0}'", folder), ex);
                return false;
            }
        }

        public static bool CopyFolder(string source, string destination)
        {
            if (string.IsNullOrEmpty(source) || string.IsNullOrEmpty(destination))
            {
                return false;
            }

            return CopyFolder(new DirectoryInfo(source), new DirectoryInfo(destination));
        }

        /// <summary>
        /// Copies the folder tree into the destination, creating it and overwriting files already
        /// there.
        /// </summary>
        public static bool CopyFolder(DirectoryInfo source, DirectoryInfo destination)
        {
            if (source == null || destination == null || !source.Exists)
            {
                return false;
            }

            try
            {
                CopyTree(source, destination);
                return true;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot copy folder '{0}' to '{1}'", source.FullName, destination.FullName), ex);
                return false;
            }
        }

        private static void CopyTree(DirectoryInfo source, DirectoryInfo destination)
        {
            if (!destination.Exists)
            {
                destination.Create();
            }

            foreach (var file in source.GetFiles())
            {
                var target = Path.Combine(destination.FullName, file.Name);
                RemoveReadOnlyAttribute(target);
                file.CopyTo(target, true);
            }

            foreach (var subFolder in source.GetDirectories())
            {
                CopyTree(subFolder, new DirectoryInfo(Path.Combine(destination.FullName, subFolder.Name)));
            }
        }

        /// <summary>
        /// Opens the folder in the system's file browser; false when it does not exist or cannot be
        /// shown.
        /// </summary>
        public static bool OpenFolder(string folder)
        {
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder))
            {
                return false;
            }

            try
            {
                Process.Start(new ProcessStartInfo(folder) { UseShellExecute = true });
                return true;
            }
            catch (Exception ex)
            {
                log.Warn(string.Format("Cannot open folder '{0}'", folder), ex);
                return false;
            }
        }

        #endregion
    }
}
