/*
 * Four named limit choices, numbered zero to three.
 */
namespace SyreLio.ECAMTableEditor.ViewModel
{
    public enum EnumLimits
    {
        /// <summary>
        /// Being zero, AllLimits is the default of any unset EnumLimits value.
        /// </summary>
        AllLimits = 0,
        VeloictyLimit = 1,
        AccLimit = 2,
        JerkLimit = 3
    }
}
