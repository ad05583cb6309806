namespace SyreLio.Core.Controls.Workspace
{
    /// <summary>
    /// Motor values are held as text exactly as entered or read.
    /// </summary>
    public class MotorParameter
    {
        /// <summary>
        /// Gets or sets the motor speed.
        /// </summary>
        public string MotorSpeed { get; set; }

        /// <summary>
        /// Gets or sets the peak current.
        /// </summary>
        /// <value>The peak current.</value>
        public string PeakCurrent { get; set; }

        /// <summary>
        /// Gets or sets the stall current.
        /// </summary>
        /// <value>The stall current.</value>
        public string StallCurrent { get; set; }
    }
}
