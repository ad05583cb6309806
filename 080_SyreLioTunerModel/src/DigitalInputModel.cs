namespace SyreLio.Tuner.Model
{
    /// <summary>
    /// One digital input row of the inputs and outputs page.
    /// </summary>
    public class DigitalInputModel
    {
        /// <summary>
        /// The input's number, as the drive's IL[n] and IF[n] parameters index it.
        /// </summary>
        public int InputNumber { get; set; }

        /// <summary>
        /// The combo items (levels, behaviors and their icons) the row offers.
        /// </summary>
        public IOComboItemsModel ComboItemsModel { get; set; }
    }
}
