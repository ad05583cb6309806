/*
 * Gathers the project's enumerated types into an ordered dictionary keyed by type name. It gets
 * the type count and ids, reads each type's name and flag, and fetches the value text for types
 * that pass the flag test. It returns null for a null project or a project with no types.
 */
using System.Collections.Specialized;
using System.Runtime.InteropServices;
using SyreLio.GmasIEC61131Programming.Wrappers;
using K5 = SyreLio.GmasIEC61131Programming.Wrappers.K5;

namespace SyreLio.GmasIEC61131Programming.Model
{
  public static class EnumUtil
  {
    #region GetEnums

    public static OrderedDictionary GetEnums(this ProjectModel project)
    {
      #region Validation

      if (project == null)
        return null;

      #endregion

      #region Body

      uint nbTypes = K5.DBSrv.GetNbType(project.DatabaseClient, project.DatabaseProject);
      if (nbTypes == 0)
        return null;
      OrderedDictionary lst = new OrderedDictionary();
      uint[] arrTypes = new uint[nbTypes];
      K5.DBSrv.GetTypes(project.DatabaseClient, project.DatabaseProject, arrTypes);
      for (uint t = 0; t < nbTypes; t++)
      {
        uint pFlag = 0;
        string pName = Marshal.PtrToStringAnsi(K5.DBSrv.GetTypeDesc(project.DatabaseClient, project.DatabaseProject, arrTypes[t], ref pFlag));
        if (string.IsNullOrEmpty(pName))
          continue;
        // Only types whose flag has the 256 bit set are kept: for example, flag 257 passes and
        // flag 255 is skipped.
        if ((pFlag & 256u) != 256u)
          continue;
        string en = Marshal.PtrToStringAnsi(K5.DBSrv.GetEnumTypeValues(project.DatabaseClient, project.DatabaseProject, arrTypes[t]));
        // OrderedDictionary.Add throws on a duplicate key, so two types with the same name end the
        // whole call.
        lst.Add(pName, new EnumItem(pName, arrTypes[t], en));
      }
      return lst;

      #endregion
    }

    #endregion
  }
}
