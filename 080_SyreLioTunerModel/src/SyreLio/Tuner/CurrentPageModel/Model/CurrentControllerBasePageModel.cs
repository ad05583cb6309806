/*
 * Page model for a current-loop controller. Each tunable property maps to the target parameter
 * named in its Param attribute and carries a Range limit. On a change it raises PropertyChanged
 * and then ParameterChanged with that parameter name and the new value.
 * RefreshControllerPresentation loads gain, zero, pre-filter and slope limit from the shared
 * controller, and RefreshControllerData writes them back after an optional verify.
 * RefreshAchievedPerfomance analyses the controller against the selected preferred current plants
 * and stores the resulting bandwidth and phase margin, using 0 when any step fails.
 */
using System;
using System.Collections.Generic;
using SyreLio.Tuner.A.AA;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.Model.Properties;
using SyreLio.Target.Model.TargetDevices;
using System.ComponentModel.DataAnnotations;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.Model.Validation;

namespace SyreLio.Tuner.CurrentPageModel.Model
{
    public class CurrentControllerBasePageModel : CurrentBasePageModel
    {
        #region validation resource names
        /// <summary>
        /// Resource key that the Range attributes below use to build localized out-of-range
        /// messages.
        /// </summary>
        public const string RangeValidationError_ResourceName = "RangeValidationErrorDA";
        #endregion

        /// <summary>
        /// Raised through OnModelPropertyChanged with a target parameter name, such as "KP[1]", and
        /// the value just set.
        /// </summary>
        public event ParameterChangedEventHandler ParameterChanged;
        #region Properties
        private double _controllerGain;
        [Range(0, 1000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [SyreLio.Tuner.Model.Validation.Param("KP[1]")]
        public Double ControllerGain
        {
            get { return _controllerGain; }
            // Every setter below follows the same pattern. An equal value is ignored and fires no
            // events. Otherwise the field is updated, PropertyChanged is raised with the true
            // flag, and then ParameterChanged is raised with the mapped target parameter.
            set
            {
                if (_controllerGain != value)
                {
                    _controllerGain = value;
                    OnPropertyChanged("ControllerGain", true);

                    OnModelPropertyChanged("KP[1]", ControllerGain);

                }
            }
        }

        private double _controllerZero;
        [SyreLio.Tuner.Model.Validation.Param("KI[1]")]
        [Range(0, 50000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public Double ControllerZero
        {
            get { return _controllerZero; }
            set
            {
                if (_controllerZero != value)
                {
                    _controllerZero = value;
                    OnPropertyChanged("ControllerZero", true);

                    OnModelPropertyChanged("KI[1]", ControllerZero);

                }
            }
        }

        private int _preFilter;
        [Range(0, 20000, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [SyreLio.Tuner.Model.Validation.Param("XP[6]")]
        public int PreFilter
        {
            get { return _preFilter; }
            set
            {
                if (_preFilter != value)
                {
                    _preFilter = value;
                    OnPropertyChanged("PreFilter", true);

                    OnModelPropertyChanged("XP[6]", PreFilter);

                }
            }
        }


        /// <summary>
        /// Starts at 10, the lower end of its Range; the other backing fields start at 0.
        /// </summary>
        private int _slopeLimit = 10;
        [Range(10, 200, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [SyreLio.Tuner.Model.Validation.Param("XP[5]")]
        public int SlopeLimit
        {
            get { return _slopeLimit; }
            set
            {
                if (_slopeLimit != value)
                {
                    _slopeLimit = value;
                    OnPropertyChanged("SlopeLimit", true);

                    OnModelPropertyChanged("XP[5]", SlopeLimit);

                }
            }
        }

        private int _pwmLimit;
        [Range(1, 100, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        [SyreLio.Tuner.Model.Validation.Param("US[1]")]
        public int PWMLimit
        {
            get { return _pwmLimit; }
            set
            {
                if (_pwmLimit != value)
                {
                    _pwmLimit = value;
                    OnPropertyChanged("PWMLimit", true);

                    OnModelPropertyChanged("US[1]", PWMLimit);

                }
            }
        }

        private int _integralLimit;
        [SyreLio.Tuner.Model.Validation.Param("US[2]")]
        [Range(1, 100, ErrorMessageResourceType = typeof(SyreLio.Core.Resources.Properties.Resources), ErrorMessageResourceName = RangeValidationError_ResourceName)]
        public int IntegralLimit
        {
            get { return _integralLimit; }
            set
            {
                if (_integralLimit != value)
                {
                    _integralLimit = value;
                    OnPropertyChanged("IntegralLimit", true);
                    OnModelPropertyChanged("US[2]", IntegralLimit);

                }
            }
        }

        private double _achievedPerfomancePhaseMargin;
        public double AchievedPerfomancePhaseMargin
        {
            get { return _achievedPerfomancePhaseMargin; }
            set
            {
                if (_achievedPerfomancePhaseMargin != value)
                {
                    // NaN never equals the stored value, so a NaN input always passes the check
                    // above. It stores 0 and raises PropertyChanged again. These output values
                    // raise no ParameterChanged.
                    if (Double.IsInfinity(value) || Double.IsNaN(value))
                        _achievedPerfomancePhaseMargin = 0;
                    else
                        _achievedPerfomancePhaseMargin = value;
                    OnPropertyChanged("AchievedPerfomancePhaseMargin", true);
                }
            }
        }

        private double _achievedPerfomanceBandwidth;
        public double AchievedPerfomanceBandwidth
        {
            get { return _achievedPerfomanceBandwidth; }
            set
            {
                if (_achievedPerfomanceBandwidth != value)
                {
                    if (Double.IsInfinity(value) || Double.IsNaN(value))
                        _achievedPerfomanceBandwidth = 0;
                    else
                        _achievedPerfomanceBandwidth = value;
                    OnPropertyChanged("AchievedPerfomanceBandwidth", true);
                }
            }
        }
        #endregion Properties



        /// <summary>
        /// Assigning through the setters raises both events for each value that differs. PWMLimit
        /// and IntegralLimit are not loaded here.
        /// </summary>
        public void RefreshControllerPresentation()
        {
            ControllerGain = ToolModel.GenericModel.Controller.Kp;
            ControllerZero = ToolModel.GenericModel.Controller.Ki;
            PreFilter = ToolModel.GenericModel.Controller.Xp6;
            SlopeLimit = ToolModel.GenericModel.Controller.Xp5;
        }

        public bool VerifyControllerPresentation()
        {
            return ToolModel.GenericModel.Controller.VerifyControllerPresentation();
        }
        /// <summary>
        /// If verifyNeeded is true and verification fails, this shows the info message and writes
        /// nothing. Otherwise it copies the four values into the controller and returns true.
        /// </summary>
        public bool RefreshControllerData(bool verifyNeeded)
        {

            if (verifyNeeded && !VerifyControllerPresentation())
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Info, true, "ControllerParam");
                return false;
            }
            ToolModel.GenericModel.Controller.Kp = ControllerGain;
            ToolModel.GenericModel.Controller.Ki = ControllerZero;
            ToolModel.GenericModel.Controller.Xp6 = PreFilter;
            ToolModel.GenericModel.Controller.Xp5 = SlopeLimit;
            return true;
        }
        /// <summary>
        /// These locals share the property names, so the properties are assigned through this.
        /// Their setters turn non-finite results into 0.
        /// </summary>
        public void RefreshAchievedPerfomance()
        {
            double AchievedPerfomanceBandwidth = 0;
            double AchievedPerfomancePhaseMargin = 0;
            RefreshAchievedPerformance(ref AchievedPerfomanceBandwidth, ref AchievedPerfomancePhaseMargin);
            this.AchievedPerfomanceBandwidth = AchievedPerfomanceBandwidth;
            this.AchievedPerfomancePhaseMargin = AchievedPerfomancePhaseMargin;
        }

        private void RefreshAchievedPerformance(ref double AchievedPerfomanceBandwidth, ref double AchievedPerfomancePhaseMargin)
        {
            double AchievedBW = 0;
            double AchievedPM = 0;
            // The null test comes first because VerifyControllerPresentation reads the same
            // controller. Either failure yields 0 for both results.
            if (ToolModel.GenericModel.Controller == null || !VerifyControllerPresentation())
            {
                AchievedPerfomanceBandwidth = 0;
                AchievedPerfomancePhaseMargin = 0;
                return;
            }


            List<CurrentPlantIdentClass> SelectedCurrentPlants;
            // Only plants of the Preferred identification type are used. A count of 0 skips the
            // analysis and yields 0 for both results.
            int NumSelectedCurrentPlants = ToolModel.ParamsModel.GetSelectedCurrentPlants(out SelectedCurrentPlants, CurrentPlantIdentType.Preferred);
            if (NumSelectedCurrentPlants == 0)
            {
                AchievedPerfomanceBandwidth = 0;
                AchievedPerfomancePhaseMargin = 0;
                return;
            }
            int retVal = 0;
            // With a gain of 0 or less, the analysis is skipped and retVal stays 0. The
            // zero-initialised AchievedBW and AchievedPM are then written out, giving 0 and 0.
            if (ControllerGain > 0)
                try
                {
                    retVal = AA1.AA1_M1(SelectedCurrentPlants, ToolModel.GenericModel.Controller, ref AchievedBW, ref AchievedPM);

                }
                catch
                {
                    // Any exception from the analysis is treated like a nonzero return code, so
                    // both results become 0.
                    retVal = -1;
                }
            if (retVal != 0)
            {
                AchievedPerfomanceBandwidth = 0;
                AchievedPerfomancePhaseMargin = 0;
                return;
            }
            AchievedPerfomanceBandwidth = AchievedBW;
            AchievedPerfomancePhaseMargin = AchievedPM;
        }

        /// <summary>
        /// Null or empty names are dropped. The event receives only the name and the value, not the
        /// sender.
        /// </summary>
        public void OnModelPropertyChanged(string ParameterName, object value)
        {
            if (ParameterChanged != null && !string.IsNullOrEmpty(ParameterName))
            {
                ParameterChanged(ParameterName, value);
            }

        }

    }
}
