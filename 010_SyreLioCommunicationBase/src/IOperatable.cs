using System;

namespace SyreLio.Communication.Base
{
	/// <summary>
	///Delegate for an operation Callback type.
	/// </summary>
	public delegate void SingleAxisFuctionalityCallback(ISingleAxisFunctionalityParams data);

	/// <summary>
	/// Interface for Operatable downloads or uploads 
	/// </summary>
	public interface IOperatable
	{
		/// <summary>
		/// Start returns whether the operation began; IsStarted tells a running one from a new one,
		/// and each event hands the current params to the handler.
		/// </summary>
		void Cancel();

		bool Start();

		bool IsStarted();

		event SingleAxisFuctionalityCallback onStart;

		event SingleAxisFuctionalityCallback onFinish;

		event SingleAxisFuctionalityCallback onFailed;

		event SingleAxisFuctionalityCallback onProgress;
	}
}
