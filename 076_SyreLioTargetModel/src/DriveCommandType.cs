/// <summary>
/// The kind of value a drive command carries: integer, floating point or bit field.
/// </summary>
public enum DriveCommandType
{
    Integer,
    Float,
    BitField
}
