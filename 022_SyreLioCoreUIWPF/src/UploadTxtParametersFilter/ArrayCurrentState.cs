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
        Custom,

        /// <summary>
        /// The names the filter panels use for the same three states.
        /// </summary>
        UploadAllArrays = UploadAll,
        IgnoreAllArrays = IgnoreAll,
        CustomArrays = Custom,
        CustomeizedFilter = Custom,

        /// <summary>
        /// The settings' default states: Default leaves the arrays out, Defaults uploads them
        /// whole.
        /// </summary>
        Default = IgnoreAll,
        Defaults = UploadAll
    }
}
