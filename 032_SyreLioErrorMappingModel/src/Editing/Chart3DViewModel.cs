using System.ComponentModel;

namespace SyreLio.ErrorMapping.Model.Editing
{
    /// <summary>
    /// What the 3D chart of a GMAS table shows about its axes: the name of each one. A null
    /// name leaves the chart's own default title.
    /// </summary>
    public class Chart3DViewModel : INotifyPropertyChanged
    {
        private string _axisNameX;
        private string _axisNameY;
        private string _axisNameZ;

        public event PropertyChangedEventHandler PropertyChanged;

        public string AxisNameX
        {
            get { return _axisNameX; }
            set { if (_axisNameX != value) { _axisNameX = value; OnPropertyChanged("AxisNameX"); } }
        }

        public string AxisNameY
        {
            get { return _axisNameY; }
            set { if (_axisNameY != value) { _axisNameY = value; OnPropertyChanged("AxisNameY"); } }
        }

        public string AxisNameZ
        {
            get { return _axisNameZ; }
            set { if (_axisNameZ != value) { _axisNameZ = value; OnPropertyChanged("AxisNameZ"); } }
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
