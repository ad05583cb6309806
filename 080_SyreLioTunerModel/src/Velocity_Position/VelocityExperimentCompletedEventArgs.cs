namespace SyreLio.Tuner.Model.Velocity_Position
{
    using System;

    using SyreLio.Tuner.A.AG;

    /// <summary>
    /// Defines the event arguments for when a velocity identification was done
    /// </summary>
    public class VelocityExperimentCompletedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets a value indicating whether or not the experiment was 
        /// completed successfully
        /// </summary>
        public bool CompletedSuccessfully { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether or not the experiment was 
        /// completed with warnings
        /// </summary>
        public bool CompletedWithWarnings { get; set; }

        /// <summary>
        /// Gets or sets the new plant that was created from the experiment data
        /// </summary>
        public VelocityPlantIdentWrapper NewPlant { get; set; }
    }
}
