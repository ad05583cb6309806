/// <summary>
/// Lists five verification conditions covering axes, GMAS IEC runtime, recording and GEXE.
/// </summary>
public enum VerificationStates
{
    AxesMotorIsOff,
    GMASIECRuntimeIsNotRunning,
    AxesClearErrorState,
    GmasIsNotRecording,
    NoGEXERunning,
}
