namespace DraleLix.Drive.EASComponents
{
    using System.Diagnostics.CodeAnalysis;

    /// <summary>
    /// Represents USB communication between the EAS to the Drive.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "serialPort is disposed in base class DriveSerialCommunication.")]
    public class DriveUSBCommunication : DriveSerialCommunication
    {
        #region Public Methods

        /// <summary>
        /// Initializes the communication with the given settings.
        /// </summary>
        /// <param name="comInfo">The communication information.</param>
        /// <returns>True if comInfo is valid. False otherwise.</returns>
        public override bool InitCommunication(IDriveCommunicationInfo comInfo)
        {
            // The info is stored before validation, so it is kept even when false is returned.
            this.CommunicationInfo = comInfo;

            ////Check if the information is valid for USB communication.
            if (!this.CommunicationInfo.IsValidForUSBConnection())
            {
                // Nothing is opened here in either case; the result only reports whether the
                // settings suit USB.
                return false;
            }

            return true;
        }

        #endregion
    }
}
