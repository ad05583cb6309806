using DraleLix.GMAS.MMCLibDotNET;

namespace SyreLio.MaestroStatusViewer.Model
{
    /// <summary>
    /// Describes a view model that contains communication statistics
    /// </summary>
    public interface IComStatisticsOwner
    {
        /// <summary>
        /// Communication statistics shown by the owning view model.
        /// </summary>
        MMCComStatisticsEx ComStatistics { get; set; }
    }
}
