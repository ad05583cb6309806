namespace SyreLio.GmasConfigurator.ViewModel.Model
{
    /// <summary>
    /// The lower 16 bits of FAST_REFERENCE: which value of the referenced axis or group is taken.
    /// An axis offers 1, 2 and 4, a group (path) 3 and 4.
    /// </summary>
    public enum FastReferenceParameterEnum
    {
        NoSet = 0,
        TargetPosition = 1,
        ActualPosition = 2,
        PositionAlongPath = 3,
        Velocity = 4
    }
}
