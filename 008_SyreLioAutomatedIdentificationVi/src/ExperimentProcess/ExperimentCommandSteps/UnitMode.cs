namespace SyreLio.AutomatedIdentification.ViewModel.ExperimentProcess.ExperimentCommandSteps
{
    /// <summary>
    /// The drive's unit mode (UM) the experiment steps put it in before it moves.
    /// </summary>
    public static class UnitMode
    {
        public const int Monitor = 5;
    }
}
