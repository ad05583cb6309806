namespace SyreLio.Target.Model.ErrorHandling
{
    /// <summary>
    /// The limit register is a class that holds whether or not the MCBF limits a raised
    /// </summary>
    public class McsLimitRegister
    {
        /// <summary>
        /// The minimum limit exception
        /// </summary>
        public bool IsLowException;

        /// <summary>
        /// The maximum limit exception
        /// </summary>
        public bool IsHighException;

        /// <summary>
        /// The constructor.
        /// </summary>
        /// <param name="isLowException">The minimum limit exception</param>
        /// <param name="isHighException">The maximum limit exception</param>
        public McsLimitRegister(bool isLowException, bool isHighException)
        {
            // Low and high flags are kept separately, so both can be true together; neither one
            // implies the other.
            IsLowException = isLowException;
            IsHighException = isHighException;
        }
    }
}
