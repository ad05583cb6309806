namespace SyreLio.EtherCAT.Slave_XML
{
    /// <summary>
    /// Ordered like FmmuType for the shared members Outputs and Inputs, both zero and one; MBoxIn
    /// and MBoxOut occupy two and three.
    /// </summary>
    public enum SmType
    {
        /// <summary>
        /// Outputs
        /// </summary>
        Outputs = 0,
        /// <summary>
        /// Inputs
        /// </summary>
        Inputs,
        /// <summary>
        /// Mail box in
        /// </summary>
        MBoxIn,
        /// <summary>
        /// Mail box out
        /// </summary>
        MBoxOut,
        /// <summary>
        /// None
        /// </summary>
        None
    }
}
