namespace SyreLio.GmasIEC61131Programming.Wrappers.K5
{
    /// <summary>
    /// Bits of the dwFlags of a database variable (DBSrv.CreateVar, GetVarDesc); they are the
    /// Input and Output values of ProgramParameterAttribute.
    /// </summary>
    public enum FlagsIecVar : uint
    {
        FLAG_INPUT_PARAMETER = 0x00000008,
        FLAG_OUTPUT_PARAMETER = 0x00000010
    }
}
