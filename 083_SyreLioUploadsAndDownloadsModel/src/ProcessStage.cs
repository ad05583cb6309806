namespace SyreLio.UploadsAndDownloads.Model
{
	/// <summary>
	/// State machine is used to track the steps of the process.
	/// When process finishes with success or failure, a final state is
	/// set (Failed_Warning is a special kind of failure)
	/// </summary>
	public enum ProcessStage
	{
        /// <summary>
        /// Idle comes before Running; Failed and Failed_Warning are final states.
        /// </summary>
        Idle,
        Running,
        Failed,
        Failed_Warning
	}
}
