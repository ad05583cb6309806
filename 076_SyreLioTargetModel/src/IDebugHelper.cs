using System.Security.Authentication;
namespace SyreLio.Target.Model
{
	/// <summary>
	/// Interface of an object that TargetModel uses for tracing communication with target drive.
	/// </summary>
	public interface IDebugHelper
    {
	
		/// <summary>
		/// Element that indicates if tracing helper is recording in new session.
		/// </summary> 
		bool DebugSession_NeedReopen { get; set; }
		
		/// <summary>
		/// Source of debug session.
		/// </summary>
		string DebugSession_Source { get; set; }
		
		/// <summary>
		/// Write lines of text to trace listeners if condition is triggered to trace debug session.
		/// </summary>
		/// <param name="condition">Condition to qualify if debug session for drive message should be traced.</param>
		/// <param name="message">A message to write to trace listeners.</param>
		void DebugTrace(bool condition, string message);
		
		/// <summary>
		/// Write lines of text to trace listeners always to trace debug session.
		/// </summary>
		/// <param name="message">A message to write to trace listeners.</param>
		void DebugTrace(string message);
		
		/// <summary>
		/// Write lines of text to trace listeners if condition is triggered to trace debug session.
		/// </summary>
		/// <param name="condition">Condition to qualify.</param>
		/// <param name="message">A message to write to trace listeners.</param>
		void Trace(bool condition, string message);
		
		/// <summary>
		/// Write lines of text to trace listeners always.
		/// </summary>
		/// <param name="message">A message to write to trace listeners.</param>
		void Trace(string message);
    }        	
}
