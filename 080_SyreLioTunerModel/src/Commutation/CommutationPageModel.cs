using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using SyreLio.Core.Model;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.Feedback;

namespace SyreLio.Tuner.Model.Commutation
{
    /// <summary>
    /// What the commutation page shows: the auto phasing methods the axis allows and the chosen
    /// one, the method's parameter grid and the hold state (all kept in the tool's commutation
    /// data, where the auto phasing run reads them), the sensor readings and the motor's pole
    /// pairs and force commutation flag, which go to CA[19] and CA[16].
    /// </summary>
    public class CommutationPageModel : INotifyPropertyChanged
    {
        private readonly ObservableCollection<IPropItem> _ownParameters = new ObservableCollection<IPropItem>();
        private KeyValuePair<AutoPhasingID, string> _selectedAutoPhasingMethod;
        private bool _isHoldState;
        private bool _isAutoPhasingMethodsEnabled;
        private bool _isCurrentLevelEnabled;
        private bool _isDisplacementEnabled;
        private bool _isVelocityEnabled;
        private bool _isForceCommutationEnabled;
        private bool _forceCommutation;
        private double _positionFeeadback;
        private double _velocityFeedback;
        private double _commutationFeedback;
        private double _activeCurrent;
        private int _numberOfMotorPolePair;

        public event PropertyChangedEventHandler PropertyChanged;

        public event ParameterChangedEventHandler ParameterChanged;

        public TunerGenericModel GenericModel { get; set; }

        public TunerToolModel ToolModel { get; set; }

        public CommutationModel CommutationModel
        {
            get { return GenericModel != null ? GenericModel.CommutationModel : null; }
        }

        private CommutationDataModel Data
        {
            get { return GenericModel != null ? GenericModel.CommutationData : null; }
        }

        public ObservableCollection<KeyValuePair<AutoPhasingID, string>> AutoPhasingMethodsItems { get; } = new ObservableCollection<KeyValuePair<AutoPhasingID, string>>();

        public KeyValuePair<AutoPhasingID, string> SelectedAutoPhasingMethod
        {
            get { return Data != null ? Data.SelectedAutoPhasingMethod : _selectedAutoPhasingMethod; }
            set
            {
                _selectedAutoPhasingMethod = value;
                if (Data != null)
                    Data.SelectedAutoPhasingMethod = value;
                OnPropertyChanged("SelectedAutoPhasingMethod");
            }
        }

        public ObservableCollection<IPropItem> ParametersList
        {
            get { return Data != null ? Data.ParametersList : _ownParameters; }
        }

        public bool IsHoldState
        {
            get { return Data != null ? Data.IsHoldState : _isHoldState; }
            set
            {
                _isHoldState = value;
                if (Data != null)
                    Data.IsHoldState = value;
                OnPropertyChanged("IsHoldState");
            }
        }

        public SensorID CommutationSensorID
        {
            get { return CommutationModel != null ? CommutationModel.CommutationSensorID : SensorID.Undefined; }
            set
            {
                if (CommutationModel != null)
                    CommutationModel.CommutationSensorID = value;
            }
        }

        public bool IsAutoPhasingMethodsEnabled
        {
            get { return _isAutoPhasingMethodsEnabled; }
            set { _isAutoPhasingMethodsEnabled = value; OnPropertyChanged("IsAutoPhasingMethodsEnabled"); }
        }

        public bool IsCurrentLevelEnabled
        {
            get { return _isCurrentLevelEnabled; }
            set { _isCurrentLevelEnabled = value; OnPropertyChanged("IsCurrentLevelEnabled"); }
        }

        public bool IsDisplacementEnabled
        {
            get { return _isDisplacementEnabled; }
            set { _isDisplacementEnabled = value; OnPropertyChanged("IsDisplacementEnabled"); }
        }

        public bool IsVelocityEnabled
        {
            get { return _isVelocityEnabled; }
            set { _isVelocityEnabled = value; OnPropertyChanged("IsVelocityEnabled"); }
        }

        public bool IsForceCommutationEnabled
        {
            get { return _isForceCommutationEnabled; }
            set { _isForceCommutationEnabled = value; OnPropertyChanged("IsForceCommutationEnabled"); }
        }

        public bool ForceCommutation
        {
            get { return _forceCommutation; }
            set
            {
                if (_forceCommutation != value)
                {
                    _forceCommutation = value;
                    OnPropertyChanged("ForceCommutation");
                    OnParameterChanged("CA[16]", value ? 1 : 0);
                }
            }
        }

        public int NumberOfMotorPolePair
        {
            get { return _numberOfMotorPolePair; }
            set
            {
                if (_numberOfMotorPolePair != value)
                {
                    _numberOfMotorPolePair = value;
                    OnPropertyChanged("NumberOfMotorPolePair");
                    OnParameterChanged("CA[19]", value);
                }
            }
        }

        public double PositionFeeadback
        {
            get { return _positionFeeadback; }
            set { _positionFeeadback = value; OnPropertyChanged("PositionFeeadback"); }
        }

        public double VelocityFeedback
        {
            get { return _velocityFeedback; }
            set { _velocityFeedback = value; OnPropertyChanged("VelocityFeedback"); }
        }

        public double CommutationFeedback
        {
            get { return _commutationFeedback; }
            set { _commutationFeedback = value; OnPropertyChanged("CommutationFeedback"); }
        }

        public double ActiveCurrent
        {
            get { return _activeCurrent; }
            set { _activeCurrent = value; OnPropertyChanged("ActiveCurrent"); }
        }

        /// <summary>
        /// The current level of auto phasing (SC[1], in percent of CL[1]) may reach PL[1] / CL[1],
        /// and no more than the settings allow; a level above the new limit is lowered to it.
        /// </summary>
        public void CalculateMaxCurrentLevelLimit()
        {
            if (ToolModel == null)
                return;

            double clValue = ToolModel.GetBestParamValueAsDouble("CL[1]");
            double plValue = ToolModel.GetBestParamValueAsDouble("PL[1]");
            double maxOfCL = EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.CommutationAndSensorCalibrationSettings.MaxofCL;
            double maxCL = plValue >= clValue && clValue > 0 ? (plValue / clValue) * 100 : maxOfCL;
            float limit = (float)(0.01 * Math.Floor(100 * Math.Min(maxCL, maxOfCL)));

            IPropItem level = ParametersList.FirstOrDefault(p => p.Name == "SC[1]");
            if (level != null)
            {
                level.MaxValue = limit;
                if (Convert.ToSingle(level.GetValue()) > limit)
                    level.SetValue(limit);
            }
        }

        private void OnParameterChanged(string name, object value)
        {
            if (ParameterChanged != null)
                ParameterChanged(name, value);
        }

        private void OnPropertyChanged(string name)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(name));
        }
    }
}
