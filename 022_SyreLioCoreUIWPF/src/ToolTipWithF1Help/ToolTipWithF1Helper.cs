namespace SyreLio.Core.UI.WPF
{
    /// <summary>
    /// What the F1 handler needs from the open ToolTipWithF1Help: whether one is open and the
    /// help key of the last one opened.
    /// </summary>
    public static class ToolTipWithF1Helper
    {
        public static bool IsThereToolTipOpen { get; set; }

        public static string HelpKey { get; set; }
    }
}
