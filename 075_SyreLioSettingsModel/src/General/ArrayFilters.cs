/*
 * Describes an index range for a named array, plus the DontUploadNothong flag, all stored as XML
 * attributes. Every assignment to FirstIndex or LastIndex raises PropertyChanged and then that
 * index's own event, even when the value is unchanged. The full constructor chains to the
 * parameterless one and then assigns through the setters. No handler can be attached yet at that
 * point, so those assignments notify nobody.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.General
{
  [Serializable]
  public class ArrayFilters : INotifyPropertyChanged ,ICloneable
  {
    #region events

    public event EventHandler FirstIndexChanged;
    public void OnFirstIndexChanged()
    {
      EventHandler handler = FirstIndexChanged;
      if (handler != null)
      {
        // The index events pass null as their event args, so handlers must not read them.
        handler(this, null);
      }
    }

    public event EventHandler LastIndexChanged;

    public void OnLastIndexChanged()
    {
      EventHandler handler = LastIndexChanged;
      if (handler != null)
      {
        handler(this, null);
      }
    }
    #endregion

    #region properties
    [XmlAttribute]
    public string ArrayName { get; set; }

    [XmlAttribute]
    public bool DontUploadNothong { get; set; }

    [XmlAttribute]
    public int FirstIndex
    {
      get
      {
        return _firstIndex;
      }
      set
      {
        _firstIndex = value;
        OnPropertyChanged("FirstIndex");
        OnFirstIndexChanged();
      }
    }

    [XmlAttribute]
    public int LastIndex
    {
      get
      {
        return _lastIndex;
      }
      set
      {
        _lastIndex = value;
        OnPropertyChanged("LastIndex");
        OnLastIndexChanged();
      }
    }
    #endregion

    #region Constructor
    public ArrayFilters(string arrayName, bool dontUploadNothong, int firstIndex, int lastIndex):this()
    {
      ArrayName = arrayName;
      DontUploadNothong = dontUploadNothong;
      FirstIndex = firstIndex;
      LastIndex = lastIndex;
    }
    #endregion

    #region Default constructor uses for serialization

    public ArrayFilters() { }

    #endregion
    #region Fields
    /// <summary>
    /// A deserialized object keeps -1 and Int32.MaxValue when the XML omits these attributes,
    /// because the serializer builds it with the parameterless constructor.
    /// </summary>
    private int _firstIndex = -1;
    public int _lastIndex = Int32.MaxValue;
    #endregion

    #region INotifyPropertyChanged Members
    public event PropertyChangedEventHandler PropertyChanged;
    private void OnPropertyChanged(string name)
    {
      if (PropertyChanged != null)
      {
        PropertyChanged(this, new PropertyChangedEventArgs(name));
      }
    }
    #endregion
    #region ICloneable Members

    public object Clone()
    {
      // Copies the event delegates too, so the clone raises events to the original's subscribers.
      return MemberwiseClone();
    }

    #endregion
  }
}
