namespace SyreLio.EtherCAT.StaticUtility
{
    /// <summary>
    /// Numbers are not in declaration order and skip some values; ARRAY is eight and RECORD nine,
    /// so compare by name or value, never by position.
    /// </summary>
    public enum DataTypeNew
    {
        NONE = 0,

        /// <summary>
        /// Domain
        /// </summary>
        Domain = 2,

        /// <summary>
        /// Definitions - DefType
        /// </summary>
        DefType = 5,

        /// <summary>
        /// Definitions - DefStruct
        /// </summary>
        DefStruct = 6,

        /// <summary>
        /// Variable
        /// </summary>
        Variable = 7,
        RECORD=9,
        ARRAY=8,
        ENUM = 10
    }
}
