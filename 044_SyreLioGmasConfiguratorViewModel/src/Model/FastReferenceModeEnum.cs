namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    /// <summary>
    /// The value of the FAST_REFERENCE_MODE parameter: the reference is an axis's position (and
    /// velocity where supported), or the FAST_REFERENCE value is used as the user gave it.
    /// </summary>
    public enum FastReferenceModeEnum
    {
        Position = 0,
        AsIs = 1
    }
}
