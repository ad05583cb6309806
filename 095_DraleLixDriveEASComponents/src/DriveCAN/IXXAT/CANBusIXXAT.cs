namespace DraleLix.Drive.EASComponents.DriveCAN.IXXAT
{
    /// <summary>
    /// A bus that transmits nothing and always reports success, and never receives a frame. The
    /// constructor ignores the node info it is given.
    /// </summary>
    internal class CANBusIXXAT : CANBus
    {
        #region Constructors
        public CANBusIXXAT(ICANNodeInfo canBusInfo)
        {
        }

        #endregion Constructors

        #region Methods

        public override bool VirtualTransmit(CANFrame cObj, out string errorText)
        {
            errorText = string.Empty;
            return true;
        }

        public override bool VirtualReceive(ref CANFrame cObj, int timeout)
        {
            return false;
        }

        public override string GetBusKey()
        {
            return "IXXAT";
        }

        #endregion Methods
    }
}
