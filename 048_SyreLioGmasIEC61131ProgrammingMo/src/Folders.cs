/*
 * An XML-serializable list of FolderModel items whose root element is named Folders.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace SyreLio.GmasIEC61131Programming.Model
{
  [XmlRoot("Folders")]
  public class Folders : List<FolderModel>
  {
    #region Construction

    public Folders()
    {
    }

    #endregion
  }
}
