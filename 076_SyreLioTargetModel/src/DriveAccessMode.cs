/// <summary>
/// Whether a drive value may be read, written, or both.
/// </summary>
public enum DriveAccessMode
{
    ReadOnly,
    WriteOnly,
    ReadWrite
}
