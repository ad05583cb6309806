using System;

namespace SyreLio.GmasScriptManager.Model
{
    /// <summary>
    /// Set of all the possible target types of script command.
    /// </summary>
    public enum AxisTargetTypes
    {
        /// <summary>
        /// A single axis
        /// </summary>
        Single = 0,

        /// <summary>
        /// A group of axes
        /// </summary>
        Group = 1,

        /// <summary>
        /// All possible types.
        /// </summary>
        AllTypes = 2,

        /// <summary>
        /// A single axis which is not virtual
        /// </summary>
        SingleNotVirtual = 3
    }
}
