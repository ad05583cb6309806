/*
 * Pairs a parameter value with its personality parameter definition and an index, and builds a
 * dotted lookup key from the value's resource, parameter name and index. A small event-args type
 * carries one such spec when a data parameter changes.
 */
using DraleLix.GMAS.MMCLibDotNET.Personality;


namespace SyreLio.Tools.Model.GmasParameterExplorer
{
  public class GmasParameterSpec
  {
    public GmasParameterSpec(GmasParameterValue gmasParameterValue, MaestroParameter gmasParameter, int index = 0)
    {
      GmasParameterValue = gmasParameterValue;
      GmasParameter = gmasParameter;
      Index = index;
    }

    public MaestroParameter GmasParameter { get; private set; }
    public GmasParameterValue GmasParameterValue { get; private set; }
    public int Index { get; private set; }

    public string Key
    {
      get { return GenerateKey(GmasParameterValue.Resource, GmasParameterValue.ParameterName, Index); }
    }

    public static string GenerateKey(string resource, string parameterName, int index = 0)
    {
      // An index of 0 or below adds no suffix. For example, resource "A", name "B" and index 0
      // give "A.B", while index 3 gives "A.B[3]". Every index at or below zero therefore maps to
      // the same key.
      if (index <= 0)
      {
        return resource + '.' + parameterName;
      }

      return resource + '.' + parameterName + '[' + index + ']';
    }
  }

  public class DataParameterChangedEvent : System.EventArgs
  {
    public DataParameterChangedEvent(GmasParameterSpec changedPatameter)
    {
     ChangedPatameter=changedPatameter;
    }
    public GmasParameterSpec ChangedPatameter { get; private set; }
  }
}
