namespace SyreLio.Tuner.Command
{
    /// <summary>
    /// The values of the drive's motor command, MO.
    /// </summary>
    public enum MotorCommand
    {
        MotorOff = 0,
        MotorOn = 1
    }

    /// <summary>
    /// Whether CommandUtils.SendMotorCommand reads MO back after switching the motor off, to make
    /// sure it is off.
    /// </summary>
    public enum MotorSafetyVerification
    {
        VerifyMotorOff,
        DoNotVerifyMotorOff
    }
}
