namespace SyreLio.Core.UI.WPF.UploadTxtParametersFilter
{
    /// <summary>
    /// Represents the state of array parameter
    /// </summary>
    public enum ArrayCurrentState
    {
        /// <summary>
        /// Custom means elements are picked one by one rather than all uploaded or all ignored.
        /// </summary>
        UploadAll,
        IgnoreAll,
        Custom
    }
}
