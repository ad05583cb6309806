/*
 * Wraps one value of type T together with an address, a region and a sub-container. It exposes two
 * events that listeners can subscribe to through explicit add/remove accessors.
 */
using System;
using SyreLio.Core.Base;
using SyreLio.Tools.Model.ModbusConfiguration;
using System.Windows;

namespace SyreLio.Tools.Model
{
    public class InnerDataUnit<T>
    {
        private T value;
        private EventHandler lessInUse;
        private EventHandler<EventArgs> valueChanged;

        public int Adress { get; set; }

        public int Region { get; set; }

        public ISubDataContainer SubContainer { get; set; }

        /// <summary>
        /// Every assignment raises ValueChanged synchronously after the value is stored, even if
        /// the new value equals the old one.
        /// </summary>
        public T Value {
            get { return value; }
            set
            {
                this.value = value;
                if (valueChanged != null)
                {
                    valueChanged.Invoke(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Raised only when RaiseLessInUse is called. Nothing in this class calls it.
        /// </summary>
        public event EventHandler LessInUse
        {
            add
            {
                this.lessInUse += value;
            }

            remove
            {
                this.lessInUse -= value;
            }
        }

        /// <summary>
        /// Does nothing when no handler is attached, and passes this unit as the sender.
        /// </summary>
        public void RaiseLessInUse()
        {
            if (this.lessInUse != null)
            {
                this.lessInUse.Invoke(this, EventArgs.Empty);
            }
        }

        public event EventHandler<EventArgs> ValueChanged
        {
            add
            {
                this.valueChanged += value;
            }

            remove
            {
                this.valueChanged -= value;
            }
        }
    }

}
