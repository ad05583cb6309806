/*
 * Acts as an uninstall helper driven by a switch at the start of the first argument, logging the
 * arguments and each step to UninstallEAS.log under the local application-data folder. /U writes
 * an uninstall command line to the registry that calls this program back with /X. /X runs msiexec
 * on the product, then removes the product's Uninstall key and installed folder. /M waits for a
 * named process and then does the same cleanup, /R deletes three fixed .inf files from a folder,
 * and /A deletes a folder tree. Before each top-level folder deletion, the working directory is
 * moved to SystemFolder.
 */
using System;
using System.IO;
using System.Diagnostics;
using System.Windows.Forms;
using String = System.String;

namespace UninstallEAS
{
    class Program
    {
        /// <summary>
        /// Main opens this first so every helper can log; the early return for missing arguments
        /// skips Close, but each line has already been flushed.
        /// </summary>
        static LogHelper logger;

        // Mono has no system folder: there the root folder, which no deleted tree holds, stands in.
        static String SystemFolder => String.IsNullOrEmpty(Environment.SystemDirectory) ? Path.GetPathRoot(Path.GetTempPath()) : Environment.SystemDirectory;
        static void Main(string[] args)
        {
            String path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "UninstallEAS.log");
            logger = new LogHelper(path);

            // With no arguments, the user gets an error box and no action runs.
            if (args == null || args.Length < 1)
            {
                logger.Print("Invalid input parameters");
                MessageBox.Show("Invalid input parameters", "EAS II Uninstaller", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            logger.Print("Input parameters:");
            for (int i = 0; i < args.Length; i++)
            {
                // Surrounding quotes are stripped and the results replace the entries in args, so
                // every later step sees plain values.
                args[i] = args[i].Trim('"');
                logger.Print(args[i]);
            }

            // The switch takes the first two characters and the payload follows directly, e.g.
            // /AC:\P gives C:\P. /X stands outside the else-if chain, but the prefixes differ, so
            // at most one action runs.
            if (args[0].IndexOf("/X", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                ClearInstalledDirectory(args);
            }

            if (args[0].IndexOf("/U", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                SetUninstallString(args);
            }
            else if (args[0].IndexOf("/M", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                ClearInstalledDirectoryAfterUninstall(args);
            }
            else if (args[0].IndexOf("/R", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                CliarWindowsInfFolder(args[0].Substring(2));
            }
            else if (args[0].IndexOf("/A", StringComparison.InvariantCultureIgnoreCase) == 0)
            {
                String targetDir = args[0].Substring(2);
                if (Directory.Exists(targetDir))
                {
                    // Moves the process's working directory out of the tree, so the process itself
                    // does not hold that folder open during deletion.
                    Environment.CurrentDirectory = SystemFolder;
                    DeleteDirectory(targetDir);
                }
            }

            logger.Close();
        }


        /// <summary>
        /// Only these three file names are removed; DeleteFile skips any that are missing.
        /// </summary>
        private static void CliarWindowsInfFolder(String folder)
        {
            if (!Directory.Exists(folder))
                return;

            DeleteFile(Path.Combine(folder, "6119.inf"));
            DeleteFile(Path.Combine(folder, "Gallerex2238.inf"));
            DeleteFile(Path.Combine(folder, "Gallerex2238_64.inf"));
        }

        /// <summary>
        /// True only when the file was actually removed. Attributes are cleared first because
        /// File.Delete fails on read-only files.
        /// </summary>
        private static bool DeleteFile(String path)
        {
            if (!File.Exists(path))
                return false;

            RemoveReadOnlyAttribute(path);
            try
            {
                File.Delete(path);
                logger.Print("Remove " + path + " - success!");
                return true;
            }
            catch
            {
                logger.Print("Remove " + path + " - failure!");
                return false;
            }
        }

        private static void ClearInstalledDirectory(String[] args)
        {
            // args[0] keeps its /X prefix and product code and goes straight to msiexec as its
            // uninstall option, followed by basic-UI switches; args[1] and args[2] are read
            // further down.
            Process uninstallProcess = new Process()
            {
                StartInfo = new ProcessStartInfo
                {
                    FileName = "MSIExec.exe",
                    Arguments = $"{args[0]} /qb-!"
                }
            };

            using (Process process = uninstallProcess)
            {
                process.Start();
                process.WaitForExit();

                int exitCode = process.ExitCode;
                process.Close();
                // 1602 is the Windows Installer user-cancel code: the product is still installed,
                // so registry and folder are left alone. Any other non-zero code is logged and
                // cleanup still proceeds.
                switch (exitCode)
                {
                    case 1602:
                        return;
                    case 0:
                        break;
                    default:
                        logger.Print($"Uninstallation process terminated with error code {exitCode}");
                        break;
                }
            }

            // DeleteUninstall…IfExists also returns false when the key is simply absent, so the
            // "Can not clear" line appears in that case too.
            if (Environment.Is64BitOperatingSystem)
            {
                String message = $"DeleteUninstallKey64 Registry Key {RegistryHelper.UninstallKey64Location(args[1])}";
                logger.Print(message);

                if (RegistryHelper.DeleteUninstallKey64IfExists(args[1]) == false)
                {
                    logger.Print($"Can not clear Registry Key {RegistryHelper.UninstallKey64Location(args[1])}");
                }
            }
            else
            {
                String message = $"DeleteUninstallKey32 Registry Key {RegistryHelper.UninstallKey32Location(args[1])}";
                logger.Print(message);
                if (RegistryHelper.DeleteUninstallKey32IfExists(args[1]) == false)
                {
                    logger.Print($"Can not clear Registry Key {RegistryHelper.UninstallKey32Location(args[1])}");
                }
            }

            if (Directory.Exists(args[2]))
            {
                Environment.CurrentDirectory = SystemFolder;
                DeleteDirectory(args[2]);
            }
        }

        private static void ClearInstalledDirectoryAfterUninstall(String[] args)
        {
            // Expected layout: /M plus a process name without extension, then the product name,
            // then the install folder.
            String image = args[0].Substring(2);
            String productName = args[1];
            String targetDir = args[2];
            Process[] lst = Process.GetProcessesByName(image);
            if (lst.Length > 0)
            {
                logger.Print("Wait for " + image);
                // Only the first matching process is waited for. Exit code 1602 stops everything;
                // any other code, or no such process, continues to cleanup.
                lst[0].WaitForExit();
                int exitCode = lst[0].ExitCode;
                lst[0].Close();
                if (exitCode == 1602)
                {
                    logger.Print(image + " canceled!");
                    return;
                }
            }
            else
            {
                logger.Print("No process " + image);
            }

            // Unlike the /X path, this one logs both outcomes of the key deletion.
            if (Environment.Is64BitOperatingSystem)
            {
                if (RegistryHelper.DeleteUninstallKey64IfExists(productName) == false)
                {
                    String message = $"Can not clear Registry Key {RegistryHelper.UninstallKey64Location(productName)}";
                    logger.Print(message);
                }
                else
                {
                    String message = $"Registry Key {RegistryHelper.UninstallKey64Location(productName)} removed!";
                    logger.Print(message);
                }
            }
            else
            {
                if (RegistryHelper.DeleteUninstallKey32IfExists(productName) == false)
                {
                    String message = $"Can not clear Registry Key {RegistryHelper.UninstallKey32Location(productName)}";
                    logger.Print(message);
                }
                else
                {
                    String message = $"Registry Key {RegistryHelper.UninstallKey32Location(productName)} removed!";
                    logger.Print(message);
                }
            }

            if (Directory.Exists(targetDir))
            {
                Environment.CurrentDirectory = SystemFolder;
                DeleteDirectory(targetDir);
            }
            else
            {
                logger.Print("Can not find " + targetDir);
            }
        }

        /// <summary>
        /// Deletes a folder, which is ReadOnly
        /// </summary>
        public static void DeleteDirectory(String targetDir)
        {
            // Both lists are taken before anything is removed. Subfolders recurse depth-first, so
            // a folder is empty by the time its own Delete runs unless something inside it failed.
            string[] files = Directory.GetFiles(targetDir);
            string[] dirs = Directory.GetDirectories(targetDir);

            foreach (string file in files)
            {
                try
                {
                    RemoveReadOnlyAttribute(file);
                    File.Delete(file);
                }
                catch (Exception ee)
                {
                    logger.Print(ee.Message);
                    // The first file that cannot be deleted ends this loop and leaves the
                    // remaining files in place; the subfolders are still processed, and this
                    // folder's own Delete then fails and is logged.
                    break;
                }
            }

            foreach (string dir in dirs)
            {
                DeleteDirectory(dir);
            }

            try
            {
                DirectoryInfo destinationFolder = new DirectoryInfo(targetDir);
                // Setting Normal clears a read-only folder flag; the non-recursive Delete succeeds
                // only on an empty folder.
                destinationFolder.Attributes = FileAttributes.Normal;
                destinationFolder.Delete();
            }
            catch (Exception ee)
            {
                logger.Print(ee.Message);
            }
        }

        /// <summary>
        /// Clears ReadOnly, System and Hidden in a single SetAttributes call and keeps all other
        /// flags. Returns false when the path is not an existing file or when reading or setting
        /// the attributes throws.
        /// </summary>
        public static bool RemoveReadOnlyAttribute(String path)
        {
            try
            {
                if (!File.Exists(path))
                    return false;

                FileAttributes attributes = File.GetAttributes(path);

                if ((attributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                {
                    attributes = RemoveAttribute(attributes, FileAttributes.ReadOnly);
                }
                if ((attributes & FileAttributes.System) == FileAttributes.System)
                {
                    attributes = RemoveAttribute(attributes, FileAttributes.System);
                }
                if ((attributes & FileAttributes.Hidden) == FileAttributes.Hidden)
                {
                    attributes = RemoveAttribute(attributes, FileAttributes.Hidden);
                }

                File.SetAttributes(path, attributes);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private static void SetUninstallString(String[] args)
        {
            // Expected layout: /U plus the product code, then product name, publisher and install
            // folder, where the folder must already end with a backslash.
            String productCode = args[0].Substring(2);
            String productName = args[1];
            String publisher = args[2];
            String targetDir = args[3];

            // targetDir is concatenated directly, so it must end with a backslash: "C:\P\" gives
            // "C:\P\UninstallEAS.exe" /X{code} "Name" "C:\P\\", the /X action's name and folder.
            // The parts are quoted, and the trailing backslash is doubled so it does not escape the
            // closing quote.
            String commandLine = $"\"{targetDir}UninstallEAS.exe\" /X{productCode} \"{productName}\" \"{targetDir}\\\"";

            // The write helpers report failure as false rather than throwing, so a failed write
            // only shows up in the log.
            if (Environment.Is64BitOperatingSystem)
            {
                String message = $"WritingUninstallString 64 bit OS {RegistryHelper.UninstallKey64Location(args[1])}";
                logger.Print(message);
                if (RegistryHelper.WriteUninstallString64(productCode, commandLine) == false)
                {
                    logger.Print($"Can not Write Registry Key {RegistryHelper.UninstallKey64Location(args[1])}");
                }
            }
            else
            {
                String message = $"WritingUninstallString 32 bit OS {RegistryHelper.UninstallKey32Location(args[1])}";
                logger.Print(message);
                if (RegistryHelper.WriteUninstallString32(productCode, commandLine) == false)
                {
                    logger.Print($"Can not Write Registry Key {RegistryHelper.UninstallKey32Location(args[1])}");
                }
            }
        }

        private static FileAttributes RemoveAttribute(FileAttributes attributes, FileAttributes attributesToRemove)
        {
            // AND with the complement clears only the given flags: ReadOnly|Hidden with Hidden
            // removed leaves ReadOnly.
            return attributes & ~attributesToRemove;
        }
    }
}
