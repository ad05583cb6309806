/*
 * Checks for, and can create, the two files the K5 runtime needs before it can run: a root
 * configuration file and a license file. It finds both through FileHelper paths. The constructor
 * runs the check at once, so IsLicenseOk is set as soon as an instance exists. MakeK5License
 * rebuilds both files and then checks them again.
 */
using System.IO;
using SyreLio.GmasIEC61131Programming.Helper.Tools;

namespace SyreLio.GmasIEC61131Programming.Wrappers.K5License
{
    public class K5License
    {


        [System.Runtime.InteropServices.DllImport("K5LicGALLEREX.dll", EntryPoint = "K5GALLEREX", CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void K5GallerexLicense(string szDestDir);


        public K5License()
        {
            CheckK5License();
        }
        public bool IsLicenseOk { get; protected set; }

        public bool CheckK5License()
        {
            // Presence is the only test, so any existing files count as valid. Their contents are
            // not read.
            IsLicenseOk = IsK5RootFileExist() && IsK5LicenseFileExist();
            return IsLicenseOk;
        }
        /// <summary>
        /// Order matters. The old files are removed first, then the root file is written, then the
        /// native routine puts the license into the data folder, and finally a fresh check decides
        /// the result. Any exception along the way returns false, which can leave the files partly
        /// written.
        /// </summary>
        public bool MakeK5License()
        {
            try
            {
                ClearK5License();
                MakeK5RootFile();
                K5GallerexLicense(FileHelper.IECProgrammingDataFolder());
                return CheckK5License();
            }
            catch
            {
                return false;
            }

        }

        protected void MakeK5RootFile()
        {
            using (StreamWriter sw = new StreamWriter(K5RootFilePath))
            {
                sw.WriteLine("[ROOT]");
                // All three keys point to the same data folder, written as FileHelper returns it,
                // without adding a separator.
                sw.WriteLine("DATA=" + FileHelper.IECProgrammingDataFolder());
                sw.WriteLine("HELP=" + FileHelper.IECProgrammingDataFolder());
                sw.WriteLine("LICENSE=" + FileHelper.IECProgrammingDataFolder());
                sw.Close();
            }
        }
        public static string K5RootPath
        {
            get
            {
                string path = FileHelper.IECProgrammingDataFolder();
                // Adds a trailing backslash only when the path does not already end in a slash or
                // backslash. For example, "data" becomes "data\". A null or empty path is returned
                // unchanged.
                if (!string.IsNullOrEmpty(path) && (path[path.Length - 1] != '\\') && (path[path.Length - 1] != '/'))
                    path += '\\';
                return path;
            }
        }
        public static string K5RootFilePath
        {
            get { return FileHelper.K5RootFile(); }
        }
        public static string K5LicenseFilePath
        {
            get { return FileHelper.K5LicenseFile(); }
        }
        public static bool IsK5RootFileExist()
        {
            return File.Exists(K5RootFilePath);
        }
        public static bool IsK5LicenseFileExist()
        {
            return File.Exists(K5LicenseFilePath);
        }

        public static void ClearK5License()
        {
            FileHelper.DeleteFile(K5RootFilePath);
            FileHelper.DeleteFile(K5LicenseFilePath);
        }
    }
}
