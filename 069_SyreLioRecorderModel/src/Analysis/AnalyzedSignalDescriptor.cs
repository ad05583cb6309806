namespace SyreLio.Recorder.Model.Analysis
{
    /// <summary>
    /// Holds signal data
    /// </summary>
    public class AnalyzedSignalDescriptor
    {
        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is y axis.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is y axis; otherwise, <c>false</c>.
        /// </value>
        public bool IsYAxis { get; set; }

        /// <summary>
        /// Gets or sets the signal.
        /// </summary>
        /// <value>
        /// The signal.
        /// </value>
        public object Signal { get; set; }
    }
}
