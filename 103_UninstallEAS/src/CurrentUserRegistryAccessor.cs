/*
 * Binds RegistryAccessor to the per-user registry hive, and passes name and location unchanged to
 * the base constructor.
 */
using System.Windows.Forms;
using System.Security;
using Microsoft.Win32;

namespace UninstallEAS {
    public class CurrentUserRegistryAccessor : RegistryAccessor {

        public CurrentUserRegistryAccessor(string name, string location)
            : base(name, location) {
        }

        /// <summary>
        /// Returns the HKEY_CURRENT_USER root itself, not a subkey.
        /// </summary>
        protected override RegistryKey RegistryBase() {
            return Microsoft.Win32.Registry.CurrentUser;
        }

    }
}
