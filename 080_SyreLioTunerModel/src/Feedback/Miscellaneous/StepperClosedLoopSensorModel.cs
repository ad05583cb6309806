/*
 * Models the closed-loop stepper sensor. Each setter reports its value at once through
 * OnParameterChanged. Init either seeds defaults or reads CA[98], CA[99], KP[6] and CA[53]. The
 * conversion factor is recomputed from the generic model's pole pairs and CA18 whenever either
 * changes outside init.
 */
using System;
using SyreLio.Core.Base.Strings;

namespace SyreLio.Tuner.Model.Feedback.Miscellaneous
{
    public class StepperClosedLoopSensorModel : SensorBaseModel
    {
        #region Fields

        private int _targetPositionSource;
        private int _feedbackPosition;
        private float _conversionFactor;
        private int _stepperAngleSource;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public StepperClosedLoopSensorModel()
            : base(SensorID.StepperClosedLoop)
        {
        }

        #endregion Constructors

        #region Parameters

        /// <summary>
        /// Target Position Source property
        /// </summary>
        public int TargetPositionSource
        {
            get { return _targetPositionSource; }
            set
            {
                if (_targetPositionSource != value)
                {
                    _targetPositionSource = value;
                    OnParameterChanged("CA[98]", _targetPositionSource);
                    OnPropertyChanged("TargetPositionSource", true);
                }
            }
        }

        /// <summary>
        /// Feedback Position property
        /// </summary>
        public int FeedbackPosition
        {
            get { return _feedbackPosition; }
            set
            {
                if (_feedbackPosition != value)
                {
                    _feedbackPosition = value;
                    OnParameterChanged("CA[99]", _feedbackPosition);
                    OnPropertyChanged("FeedbackPosition", true);
                }
            }
        }

        /// <summary>
        /// Conversion Factor property
        /// </summary>
        public float ConversionFactor
        {
            get { return _conversionFactor; }
            set
            {
                if (_conversionFactor != value)
                {
                    _conversionFactor = value;
                    OnParameterChanged("KP[6]", _conversionFactor);
                    OnPropertyChanged("ConversionFactor", true);
                }
            }
        }

        /// <summary>
        /// Stepper angle source 
        /// </summary>
        public int StepperAngleSource
        {
            get
            {
                return _stepperAngleSource;
            }
            set
            {
                if (_stepperAngleSource != value)
                {
                    _stepperAngleSource = value;
                    OnParameterChanged("CA[53]", _stepperAngleSource);
                    OnPropertyChanged("StepperAngleSource", true);
                }
            }
        }

        #endregion Parameters

        /// <summary>
        /// True when there is no drive or the drive is disconnected; otherwise the firmware must be
        /// at least VoltageCommandInitCurrentExpFirmwareVersion.
        /// </summary>
        public override bool SupportedByDriveVersion
        {
            get
            {
                return (PageModel.ToolModel.SelectedDrive == null
                    || !PageModel.ToolModel.SelectedDrive.Connected
                    || PageModel.ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.VoltageCommandInitCurrentExpFirmwareVersion);
            }
        }

        #region Functions

        protected override void SensorSpecificAfterInit(bool initDefaults)
        {
            if (initDefaults)
            {
                TargetPositionSource = 0;
                FeedbackPosition = 1;
                // In stepper-with-feedback mode this computes the factor from pole pairs and CA18;
                // otherwise it loads the stored KP[6].
                SetConversionFactor(true);
                // The angle source defaults to this sensor's own socket number, or to socket 2
                // when no socket is assigned.
                StepperAngleSource = (this.Socket == null) ? (int)SocketEnum.Socket2 : (int)this.Socket.SocketNum;
            }
            else
            {
                TargetPositionSource = PageModel.ToolModel.GetBestParamValueAsInteger("CA[98]");
                FeedbackPosition = PageModel.ToolModel.GetBestParamValueAsInteger("CA[99]");
                ConversionFactor = PageModel.ToolModel.GetBestParamValueAsFloat("KP[6]");
                StepperAngleSource = PageModel.ToolModel.GetBestParamValueAsInteger("CA[53]");
            }
        }

        public override void CleanParameters()
        {
            base.CleanParameters();
            // CA[53] is written straight to the page model, so StepperAngleSource keeps its value
            // and no change is raised. FeedbackPosition instead goes through its setter and
            // reports CA[99].
            PageModel.SafelyUpdateParamByFullName("CA[53]", 0);
            FeedbackPosition = 0;
        }

        protected override void RegisterGenericModelEvents()
        {
            base.RegisterGenericModelEvents();
            // Both events run the same recomputation and are removed together in
            // UnregisterGenericModelEvents.
            GenericModel.PolePairsChanged += ConversionFactorChanged;
            GenericModel.CA18Changed += ConversionFactorChanged;
        }

        protected override void UnregisterGenericModelEvents()
        {
            base.UnregisterGenericModelEvents();
            GenericModel.PolePairsChanged -= ConversionFactorChanged;
            GenericModel.CA18Changed -= ConversionFactorChanged;
        }

        private void ConversionFactorChanged(object sender, EventArgs e)
        {
            // Skipped while the generic model reports OnInit.
            if (!GenericModel.OnInit)
            {
                SetConversionFactor();
            }
        }

        private void SetConversionFactor(bool initDefaults = false)
        {
            TunerPageModel tunerPageModel = PageModel as TunerPageModel;
            // The formula applies only on a TunerPageModel configured for a stepper with feedback.
            // Other pages or modes leave the factor alone, except when seeding defaults.
            if (tunerPageModel != null
                && tunerPageModel.ConfigModel.AxisControlConfig == AxisControlEnum.StepperWithFeedback)
            {
                // A zero CA18 gives a factor of 0 instead of a float division by zero.
                if (GenericModel.CA18 == 0)
                {
                    ConversionFactor = 0;
                    return;
                }

                // Example: 50 pole pairs and CA18 = 4096 give 512 × 50 / 4096 = 6.25.
                ConversionFactor = (512f * GenericModel.PolePairsPerRevolution) / GenericModel.CA18;
            }
            else
            {
                if (initDefaults)
                {
                    // Outside stepper-with-feedback mode, the defaults path keeps the stored KP[6]
                    // instead of computing one.
                    ConversionFactor = PageModel.ToolModel.GetBestParamValueAsFloat("KP[6]");
                }
            }
        }

        #endregion Functions
    }
}
