namespace SyreLio.AutomatedIdentification.ViewModel.Enums
{
    /// <summary>
    /// The drive's motion state as "MS" reports it.
    /// </summary>
    public enum MoveState
    {
        NotMove = 0,
        Stand = 1,
        Canceled = 3
    }
}
