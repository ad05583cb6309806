/*
 * Holds the motor settings of a page, such as motor type, current limits, speed, magnetic pitch
 * and pole pairs, as validated properties. A setter that receives a new value raises
 * PropertyChanged, and most also raise ParameterChanged with a drive parameter name such as ZF[1]
 * or CA[19]. MotorType does not send its value directly: it reads the current CA[28] word through
 * ToolModel, writes the motor type into it and sends the whole word, so ToolModel must be set
 * first. PeakCurrent also re-notifies ContinuousCurrent, whose upper limit it sets. The static
 * GetCurrentParam reads a current value for display, scales it by the square root of 2 for any
 * motor that is not DC, and rounds it to two decimals.
 */
using System;
using System.ComponentModel.DataAnnotations;
using SyreLio.Core.WPF;
using SyreLio.Target.Model;
using SyreLio.Tuner.CurrentPageModel.Model;
using Res = SyreLio.Tuner.Model.Properties.Resources;
using SyreLio.Tuner.Model.Validation;

namespace SyreLio.Tuner.Model
{
    public class MotorSettingsPageModel : ValidationViewModelBase
    {
        public event ParameterChangedEventHandler ParameterChanged;

        public const String ContinuousCurrent_PARAM = "ContinuousCurrent",
            PeakCurrent_PARAM = "PeakCurrent",
            MaxMotorSpeed_PARAM = "MaxMotorSpeed",
            MotorMagneticPitch_PARAM = "MotorMagneticPitch",
            PolePairsPerRevolution_PARAM = "PolePairsPerRevolution";

        public const String RangeValidationError_ResourceName = "RangeValidationErrorDA";

        /// <summary>
        /// Protected and exposed through a virtual property, so a derived page can supply its own
        /// tool model.
        /// </summary>
        protected TunerToolModel _toolModel;
        private bool _fromDB;
        private bool _usingAnalogHallAsFeedback;
        private float _continuousCurrent;
        private float _peakCurrent;
        private float _maxMotorSpeed;
        private float _motorMagneticPitch;
        private int _polePairsPerRevolution;
        /// <summary>
        /// The field starts as LinearBrushless, so setting MotorType to LinearBrushless first
        /// raises no events and does not touch CA[28].
        /// </summary>
        private MotorTypeEnum _motorType = MotorTypeEnum.LinearBrushless;

        /// <summary>
        /// Reference to the ToolModel.
        /// </summary>
        public virtual TunerToolModel ToolModel
        {
            get
            {
                return _toolModel;
            }
            set
            {
                // No change event is raised here; the value is simply stored and read later by the
                // MotorType setter.
                _toolModel = value;
            }
        }

        /// <summary>
        /// Motor type parameter value
        /// </summary>
        [Param("CA[28]")]
        public MotorTypeEnum MotorType
        {
            get
            {
                return _motorType;
            }
            set
            {
                if (_motorType != value)
                {
                    _motorType = value;
                    OnPropertyChanged("MotorType");

                    // Reads through ToolModel, so a null ToolModel throws a NullReferenceException
                    // here on any real motor type change.
                    int ca28 = ToolModel.GetBestParamValueAsInteger("CA[28]");
                    // The freshly read CA[28] word is passed by ref together with the motor type,
                    // and the word that results is the one sent below.
                    ModelUtils.SetBits(3, (int)_motorType, 0, ref ca28, 0);
                    OnParameterChanged("CA[28]", ca28);
                }
            }
        }

        /// <summary>
        /// Hold from what database we took the parameters.
        /// </summary>
        public bool FromDB
        {
            get
            {
                return _fromDB;
            }
            set
            {
                if (_fromDB != value)
                {
                    _fromDB = value;
                    // FromDB has no Param attribute and raises no ParameterChanged; it only
                    // informs the view.
                    OnPropertyChanged("FromDB");
                }
            }
        }

        /// <summary>
        /// This parameter is used to state that an analogHall device is used as feedback (secondary feedback).
        /// It is determined automatically, based on where the analog hall signal is connected - the drives or the separate device is used.
        /// </summary>
        [Param("TT[3]")]
        public bool UsingAnalogHallAsFeedback
        {
            get
            {
                return _usingAnalogHallAsFeedback;
            }
            set
            {
                if (_usingAnalogHallAsFeedback != value)
                {
                    _usingAnalogHallAsFeedback = value;
                    OnPropertyChanged("UsingAnalogHallAsFeedback");
                    // The value passed to the handlers is a boxed bool, not a number like the
                    // other parameters on this page.
                    OnParameterChanged("TT[3]", _usingAnalogHallAsFeedback);
                }
            }
        }

        /// <summary>
        /// Continuous Current command parameter value
        /// </summary>
        [Core.UI.WPF.ValidationRules.DynamicRange(0, PeakCurrent_PARAM, CustomErrorMessageSet = true, ErrorMessageResourceType = typeof(Res), ErrorMessageResourceName = "ContinuousCurrentErrorMessage")]
        [Param("ZF[1]")]
        public float ContinuousCurrent
        {
            get { return _continuousCurrent; }
            set
            {
                if (_continuousCurrent != value)
                {
                    _continuousCurrent = value;
                    OnPropertyChanged(ContinuousCurrent_PARAM);
                    OnParameterChanged("ZF[1]", _continuousCurrent);
                }
            }
        }

        /// <summary>
        /// Current peak parameter value
        /// </summary>
        [Param("ZF[2]")]
        [Range(0, float.MaxValue, ErrorMessageResourceType = typeof(Res), ErrorMessageResourceName = "PeakCurrentErrorMessage")]
        public float PeakCurrent
        {
            get { return _peakCurrent; }
            set
            {
                if (_peakCurrent != value)
                {
                    _peakCurrent = value;
                    OnPropertyChanged(PeakCurrent_PARAM);
                    // ContinuousCurrent is bounded by this value, so its validation has to run
                    // again when the peak changes.
                    OnPropertyChanged(ContinuousCurrent_PARAM);
                    OnParameterChanged("ZF[2]", _peakCurrent);
                }
            }
        }

        /// <summary>
        /// Max Motor Speed parameter value
        /// </summary>
        [Range(0, float.MaxValue, ErrorMessageResourceType = typeof(Res), ErrorMessageResourceName = "MaximumMotorSpeedErrorMessage")]
        [Param("ZF[3]")]
        public float MaxMotorSpeed
        {
            get { return _maxMotorSpeed; }
            set
            {
                if (_maxMotorSpeed != value)
                {
                    _maxMotorSpeed = value;
                    OnPropertyChanged(MaxMotorSpeed_PARAM);
                    OnParameterChanged("ZF[3]", _maxMotorSpeed);
                }
            }
        }

        /// <summary>
        /// Motor magnetic pitch parameter value
        /// </summary>
        [Range(1, float.MaxValue, ErrorMessageResourceType = typeof(Res), ErrorMessageResourceName = "MotorMagneticPitchErrorMessage")]
        [Param("ZF[4]")]
        public float MotorMagneticPitch
        {
            get { return _motorMagneticPitch; }
            set
            {
                if (_motorMagneticPitch != value)
                {
                    _motorMagneticPitch = value;
                    OnPropertyChanged(MotorMagneticPitch_PARAM);
                    OnParameterChanged("ZF[4]", _motorMagneticPitch);
                }
            }
        }


        /// <summary>
        /// Pole Pair Per Revolution parameter value
        /// </summary>
        [Range(0, int.MaxValue, ErrorMessageResourceType = typeof(Res), ErrorMessageResourceName = "PolePairsPerRevolutionErrorMessage")]
        [Param("CA[19]")]
        public int PolePairsPerRevolution
        {
            get { return _polePairsPerRevolution; }
            set
            {
                if (_polePairsPerRevolution != value)
                {
                    _polePairsPerRevolution = value;
                    OnPropertyChanged(PolePairsPerRevolution_PARAM);
                    OnParameterChanged("CA[19]", _polePairsPerRevolution);
                }
            }
        }

        private void OnParameterChanged(string paramName, Object value)
        {
            // With no handler attached nothing happens, and the change is not sent anywhere.
            if (ParameterChanged != null)
                ParameterChanged(paramName, value);
        }

        /// <summary>
        /// Get parameter value as float, calculates the RMS value if needed.
        /// </summary>
        /// <param name="toolModel"></param>
        /// <param name="paramName">parameter name</param>
        /// <returns>value after calculation</returns>
        public static float GetCurrentParam(TunerToolModel toolModel, string paramName)
        {
            // Both values come from ToolModel.GetBestParamValueAs..., and the motor type is read
            // from the CA[28] word on every call, not from the MotorType property.
            float value = toolModel.GetBestParamValueAsFloat(paramName);
            bool isDCMotor = MotorTypeHelper.IsDCMotor(toolModel.GetBestParamValueAsInteger("CA[28]"));

            // For any motor that is not DC the value is multiplied by the square root of 2; for
            // example, 5 becomes about 7.0710678.
            if (!isDCMotor) //need to factor it according to the motor type
                value = (float)Math.Sqrt(2) * value;

            // Rounds to two decimals with Math.Round's default round-half-to-even rule; for
            // example, 7.0710678 becomes 707.10678, then 707, then 7.07, and 0.125 becomes 12.5,
            // then 12, then 0.12.
            value = ((float)Math.Round((double)(value * 100))) / 100;
            return value;
        }
    }
}
