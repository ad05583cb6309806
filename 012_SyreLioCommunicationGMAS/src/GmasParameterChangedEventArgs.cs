/*
 * Defines event arguments for a change to one parameter and for a change to a whole parameter
 * group.
 */
using System;

namespace SyreLio.Communication.GMAS
{
    public class GmasParameterChangedEventArgs : EventArgs
    {
        public string GroupName { get; set; }
        /// <summary>
        /// NewValue is typed as object, so callers must cast it to the parameter's actual type.
        /// </summary>
        public object NewValue { get; set; }
        public uint ParameterNumber { get; set; }
        public int ParameterArrIndex { get; set; }
    }

    public class GmasGroupParameterChangedEventArgs : EventArgs
    {
        public string GroupName { get; set; }
    }
}
