using System.Collections.Generic;

namespace SyreLio.GmasIEC61131Programming.Model
{
    #region Class ProgramsOrder
    /// <summary>
    /// A class that presents programs order in a tree
    /// </summary>
    public class ProgramsOrder : List<ProgramModel>
    {
    }
    #endregion
}
