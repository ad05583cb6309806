/*
 * Lists five type kinds with explicit codes 0 to 4, NONE first.
 */
namespace SyreLio.EtherCAT.StaticUtility
{
    public enum DataType
    {
        NONE = 0,
        ENUM = 1,
        RECORD = 2,
        ARRAY = 3,
        /// <summary>A simple (base) type.</summary>
        Uint = 4,
    }
}
