/*
 * Wraps one named value under one registry subkey path, and a subclass supplies the root key
 * through RegistryBase. OpenSubKey or CreateSubKey must run first and caches the result in Key.
 * Until then, SetValue does nothing and GetValue returns an empty string. DeleteKey and
 * DeleteValue go back to the root on every call and do not use the cache.
 */
using Microsoft.Win32;

namespace UninstallEAS
{
    public abstract class RegistryAccessor
    {
        public string Name { get; protected set; }
        public string Location { get; protected set; }
        public RegistryKey Key { get; protected set; }

        protected abstract RegistryKey RegistryBase();

        protected RegistryAccessor(string name, string location)
        {
            Name = name;
            Location = location;
        }

        public RegistryKey OpenSubKey()
        {
            RegistryKey registryKey = RegistryBase();
            if (registryKey == null) return null;
            // The key is opened writable so that SetValue can use the cached handle; Key becomes
            // null if the subkey does not exist.
            return (Key = registryKey.OpenSubKey(Location, true));
        }

        public RegistryKey CreateSubKey()
        {
            RegistryKey registryKey = RegistryBase();
            if (registryKey == null) return null;
            return (Key = registryKey.CreateSubKey(Location));
        }

        public void DeleteKey()
        {
            RegistryKey registryKey = RegistryBase();
            if (registryKey == null) return;
            // Removes the subkey and everything below it, then drops the cached handle.
            registryKey.DeleteSubKeyTree(Location);
            Key = null;
        }

        public void DeleteValue()
        {
            RegistryKey registryKey = RegistryBase();
            if (registryKey == null) return;
            using (RegistryKey subKey = registryKey.OpenSubKey(Location, true)) subKey.DeleteValue(Name);
        }

        public void SetValue(string value)
        {
            if (Key == null) return;
            Key.SetValue(Name, value);
        }

        public string GetValue()
        {
            if (Key == null) return string.Empty;
            // The cast requires the stored value to be a string; a missing value comes back as
            // null.
            return (string)Key.GetValue(Name);
        }
    }
}
