namespace SyreLio.Communication.Base
{
	public interface IConnectable : ICommutable
	{
		/// <summary>
		/// Returns whether the connection was made; Connected reports the state afterwards.
		/// </summary>
		bool Connect();

		void Disconnect();

		bool Connected { get; }
		
		/// <summary>
		/// Event handling communication events
		/// </summary>
		event CommunicationEventHandler<CommunicationEventArgs> CommunicationEvent;
	}
}
