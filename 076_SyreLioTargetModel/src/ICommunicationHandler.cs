using System;
using SyreLio.Communication.Base;
namespace SyreLio.Target.Model
{	
	/// <summary>
	/// Interface of an object that encapsulates how TargetModel communicates with target drive. (TCP, Serial, USB, P2P, DMS... )
	/// </summary>
    public interface ICommunicationHandler
    {
		/// <summary>
		/// Object <see cref="SyreLio.Communication.Base.ICommunication" /> that actually communicates with target.
		/// </summary>
        ICommunication Communication { get; set; }
		
		/// <summary>
		/// ICommunicationHandler object needs to know when target is connected or disconnected.
		/// </summary>
        event CommunicationEventHandler<CommunicationEventArgs> CommunicationEvent;
		
		/// <summary>
		/// ICommunicationHandler object needs to know when target is not connected or not disconnected after preset time.
		/// </summary>
        event CommunicationFailEventHandler<CommunicationFailEventArgs> CommunicationFailEvent;
		
		/// <summary>
		/// ICommunicationHandler object has a collaborator that implements <see cref="SyreLio.Communication.Base.ICommunicationInfo"/> interface.
		/// </summary>
		ICommunicationInfo CommunicationInfo { get;set;}
		
		/// <summary>
		/// ICommunicationHandler object connecting to the target.
		/// </summary>
        bool Connect();
		
		/// <summary>
		/// ICommunicationHandler object disconnecting from the target.
		/// </summary>
        void Disconnect();

		/// <summary>
		/// Target is connected or not.
		/// </summary>
        bool Connected { get; }

        /// <summary>
        /// Flags for whether connect and disconnect are routed through a gateway.
        /// </summary>
        bool ConnectWithGateway { get; set; }
        bool DisconnectWithGateway { get; set; }
        /// <summary>
        /// Lets outside code raise CommunicationEvent, which C# otherwise allows only inside the
        /// declaring class.
        /// </summary>
        void InvokeCommunicationEvent(CommunicationEventArgs args);
    }
}
