using DraleLix.GMAS.MMCLibDotNET.Recording;

namespace SyreLio.Target.Model.ErrorHandling
{
	/// <summary>
    /// This class used in an error message when receiving response to GetStatus (maestro 0x13) method. This class holds any relevant information.
    /// </summary>
    public class GmasStatus
    {
	    /// <summary>
	    /// Set from the recording step reported in the GetStatus response; null until a caller
	    /// assigns it.
	    /// </summary>
	    public MaestroRecordStep RecordingIsRunning { get; set; }

	    public GmasStatus()
	    {
		}
    }
}
