using NationalInstruments.Controls;

namespace SyreLio.Recorder.View.Chart
{
    /// <summary>
    /// A fixed number of axis divisions that the recorder works out itself from the grid density,
    /// the plot height and the range (GridDensityToDivisonsModeConverter).
    /// </summary>
    public class CustomCountDivisionsMode : RangeDivisionsMode
    {
        public CustomCountDivisionsMode(int count)
            : base(count)
        {
        }
    }
}
