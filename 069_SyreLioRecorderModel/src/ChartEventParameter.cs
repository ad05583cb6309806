namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// What a <see cref="ChartEventArgs"/> reports.
    /// </summary>
    public enum ChartEventParameter
    {
        Connect,
        ConnectScope,
        LoadScope,
        SaveScope
    }

    /// <summary>
    /// Marker carried by a <see cref="ChartEventArgs"/>.
    /// </summary>
    public class MarkerParameter
    {
    }

    /// <summary>
    /// Connection carried by a <see cref="ChartEventArgs"/> of kind Connect.
    /// </summary>
    public class ConnectParameter
    {
    }
}
