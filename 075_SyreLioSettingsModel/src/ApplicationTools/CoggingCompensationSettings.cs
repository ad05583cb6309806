/*
 * Holds a single XML-attribute flag, AutoSave, and raises PropertyChanged only when its value
 * really changes. ResetToFactoryDefaults goes through the setter, so listeners hear the reset.
 * Clone returns a shallow copy.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model.ApplicationTools
{
  public class CoggingCompensationSettings : ICloneable, INotifyPropertyChanged
  {
    
    public event PropertyChangedEventHandler PropertyChanged;

    #region Public properties

    [XmlAttribute] public bool AutoSave
    {
      get { return _autoSave; }
      set
      {
        if (_autoSave != value)
        {
          _autoSave = value;
          OnPropertyChanged("AutoSave");
        }
      }
    }

    #endregion

    public object Clone()
    {
      // MemberwiseClone also copies the PropertyChanged delegate, so the clone notifies the same
      // subscribers as the original.
      return MemberwiseClone();
    }

    public void ResetToFactoryDefaults()
    {
      AutoSave = false;
    }

    private bool _autoSave;

    private void OnPropertyChanged(string propertyName)
    {
      if (PropertyChanged != null)
        PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}
