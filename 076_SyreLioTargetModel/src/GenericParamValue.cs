/*
 * Wraps a typed value, raises ValuechangedEvent on every assignment, even of an equal value, and
 * exposes the value boxed as object through GetGenericValue.
 */
using System;
using DraleLix.Common.EASComponents.Personality;

namespace SyreLio.Target.Model
{
    public class GenericParamValue<T> : IGenericParamValue
    {
        public event EventHandler ValuechangedEvent;

        private T _value;
        public T Value
        {
            get { return _value; }
            set
            {
                _value = value;

                if (this.ValuechangedEvent != null)
                {
                    this.ValuechangedEvent(this, EventArgs.Empty);
                }
            }
         }

        public Object GetGenericValue()
        {
            return this._value;
        }
    }
}
