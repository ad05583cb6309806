/*
 * Property-change event arguments that also carry the property's previous value, set at
 * construction and writable afterwards.
 */
using System.ComponentModel;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class FrequencyPropertyChangedEventArgs : PropertyChangedEventArgs
    {
        public FrequencyPropertyChangedEventArgs(string propertyName, object oldValue)
            : base(propertyName)
        {
            OldValue = oldValue;
        }

        public object OldValue { get; set; }
    }
}
