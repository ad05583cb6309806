/*
 * Event data pairing a VelocityPlantIdentWrapper with an UpdatePlant flag; both are settable and
 * start as null and false.
 */
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    using System;

    public class SineSweepFrequencyExperimentDoneEventArgs : EventArgs
    {
        public VelocityPlantIdentWrapper Plant { get; set; }

        public bool UpdatePlant { get; set; }
    }
}
