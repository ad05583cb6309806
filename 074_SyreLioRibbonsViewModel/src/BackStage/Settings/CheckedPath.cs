namespace SyreLio.Ribbons.ViewModel.BackStage.Settings {
    /// <summary>
    /// Event handler for CheckedPathChanged event
    /// </summary>
    /// <param name="value">New value of CheckedPath</param>
    public delegate void CheckedPathEvent(bool value);
}
