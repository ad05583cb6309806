/*
 * Holds the feedback page's sockets, sensor property groups and two drive settings, FF3 and the
 * home socket. Motor and load properties share the page's socket list. The velocity, position and
 * commutation sockets are looked up in that list by control-function flags. Changes to FF3 and
 * HomeSocket are announced through ParameterChanged with the parameter name and the new value.
 */
using System.Collections.ObjectModel;
using System.Collections.Generic;
using SyreLio.Core.WPF;
using System.Linq;
using SyreLio.Tuner.CurrentPageModel.Model;

namespace SyreLio.Tuner.Model.Feedback
{
    public class FeedbackPageModel : ValidationViewModelBase
    {
        public const string FF3_PROP = "FF3";

        public event ParameterChangedEventHandler ParameterChanged;

        private void OnParameterChanged(string paramName, object value)
        {
            if (ParameterChanged != null)
                ParameterChanged(paramName, value);
        }

        public FeedbackPageModel()
        {
            ControlsFunctionsList = new ObservableCollection<FunctionToSocket>();
            Sockets = new List<Socket>();
            SensorGenericModel = new SensorGenericModel();
            MotorProperties = new MotorSensorProperties();
            // Both property groups receive this same list instance; assigning a new list to
            // Sockets later does not update them.
            MotorProperties.AllSockets = Sockets;
            LoadProperties = new LoadSensorProperties();
            LoadProperties.AllSockets = Sockets;
        }

        public SensorGenericModel SensorGenericModel { get; set; }

        public ObservableCollection<FunctionToSocket> ControlsFunctionsList { get; set; }
        public List<Socket> Sockets { get; set; }

        public Socket VelocitySocket
        {
            // Returns the first socket in list order that carries the flag, or null when none
            // does.
            get { return Sockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Velocity) != 0); }
        }

        public Socket PositionSocket
        {
            get { return Sockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Position) != 0); }
        }

        public Socket CommutationSocket
        {
            get { return Sockets.FirstOrDefault(s => (s.ControlFunctions & ControlFunctionEnum.Commutation) != 0); }
        }

        public MotorSensorProperties MotorProperties { get; set; }
        public LoadSensorProperties LoadProperties { get; set; }

        private float ff3;

        [Validation.VelocityPositionRatio]
        public float FF3
        {
            get { return ff3; }
            set
            {
                // ParameterChanged fires only on a real change, but PropertyChanged fires on every
                // set, so bindings are notified even when the value is the same.
                if (ff3 != value)
                {
                    ff3 = value;
                    OnParameterChanged("FF[3]", ff3);
                }
                base.OnPropertyChanged(FF3_PROP);
            }
        }


        private SocketEnum _homeSocket;

        public SocketEnum HomeSocket
        {
            get { return _homeSocket; }
            set
            {
                if (_homeSocket != value)
                {
                    _homeSocket = value;
                    // The parameter receives the enum's integer value.
                    OnParameterChanged("CA[110]", (int)_homeSocket);
                    OnPropertyChanged("HomeSocket");
                }
            }
        }
    }
}
