namespace SyreLio.ErrorMapping.Model.Editing
{
    /// <summary>
    /// The two values of the table that are locked; the others are derived from them.
    /// </summary>
    public enum LockErrTblEnum
    {
        NumberOfPoints,
        StartPosition,
        Interval,
        EndPosition
    }

    /// <summary>
    /// Drive array that holds the mapped points; sent to the drive as its integer value (PC[3]).
    /// </summary>
    public enum ArrayMappedEnum
    {
        NT,
        ET
    }

    /// <summary>
    /// The six GMAS compensation tables; the value is the table's slot in the collection.
    /// </summary>
    public enum TableGmasIndex
    {
        A,
        B,
        C,
        D,
        E,
        F
    }

    /// <summary>
    /// Number of dimensions of a GMAS compensation table.
    /// </summary>
    public enum DimensionEnum
    {
        D1,
        D2,
        D3
    }

    /// <summary>
    /// Enable state of all the GMAS tables together: all enabled, none, or some.
    /// </summary>
    public enum GmasEnableEnum
    {
        NoState,
        ActivateAll,
        DeactivateAll
    }
}
