namespace SyreLio.Core.Base.Errors
{
	public enum ErrorSource
	{
		//Must be increased same as ClassID
		Communication = 0,
		/// <summary>
		/// Values are 1000 apart; new sources keep that step.
		/// </summary>
		Core = 1000,
		ApplicationStudio = 2000,
		Controls = 3000,
		Tuner = 4000
	}
}
