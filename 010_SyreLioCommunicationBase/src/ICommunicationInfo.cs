using System;
using DraleLix.Drive.EASComponents;
namespace SyreLio.Communication.Base
{
	/// <summary>
	/// Communication information
	/// </summary>
	public interface ICommunicationInfo : IComparable
	{
		/// <summary>
		/// Gets Type of commeneication
		/// </summary>
		SenderTypes Type { get; } 

		/// <summary>
		/// Device name
		/// </summary>
		string DeviceName { get; }

		/// <summary>
		/// Serial interface info
		/// </summary>
		ISerialBaseInfo SerialInfo { get; }

		/// <summary>
		/// IP interface info
		/// </summary>
		IIPBaseInfo IpInfo { get; }

        /// <summary>
        /// Converts the current state of the object to representive string.
        /// </summary>
        /// <returns>A new stirng.</returns>
        string ToXMLString();


        /// <summary>
        /// Gets the string that describes the object relevent to the current
        /// communication type.
        /// </summary>
        string InfoToString();

        /// <summary>
        /// Represents the last error ocurrred.
        /// </summary>
        string LastError { get; }

        /// <summary>
        /// These three tests each answer for one transport.
        /// </summary>
        bool IsUSBCommunication();

        bool IsRS232Communication();

        bool IsUDPCommunication();

    }
}
