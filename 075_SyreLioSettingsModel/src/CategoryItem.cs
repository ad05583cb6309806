/*
 * A category with an id fixed by the constructor and kept out of XML, plus two XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
  [Serializable]
  public class CategoryItem
  {
    [XmlIgnore] public string ID { get; private set; }
    [XmlAttribute] public string Description { get; set; }
    [XmlAttribute] public string DisplayName { get; set; }

    public CategoryItem(string id)
    {
      ID = id;
    }
  }
}
