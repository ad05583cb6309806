namespace SyreLio.GmasIEC61131Programming.Wrappers.Enums
{
    /// <summary>
    /// Numbers of the properties the project database keeps on a program (DBSrv.GetProperty and
    /// SetProperty with the program handle as object).
    /// </summary>
    public enum ProgramProperty : uint
    {
        /// <summary>"#TRUE#" or "#FALSE#"; an absent property leaves the choice to the caller.</summary>
        Enabled = 1,
        /// <summary>Set (non-empty) only on programs that define a structure.</summary>
        Structure = 2,
        /// <summary>The library path of a program that comes from a library, absent otherwise.</summary>
        LibraryName = 3
    }
}
