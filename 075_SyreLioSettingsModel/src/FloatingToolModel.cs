using System;
using System.ComponentModel;
using System.Xml.Serialization;

namespace SyreLio.Settings.Model
{
  [Serializable]
  public class FloatingToolModel : INotifyPropertyChanged
  {
    #region Public Properties

    [XmlAttribute]
    public string ID
    {
      get { return _id; }
      set { _id = value; }
    }


    [XmlAttribute]
    public System.Windows.WindowState WindowState
    {
      get { return _windowState; }
      set
      {
        _windowState = value;
        // Keeps the size from the moment of maximizing, so the percent getters go on reporting
        // that size instead of the maximized one.
        if (_windowState == System.Windows.WindowState.Maximized)
        {
          _lastNormalHeight = ActualHeight;
          _lastNormalWidth = ActualWidth;
        }
      }
    }

    [XmlAttribute]
    public double WidthPercent
    {
      //Inverse property with different name to store percentage value in xml and save actual width in code
      get
      {
        double width = ActualWidth;
        // The stored size stays 0 until a switch to Maximized, or a percent set while maximized, has been seen.
        if (WindowState == System.Windows.WindowState.Maximized)
        {
          width = _lastNormalWidth;
        }
        // Share of the whole virtual screen: 960 wide on a 1920-wide virtual screen gives 50.
        return width * 100 / System.Windows.SystemParameters.VirtualScreenWidth;
      }
      // Converts back to pixels: 25 on a 1920-wide virtual screen gives 480.
      set
      {
        ActualWidth = value * System.Windows.SystemParameters.VirtualScreenWidth / 100;
        if (_windowState == System.Windows.WindowState.Maximized)
        {
          _lastNormalWidth = ActualWidth;
        }
      }
    }

    [XmlAttribute]
    public double HeightPercent
    {
      //Inverse property with different name to store percentage value in xml and save actual height in code
      get
      {
        double height = ActualHeight;
        if (WindowState == System.Windows.WindowState.Maximized)
        {

          height = _lastNormalHeight;
        }
        return height * 100 / System.Windows.SystemParameters.VirtualScreenHeight;
      }
      set
      {
        ActualHeight = value * System.Windows.SystemParameters.VirtualScreenHeight / 100;
        if (_windowState == System.Windows.WindowState.Maximized)
        {
          _lastNormalHeight = ActualHeight;
        }
      }
    }

    [XmlAttribute]
    public double LeftPercent
    {
      //Inverse property with different name to store percentage value in xml and save actual left position in code
      get { return Left * 100 / System.Windows.SystemParameters.VirtualScreenWidth; }
      set { Left = value * System.Windows.SystemParameters.VirtualScreenWidth / 100; }
    }

    [XmlAttribute]
    public double TopPercent
    {
      //Inverse property with different name to store percentage value in xml and save actual top position in code
      get { return Top * 100 / System.Windows.SystemParameters.VirtualScreenHeight; }
      set { Top = value * System.Windows.SystemParameters.VirtualScreenHeight / 100; }
    }


    [XmlIgnore]
    public double ActualWidth
    {
      get { return _actualWidth; }
      set
      {
        // Size setters notify only on change, while Left and Top notify on every assignment.
        if (_actualWidth != value)
        {
          _actualWidth = value;
          OnPropertyChanged("ActualWidth");
        }
      }
    }

    [XmlIgnore]
    public double ActualHeight
    {
      get { return _actualHeight; }
      set
      {
        if (_actualHeight != value)
        {
          _actualHeight = value;
          OnPropertyChanged("ActualHeight");
        }
      }
    }

    [XmlIgnore]
    public double Left
    {
      get { return _left; }
      set
      {
        _left = value;
        OnPropertyChanged("Left");
      }
    }
    [XmlIgnore]
    public double Top
    {
      get { return _top; }
      set
      {
        _top = value;
        OnPropertyChanged("Top");
      }
    }




    #endregion

    #region Constructor
    public FloatingToolModel(string id)
    {
      _id = id;
    }

    private FloatingToolModel()
    {

    }
    #endregion

    /// <summary>
    /// Pixel values are copied, not percentages. WindowState is assigned last, so a Maximized copy
    /// records the copied size as its last normal size. Subscribers are not carried over.
    /// </summary>
    public FloatingToolModel GetCopy()
    {
      return new FloatingToolModel()
      {
        ActualHeight = ActualHeight,
        ActualWidth = ActualWidth,
        ID = ID,
        Left = Left,
        Top = Top,
        WindowState = WindowState
      };
    }

    #region fields
    private string _id;
    private double _lastNormalWidth = 0;
    private double _lastNormalHeight = 0;
    private System.Windows.WindowState _windowState;
    private double _actualWidth;
    private double _actualHeight;
    private double _left;
    private double _top;
    #endregion

    #region INotifyPropertyChanged Members


    public event PropertyChangedEventHandler PropertyChanged;
    #endregion
    protected void OnPropertyChanged(string name)
    {
      // The local copy keeps the handler from turning null between the check and the call.
      PropertyChangedEventHandler handler = PropertyChanged;
      if (handler != null)
      {
        handler(this, new PropertyChangedEventArgs(name));
      }
    }
  }
}
