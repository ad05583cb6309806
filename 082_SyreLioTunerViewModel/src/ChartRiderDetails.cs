#region Using Directives

using SyreLio.Recorder.Model;

#endregion Using Directives
namespace SyreLio.Tuner.ViewModel
{
    /// <summary>
    /// ChartRiderDetails
    /// </summary>
	public class ChartRiderDetails
    {
        /// <summary>
        /// Gets or sets the index of the chart.
        /// </summary>
        /// <value>The index of the chart.</value>
        public int ChartIndex { get; set; }

        #region ChartType
        /// <summary>
        /// Gets or sets the type of the chart.
        /// </summary>
        /// <value>The type of the chart.</value>
        public ChartType ChartType { get; set; }
        #endregion ChartType

        #region Rider1
        /// <summary>
        /// Gets or sets the rider1.
        /// </summary>
        /// <value>The rider1.</value>
        public RiderData Rider1 { get; set; }
        #endregion Rider1

        #region Rider2
        /// <summary>
        /// Gets or sets the rider2.
        /// </summary>
        /// <value>The rider2.</value>
        public RiderData Rider2 { get; set; }
        #endregion Rider2

        #region CTR
        /// <summary>
        /// Initializes a new instance of the <see cref="ChartRiderDetails"/> class.
        /// </summary>
        public ChartRiderDetails()
        {

        }
        #endregion CTR
    }
}
