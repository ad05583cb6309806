namespace SyreLio.EtherCAT.StaticUtility
{
    /// <summary>
    /// Revision numbers with a fixed meaning on Gallerex slaves: a slave that reports revision 1
    /// runs its bootloader.
    /// </summary>
    public enum SilverLightDevicesEnum
    {
        Bootloader = 1
    }
}
