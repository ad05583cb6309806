/*
 * A page model for brake settings. BP1, BP2 and DynamicBrakeSpeedThreshold map to the drive
 * parameters BP[1], BP[2] and VH[1]. Each setter raises PropertyChanged with the property name and
 * ParameterChanged with the drive parameter name and the new value. BP1 and BP2 carry a 0 to 1000
 * range check whose error text comes from the RangeValidationErrorDA resource.
 */
using System.ComponentModel.DataAnnotations;
using SyreLio.Core.PropertyGrid.PropertyGridModels;
using SyreLio.Core.Resources;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model.UserUnits;
using SyreLio.Tuner.Model.Validation;

namespace SyreLio.Tuner.Model
{
    public class BrakesPageModel : BaseWithUserUnitsPageModel
    {
        /// <summary>
        /// These are the names passed to PropertyChanged; ParameterChanged uses the bracketed drive
        /// names instead.
        /// </summary>
        public const string BP1_PARAM = "BP1";
        public const string BP2_PARAM = "BP2";
        public const string DynamicBrakeSpeedThreshold_PARAM = "DynamicBrakeSpeedThreshold";
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";

        public event ParameterChangedEventHandler ParameterChanged;

        private Output1To4 _selectedOutput;

        public Output1To4 SelectedOutput
        {
            get { return _selectedOutput; }
            set
            {
                // Raises PropertyChanged on every set, even for the same value, and never raises
                // ParameterChanged.
                _selectedOutput = value;
                OnPropertyChanged("SelectedOutput");
            }
        }

        private int _BP1;
        /// <summary>
        /// Gets or sets the brake pull-in duration [mS].
        /// </summary>
        [Range(0, 1000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [Param("BP[1]")]
        public int BP1
        {
            get { return _BP1; }
            set
            {
                // Unlike BP2, this setter has no equality check, so assigning the same value still
                // raises both events.
                _BP1 = value;
                OnPropertyChanged(BP1_PARAM);
                OnParameterChanged("BP[1]", _BP1); 
            }
        }

        private int _BP2;
        /// <summary>
        /// Gets or sets the brake holding delay [mS].
        /// </summary>
        [Range(0, 1000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [Param("BP[2]")]
        public int BP2
        {
            get { return _BP2; }
            set
            {
                // The comparison goes through the getter, and an unchanged value raises neither
                // event.
                if (BP2 != value)
                {
                    _BP2 = value;
                    OnPropertyChanged(BP2_PARAM);
                    OnParameterChanged("BP[2]", _BP2);
                }
            }
        }

        private int _dynamicBrakeSpeedThreshold;
        /// <summary>
        /// [1/65536 cnt/s]
        /// </summary>
        [Param("VH[1]")]
        public int DynamicBrakeSpeedThreshold
        {
            get { return _dynamicBrakeSpeedThreshold; }
            set
            {
                // Raises the events only on a change; the value is passed to VH[1] unscaled, in
                // the units given in the summary above.
                if (_dynamicBrakeSpeedThreshold != value)
                {
                    _dynamicBrakeSpeedThreshold = value;
                    OnPropertyChanged(DynamicBrakeSpeedThreshold_PARAM);
                    OnParameterChanged("VH[1]", _dynamicBrakeSpeedThreshold);
                }
            }
        }

        private void OnParameterChanged(string paramName, object value)
        {
            // Nothing happens when there is no subscriber; a handler receives the drive parameter
            // name, for example "BP[2]", and the stored value.
            if (ParameterChanged != null)
            {
                ParameterChanged(paramName, value);
            }
        }
    }
}
