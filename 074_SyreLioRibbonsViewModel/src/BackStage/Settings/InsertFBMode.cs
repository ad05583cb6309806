namespace SyreLio.Ribbons.ViewModel.BackStage.Settings {
    /// <summary>
    /// Describes User Options
    /// </summary>
    public enum InsertFBMode {
        /// <summary>
        /// Explicit values fix each option's numeric value independent of declaration order.
        /// </summary>
        AutoDeclareInstance = 0,
        PromptInstance = 1,
        WithoutInstance = 2

    }
}
