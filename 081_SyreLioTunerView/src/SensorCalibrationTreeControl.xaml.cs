/*
 * Hosts the sensor-calibration tree and loads its layout from XAML. It implements
 * INotifyPropertyChanged so that bindings on the control can listen for changes to named
 * properties.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.ComponentModel;

namespace SyreLio.Tuner.View
{
    /// <summary>
    /// Interaction logic for SensorCalibrationTreeControl.xaml
    /// </summary>
    public partial class SensorCalibrationTreeControl :
     UserControl, INotifyPropertyChanged
    {
        //------------------------------------------------------------------------
        public SensorCalibrationTreeControl()
        {
            InitializeComponent();
        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        private void UserControl_KeyDown(object sender, KeyEventArgs e)
        {

        }
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        public event PropertyChangedEventHandler PropertyChanged = null;
        //------------------------------------------------------------------------

        //------------------------------------------------------------------------
        private void OnPropertyChanged(string propName)
        {
            // The null check skips raising the event when nothing has subscribed, because invoking
            // a null delegate would throw. The event args carry the property name that listeners
            // match against their bindings.
            if (PropertyChanged != null)
                PropertyChanged(this,
                    new PropertyChangedEventArgs(propName));
        }
        //------------------------------------------------------------------------
    }
}
