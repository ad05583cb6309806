/*
 * A contract for any type exposing one readable and writable Module.
 */
namespace SyreLio.EtherCAT.ConfigurationFile
{
    public interface IModuleViewModel
    {
        /// <summary>
        /// Module
        /// </summary>
        Module Module { get; set; }
    }
}
