namespace SyreLio.GmasConfigurator.ViewModel
{
    /// <summary>
    /// What asked a configurator page to update. Pages read the controller only for
    /// SelectedTargetChanged, TargetConnection and RevertCalled; Unknown (zero) is an unset value.
    /// </summary>
    public enum UpdateSource
    {
        Unknown = 0,
        SelectedTargetChanged,
        RevertCalled,
        TargetConnection,
        CurrentPageChanged,
        VisibilityChanged,
        /// <summary>
        /// Every page is refreshed at once, as after the controller reloaded its parameters.
        /// </summary>
        FromAllPages
    }
}
