using System;
using SyreLio.Core.Base;

namespace SyreLio.Communication.Base
{
    /// <summary>
    /// Interface represent Gallerex Communication layer.
    /// The class that implements this interface must provide the functionality 
    /// of intercations with devices.
    /// </summary>
    public interface ICommunication : IDisposable
    {
		/// <summary>
		/// Gets com info
		/// </summary>
		/// <returns></returns>
		ICommunicationInfo GetInfo();

		/// <summary>
		/// Send command
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="response"></param>
		void SendCommand(string cmd, out string response, Int32 timeout);

        /// <summary>
        /// Send command and check the returning values: response and error.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
		bool SendCommandCheckErr(string cmd, out string response, out string error, Int32 timeout = 1000);

		/// <summary>
		/// Send command and check the returning values: response and error. no hex conversion
		/// </summary>
		/// <param name="cmd"></param>
		/// <param name="response"></param>
		bool SendCommandCheckErrNoHEXConversion(string cmd, out string response, out string error, Int32 timeout = 1000);

        /// <summary>
        /// Send command and check the returning values: response and error.
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="response"></param>
		bool SendNativeCommandCheckErr(string cmd, out string response, out string error, Int32 timeout);

        /// <summary>
        /// Verify online is set
        /// </summary>
        /// <returns></returns>
        bool IsOnline();
	
		/// <summary>
		/// Gets Name of device.
		/// </summary>
		/// <returns></returns>
		string GetDeviceName();

        /// <summary>
        /// Event handling communication events
        /// </summary>
        event CommunicationEventHandler<CommunicationEventArgs> CommunicationEvent;

        /// <summary>
        /// Event handling communication failures
        /// </summary>
        event CommunicationFailEventHandler<CommunicationFailEventArgs> CommunicationFailEvent;
    }
}
