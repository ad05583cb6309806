/*
 * Binds RegistryAccessor to the machine-wide registry hive, and passes name and location unchanged
 * to the base constructor.
 */
using System.Windows.Forms;
using System.Security;
using Microsoft.Win32;

namespace UninstallEAS {
    public class LocalMachineRegistryAccessor : RegistryAccessor {

        public LocalMachineRegistryAccessor(string name, string location)
            : base(name, location) {
        }

        /// <summary>
        /// Returns the HKEY_LOCAL_MACHINE root itself, not a subkey.
        /// </summary>
        protected override RegistryKey RegistryBase() {
            return Microsoft.Win32.Registry.LocalMachine;
        }

    }
}
