using System.Collections.Generic;

namespace SyreLio.GmasIEC61131Programming.Model
{
    #region Class ProgramsCatalog
    /// <summary>
    /// A class that presents programs list in a tree catalog
    /// </summary>
    public class ProgramsCatalog : List<string>
    {
    }
    #endregion
}
