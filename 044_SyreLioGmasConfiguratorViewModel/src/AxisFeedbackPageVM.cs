/*
 * Backs the axis feedback page by turning two fixed sets of position and velocity display units
 * into bindable combo-box lists and forwarding model parameter changes to the page. The
 * constructor fills both unit arrays, sets the page ID, then builds the lists through
 * ComboListGenerator.SetupComboBox with the shared resource manager. The register and unregister
 * overrides attach and detach one handler on the model's ParameterChanged event. That handler logs
 * any exception instead of letting it escape.
 */
using System;
using System.Collections.ObjectModel;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.WPF;
using SyreLio.GmasConfigurator.Model;
using SyreLio.Tuner.ViewModel.Properties;
using Common.Logging;
namespace SyreLio.GmasConfigurator.ViewModel
{
    public class AxisFeedbackPageVM : GmasConfiguratorPageVM
    {


        #region Members

        private static readonly ILog Log = LogManager.GetLogger(typeof(AxisFeedbackPageVM));

        private ObservableCollection<ComboObject> _positionUnitsName;
        private ObservableCollection<ComboObject> _velocityUnitsName;
        /// <summary>
        /// Typed as Array. These hold the enum values in the order they are passed to
        /// SetupComboBox, with NoConversion first and Other last.
        /// </summary>
        private Array _possiblePositionUnits;
        private Array _possibleVelocityUnits;
        
        #endregion Members


        #region Properties

        public ObservableCollection<ComboObject> PositionUnitsName
        {
            get { return _positionUnitsName; }
            set
            {
                // This is a reference comparison, so reassigning the same collection raises
                // nothing, while any new instance raises PositionUnitsName even if its contents
                // are equal.
                if (_positionUnitsName != value)
                {
                    _positionUnitsName = value;
                    RaisePropertyChanged("PositionUnitsName");
                }
            }
        }

        public ObservableCollection<ComboObject> VelocityUnitsName
        {
            get { return _velocityUnitsName; }
            set
            {
                if (_velocityUnitsName != value)
                {
                    _velocityUnitsName = value;
                    RaisePropertyChanged("VelocityUnitsName");
                }
            }
        }


        #endregion Properties

        #region C'tor / D'tor

        public AxisFeedbackPageVM()
        {
            _possiblePositionUnits = new[]
            {
                PositionDisplayUnits.NoConversion,
                PositionDisplayUnits.Micrometers,
                PositionDisplayUnits.Millimeters,
                PositionDisplayUnits.Inches,
                PositionDisplayUnits.Degrees,
                PositionDisplayUnits.Radians,
                PositionDisplayUnits.Other,
            };

            _possibleVelocityUnits = new[]
            {
                VelocityDisplayUnits.NoConversion,
                VelocityDisplayUnits.MicrometersPerSec,
                VelocityDisplayUnits.MillimetersPerSec,
                VelocityDisplayUnits.InchesPerSec,
                VelocityDisplayUnits.DegreesPerSec,
                VelocityDisplayUnits.RadiansPerSec,
                VelocityDisplayUnits.RoundsPerMinute,
                VelocityDisplayUnits.RoundsPerSec,
                VelocityDisplayUnits.Other
            };

            ID = GmasConfiguratorPageModelID.AxisFeedbackModel;
            // This must come after both arrays are assigned, because InitUnitsLists reads them and
            // would otherwise pass null to SetupComboBox.
            InitUnitsLists();
            
        }

        #endregion C'tor / D'tor

        #region Methods

        private void InitUnitsLists()
        {
            PositionUnitsName = new ObservableCollection<ComboObject>();
            ComboListGenerator.SetupComboBox(PositionUnitsName, Resources.ResourceManager, _possiblePositionUnits);
            // The setter above raised this while the collection was still empty, so it is raised
            // again once the entries have been added.
            RaisePropertyChanged("PositionUnitsName");

            VelocityUnitsName = new ObservableCollection<ComboObject>();
            ComboListGenerator.SetupComboBox(VelocityUnitsName, Resources.ResourceManager, _possibleVelocityUnits);
            RaisePropertyChanged("VelocityUnitsName");
        }


        protected override void RegisterModelEvents()
        {
            // The same method reference is used in UnRegisterModelEvents, so the -= there removes
            // exactly this subscription.
            _model.ParameterChanged += Model_ParameterChanged;
        }

        protected override void UnRegisterModelEvents()
        {
            _model.ParameterChanged -= Model_ParameterChanged;
        }

        void Model_ParameterChanged(string changedParamName, object value)
        {
            // Exceptions are logged at Fatal level, first the message and then the stack trace,
            // and are then swallowed, so they never reach the code that raised ParameterChanged.
            try
            {
                SafelyUpdateParamByFullName(changedParamName, value);
            }
            catch (Exception e)
            {
                Log.Fatal(e.Message);
                Log.Fatal(e.StackTrace);
            }
            
        }


        #endregion Methods

    }
}
