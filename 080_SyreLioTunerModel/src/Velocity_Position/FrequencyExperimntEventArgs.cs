/*
 * Event arguments that carry one settable frequency value.
 */
using System;
namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class FrequencyExperimntEventArgs : EventArgs
    {
        public double Frequency { get; set; }
    }
}
