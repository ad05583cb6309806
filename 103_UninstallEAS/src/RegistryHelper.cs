/*
 * Builds Uninstall key paths under HKEY_LOCAL_MACHINE from a product name or code, and checks,
 * deletes or writes them, with a plain and a Wow6432Node variant of each. Each registry access is
 * wrapped so failures come back as false instead of exceptions, which lets Program simply log
 * them. The delete helpers test for the key first, so false means either absent or not deletable.
 */
using Microsoft.Win32;

namespace UninstallEAS
{
    public static class RegistryHelper
    {
        public const string UninstallKey32 = "Software\\Microsoft\\Windows\\CurrentVersion\\Uninstall";
        /// <summary>
        /// The same Uninstall path below Wow6432Node; Program chooses this variant on a 64-bit OS.
        /// </summary>
        public const string UninstallKey64 = "Software\\Wow6432Node\\Microsoft\\Windows\\CurrentVersion\\Uninstall";

        public static string UninstallKey32Location(string productName)
        {
            // A verbatim string, so each backslash is literal: product Foo gives
            // Software\Microsoft\Windows\CurrentVersion\Uninstall\Foo.
            return $@"{UninstallKey32}\{productName}";
        }

        public static string UninstallKey64Location(string productName)
        {
            return $@"{UninstallKey64}\{productName}";
        }

        public static bool IsUninstallKey32Exists(string productName)
        {
            return IsLocalMachineKeyExists(UninstallKey32Location(productName));
        }

        public static bool IsUninstallKey64Exists(string productName)
        {
            return IsLocalMachineKeyExists(UninstallKey64Location(productName));
        }

        public static bool DeleteUninstallKey32IfExists(string productName)
        {
            string regLocation = UninstallKey32Location(productName);
            // An absent key yields false without any deletion attempt.
            if (IsLocalMachineKeyExists(regLocation))
                return DeleteLocalMachineKey(regLocation);

            return false;
        }

        public static bool DeleteUninstallKey64IfExists(string productName)
        {
            string regLocation = UninstallKey64Location(productName);
            if (IsLocalMachineKeyExists(regLocation))
                return DeleteLocalMachineKey(regLocation);

            return false;
        }

        public static bool WriteUninstallString64(string productCode, string uninstalString)
        {
            string regLocation = $@"{UninstallKey64}\{productCode}";
            try
            {
                return WriteKey(regLocation, Registry.LocalMachine, uninstalString);
            }
            catch
            {
                return false;
            }
        }

        public static bool WriteUninstallString32(string productCode, string uninstalString)
        {
            string regLocation = $@"{UninstallKey32}\{productCode}";
            try
            {
                return WriteKey(regLocation, Registry.LocalMachine, uninstalString);
            }
            catch
            {
                return false;
            }
        }

        public static bool IsKeyExists(string location, RegistryKey baseKey)
        {
            try
            {
                // The key is opened with write access, so a key that exists but that this process
                // cannot write to reports as absent.
                return (baseKey.OpenSubKey(location, true) != null);
            }
            catch
            {
                return false;
            }
        }

        public static bool IsLocalMachineKeyExists(string location)
        {
            return IsKeyExists(location, Registry.LocalMachine);
        }

        public static bool IsCurrentUserKeyExists(string location)
        {
            return IsKeyExists(location, Registry.CurrentUser);
        }


        public static bool DeleteKey(string location, RegistryKey baseKey)
        {
            try
            {
                baseKey.DeleteSubKeyTree(location);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool WriteKey(string location, RegistryKey baseKey, string value)
        {
            try
            {
                // CreateSubKey opens the key if it already exists, so running again overwrites
                // both values instead of failing.
                using (RegistryKey key = baseKey.CreateSubKey(location))
                {
                    key.SetValue("UninstallString", value);
                    // Written as a DWORD 0, which leaves the entry visible in the
                    // installed-programs list.
                    key.SetValue("SystemComponent", 0);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        public static bool DeleteLocalMachineKey(string location)
        {
            return DeleteKey(location, Registry.LocalMachine);
        }

        public static bool DeleteCurrentUserKey(string location)
        {
            return DeleteKey(location, Registry.CurrentUser);
        }
    }
}
