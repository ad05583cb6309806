namespace SyreLio.Ribbons.ViewModel.RibbonTabs {
    /// <summary>
    /// Describes Parameters Buttons
    /// </summary>
    public enum EnumParametersButtons {
        /// <summary>
        /// Order gives each member its implicit value from 0 upward, so reordering changes those
        /// values.
        /// </summary>
        UploadTextual,
        UploadBinary,
        DownloadTextual,
        DownloadBinary
    }
}
