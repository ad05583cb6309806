using System;

namespace SyreLio.ExperimentBaseTool.Model.ExperimentProcess
{
    /// <summary>
    /// Abstract model for displaying progress
    /// </summary>
    public abstract class ProgressBaseModel
    {
        /// <summary>
        /// Holds the number of seconds to wait
        /// </summary>
        public abstract double ProgressTime { get; }

        /// <summary>
        /// Get or set the unique ID of the object
        /// </summary>
        public Guid Guid { get; set; }

        /// <summary>
        /// Get or set nullable time that represents the actual time took to execute
        /// </summary>
        public virtual double? ActualProgressTime { get; set; }

        /// <summary>
        /// Ctor
        /// </summary>
        public ProgressBaseModel()
        {
            // Each instance gets a fresh Guid when it is built. The setter is public, so a caller
            // or a deserializer can overwrite it afterwards.
            this.Guid = Guid.NewGuid();
        }
    }
}
