// Stand-in for the NationalInstruments graph library's settings (NationalInstruments.Controls):
// how an axis adjusts its range, how a graph renders, how a cursor searches, how divisions are counted.
namespace NationalInstruments.Controls
{
    public enum RangeAdjuster
    {
        /// <summary>The range is only what is set on the axis.</summary>
        None,
        /// <summary>The range follows the newest data, as a strip chart.</summary>
        ContinuousChart
    }

    public enum RenderMode
    {
        GdiPlus,
        ZOrderedImageCaching
    }

    public enum SearchDimensions
    {
        /// <summary>Only the horizontal coordinate of a position is taken.</summary>
        HorizontalDimension
    }

    /// <summary>How many divisions an axis range gets: a fixed count, or (Auto) as many as fit.</summary>
    public class RangeDivisionsMode
    {
        protected RangeDivisionsMode(int? divisionCount)
        {
            DivisionCount = divisionCount;
        }

        public static RangeDivisionsMode Auto { get; } = new RangeDivisionsMode(null);

        /// <summary>The fixed count, or null when the count is chosen from the space available.</summary>
        public int? DivisionCount { get; }

        public static RangeDivisionsMode CreateCountMode(int count)
        {
            if (count < 0) throw new System.ArgumentOutOfRangeException(nameof(count));
            return new RangeDivisionsMode(count);
        }
    }
}
