/*
 * Stores GraphicModel items in a serializable dictionary keyed by the upper-cased graphic name, so
 * name lookups, adds and removes ignore case. Lookup by numeric GraphicID scans the stored values
 * instead.
 */
using System.Linq;
using SyreLio.GmasIEC61131Programming.Helper.XML;

namespace SyreLio.GmasIEC61131Programming.Model
{
  public class Graphics : SerializableDictionary<string, GraphicModel>
  {
    public GraphicModel this[uint id]
    {
      get
      {
        // A linear scan that returns the first graphic with this id, or null if none has it.
        return (from graphicModel in Values where graphicModel.GraphicID == id select graphicModel).FirstOrDefault();
      }
    }

    public bool Contains(GraphicModel graphicModel)
    {
      #region Validation

      if (graphicModel == null)
        return false;

      #endregion

      // Add stores keys upper-cased, so the name is converted the same way before the lookup.
      return ContainsKey(graphicModel.Name.ToUpper());
    }

    public bool Contains(string graphicName)
    {
      #region Validation

      if (string.IsNullOrEmpty(graphicName))
        return false;

      #endregion

      return ContainsKey(graphicName.ToUpper());
    }

    public GraphicModel Get(string graphicName)
    {
      #region Validation

      if (Contains(graphicName) == false)
        return null;

      #endregion

      // The string argument selects the inherited string indexer, not the uint indexer above.
      return this[graphicName.ToUpper()];
    }

    public void Add(GraphicModel graphicModel)
    {
      #region Validation

      if (graphicModel == null)
        return;
      // A graphic whose upper-cased name is already present is ignored, not replaced.
      if (Contains(graphicModel))
        return;

      #endregion

      Add(graphicModel.Name.ToUpper(), graphicModel);
    }

    public void Remove(GraphicModel graphicModel)
    {
      #region Validation

      if (graphicModel == null)
        return;
      if (Contains(graphicModel) == false)
        return;

      #endregion

      Remove(graphicModel.Name.ToUpper());
    }
  }
}
