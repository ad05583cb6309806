/*
 * Finds a devcon executable that matches the operating system's bitness. It looks first in a
 * system folder, then in the current working directory. Failing both, it writes the matching
 * embedded resource bytes into the current directory and returns that new path. Errors during that
 * write are rethrown with the file name and the original exception as the inner exception.
 */
namespace DraleLix.Drive.EASComponents
{
    using System;
    using System.IO;

    internal static class DevconResourcesHelper
    {
        internal static string GetRelevatDevconPath()
        {
            if (!Environment.Is64BitOperatingSystem)
            {
                // A 32-bit OS gets devcon32; a 64-bit OS gets devcon64.
                return GetDevcon32Path();
            }
            else
            {
                return GetDevcon64Path();
            }
        }

        internal static string GetDevcon32Path()
        {
            string devconPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.System), Devcon32);
            if (File.Exists(devconPath))
            {
                return devconPath;
            }
            // If neither location has the file, this current-directory path is also where the copy
            // is written.
            devconPath = Path.Combine(Directory.GetCurrentDirectory(), Devcon32);
            if (File.Exists(devconPath))
            {
                return devconPath;
            }
			
			try
			{
	            // CreateNew fails if the file already exists, which the check above has just ruled
	            // out, so failures here come from the file system, such as missing write access.
	            FileStream devconStream = new FileStream(devconPath, FileMode.CreateNew, FileAccess.Write);
	            byte[] barray = Properties.EmbeddedResources.devcon32;
	            devconStream.Write(barray, 0, barray.Length);
	            devconStream.Close();
	            return devconPath;
			}
			catch (Exception ex)
			{
				throw new Exception("Exception when copying " + Devcon32, ex);
			}
		}

        internal static string GetDevcon64Path()
        {
            // On a 64-bit OS the first lookup is in SpecialFolder.SystemX86 rather than
            // SpecialFolder.System.
            string devconPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.SystemX86), Devcon64);
            if (File.Exists(devconPath))
            {
                return devconPath;
            }

            devconPath = Path.Combine(Directory.GetCurrentDirectory(), Devcon64);
            if (File.Exists(devconPath))
            {
                return devconPath;
            }

			try
			{            
	            // As in the 32-bit case, the embedded bytes are written to the current-directory
	            // path just checked.
	            FileStream devconStream = new FileStream(devconPath, FileMode.CreateNew, FileAccess.Write);
	            byte[] barray = Properties.EmbeddedResources.devcon64;
	            devconStream.Write(barray, 0, barray.Length);
	            devconStream.Close();
	            return devconPath;
			}
            catch (Exception ex)
            {
                throw new Exception("Exception when copying " + Devcon64, ex);
            }
        }

        /// <summary>
        /// These names are used both for the lookups and for the written copy.
        /// </summary>
        private static readonly string Devcon32 = "devcon32.exe";
        private static readonly string Devcon64 = "devcon64.exe";
    }
}
