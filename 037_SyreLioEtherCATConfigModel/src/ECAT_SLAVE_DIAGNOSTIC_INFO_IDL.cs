namespace SyreLio.EtherCATConfig.Model
{
    /// <summary>
    /// The ECAT_Slave_Identity_IDL structure identifies the Vendor ID, Product Code, Revision
    ///  Number, and Serial Number of a slave.
    /// </summary>
    internal struct _ECAT_SLAVE_IDENTITY_IDL
    {
        int dwVendorId;
        int dwProductCode;
        int dwRevisionNo;
        int dwSerialNo;
    }

    /// <summary>
    /// The field order is the native layout, so the private Identity field must stay in place even
    /// though it is unused here.
    /// </summary>
    public struct ECAT_SLAVE_DIAGNOSTIC_INFO_IDL
    {
        public int dwDiagState;
        _ECAT_SLAVE_IDENTITY_IDL Identity;
        public byte byRXErrorsPort0;     // Port 0 RX Error
        public byte byInvalidFramesPort0;   // Port 0  Invalid Frame
        public byte byLostLinkErrorsPort0;     // Port 0 Lost Link Error
        public byte byRXErrorsPort1;     // Port 1 RX Error
        public byte byInvalidFramesPort1;   // Port 1 Invalid Frame
        public byte byLostLinkErrorsPort1;     // Port 1 Lost Link Error
        public byte byRXErrorsPort2;     // Port 2 RX Error
        public byte byInvalidFramesPort2;   // Port 2 Invalid Frame
        public byte byLostLinkErrorsPort2;     // Port 2 Lost Link Error
        public byte byRXErrorsPort3;     // Port 3 RX Error
        public byte byInvalidFramesPort3;   // Port 3 Invalid Frame
        public byte byLostLinkErrorsPort3;     // Port 3 Lost Link Error
        public byte byForwardedRXErrorsPort0;   // Port 0 Forwarded RX Error
        public byte byForwardedRXErrorsPort1;   // Port 1 Forwarded RX Error
        public byte byForwardedRXErrorsPort2;   // Port 2 Forwarded RX Error
        public byte byForwardedRXErrorsPort3;   // Port 3 Forwarded RX Error
        public byte byProcessingUnitErrors;     // Slave's Processing Unit Error
        public byte byPDIErrors;    // Slave's PDI Error
        unsafe fixed byte Reserved[2];
    }
}
