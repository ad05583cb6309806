/*
 * Shows and edits the drive's FC user-unit ratios and derives position, velocity and acceleration
 * factors from them, each with a DS402 reciprocal. GetDriveData loads FC[1], FC[2], FC[5] to
 * FC[12] and two polarity bits of OF[14] into the model with its ParameterChanged handler
 * detached. After that, each model edit is written back through Model_ParameterChanged, which also
 * recomputes the factors that the changed index feeds. The factors form a chain, with velocity
 * built on position and acceleration on velocity, so they must be recomputed in that order. The
 * page's Enabled state follows the configuration's ApplyDS402UserUnits flag and is refreshed when
 * that flag changes and when init ends.
 */
using System;
using System.Collections.Generic;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model;
using SyreLio.Tools.Model;
using SyreLio.Tuner.CurrentPageModel.Model;
using SyreLio.Tuner.Model;
using SyreLio.Tuner.Model.UserUnits;
namespace SyreLio.Tuner.ViewModel
{
    public class DriveUserUnitsPageVM : TunerBaseVM
    {
        #region Members

        #region Private

        private DriveUserUnitsPageModel model;
        private bool _simpleFormat;
        /// <summary>
        /// Cached results of the Calculate*Factor methods. They are set through their properties so
        /// that change notifications fire both for the factor and for its DS402 reciprocal.
        /// </summary>
        private double _positionUnitsFactor;
        private double _velocityUnitsFactor;
        private double _accelerationUnitsFactor;

        #endregion Private

        #region Public

        public DriveUserUnitsPageModel Model
        {
            get
            {
                return model;
            }

            set
            {
                if (model != value)
                {
                    if (model != null)
                    {
                        UnRegisterModelEvents();
                    }

                    model = value;

                    if (model != null)
                    {
                        RegisterModelEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Turning this on resets the gear ratio and the feed constant to 1/1 on the model; turning
        /// it off changes no ratio and only raises the notification.
        /// </summary>
        public bool SimpleFormat
        {
            get
            {
                return _simpleFormat;
            }
            set
            {
                if (_simpleFormat != value)
                {
                    _simpleFormat = value;
                    if (value)
                    {
                        model.GearRatioNumerator = 1;
                        model.GearRatioDenominator = 1;
                        model.FeedConstantNumerator = 1;
                        model.FeedConstantDenominator = 1;
                    }
                    RaisePropertyChanged("SimpleFormat");
                }
            }
        }

        public double PositionUnitsFactor
        {
            get
            {
                return _positionUnitsFactor;
            }

            set
            {
                if (_positionUnitsFactor != value)
                {
                    _positionUnitsFactor = value;
                    RaisePropertyChanged("PositionUnitsFactor");
                    RaisePropertyChanged("DS402PositionUnitsFactor");
                }
            }
        }

        /// <summary>
        /// Reciprocal of PositionUnitsFactor, with 0 mapped to 0 instead of infinity. Example: a
        /// factor of 4 gives 0.25.
        /// </summary>
        public double DS402PositionUnitsFactor
        {
            get
            {
                if (PositionUnitsFactor == 0) return 0;
                return 1 / PositionUnitsFactor;
            }
        }

        public double VelocityUnitsFactor
        {
            get
            {
                return _velocityUnitsFactor;
            }

            set
            {
                if (_velocityUnitsFactor != value)
                {
                    _velocityUnitsFactor = value;
                    RaisePropertyChanged("VelocityUnitsFactor");
                    RaisePropertyChanged("DS402VelocityUnitsFactor");
                }
            }
        }

        /// <summary>
        /// Reciprocal of VelocityUnitsFactor; as with position, 0 yields 0.
        /// </summary>
        public double DS402VelocityUnitsFactor
        {
            get
            {
                if (VelocityUnitsFactor == 0) return 0;
                return 1 / VelocityUnitsFactor;
            }
        }

        public double AccelerationUnitsFactor
        {
            get
            {
                return _accelerationUnitsFactor;
            }

            set
            {
                if (_accelerationUnitsFactor != value)
                {
                    _accelerationUnitsFactor = value;
                    RaisePropertyChanged("AccelerationUnitsFactor");
                    RaisePropertyChanged("DS402AccelerationUnitsFactor");
                }
            }
        }

        /// <summary>
        /// Reciprocal of AccelerationUnitsFactor; as with position, 0 yields 0.
        /// </summary>
        public double DS402AccelerationUnitsFactor
        {
            get
            {
                if (AccelerationUnitsFactor == 0) return 0;
                return 1 / AccelerationUnitsFactor;
            }
        }

        #endregion Public
        #endregion Members

        #region Constructor
        /// <summary>
        /// The field is set directly so the SimpleFormat setter does not touch a model that does
        /// not exist yet. The Model setter then attaches the ParameterChanged handler, because the
        /// old value is null.
        /// </summary>
        public DriveUserUnitsPageVM()
        {
            _simpleFormat = true;

            Model = new DriveUserUnitsPageModel();
            TunerPageID = TunerPageModelID.DriveUserUnits;

            // The ten model property names that correspond to FC[1], FC[2] and FC[5] to FC[12].
            PropertyNames = new List<string>
            {
                "PositionUnitsRatioNumerator",
                "PositionUnitsRatioDenominator",
                "GearRatioNumerator",
                "GearRatioDenominator",
                "FeedConstantNumerator",
                "FeedConstantDenominator",
                "VelocityUnitsRatioNumerator",
                "VelocityUnitsRatioDenominator",
                "AccelerationUnitsRatioNumerator",
                "AccelerationUnitsRatioDenominator"
             };
        }
        #endregion Constructor

        #region Methods

        #region Public

        public override void RegisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.RegisterConfigModelEvents(configModel);

            configModel.ApplyDS402UserUnitsChangedEvent += DS402UserUnitsConfigChanged;
            configModel.InitEndedEvent += DS402UserUnitsConfigChanged;
        }

        public override void UnregisterConfigModelEvents(ApplicationConfigModel configModel)
        {
            base.UnregisterConfigModelEvents(configModel);

            configModel.ApplyDS402UserUnitsChangedEvent -= DS402UserUnitsConfigChanged;
            configModel.InitEndedEvent -= DS402UserUnitsConfigChanged;
        }

        /// <summary>
        /// Both the flag-change event and the init-end event end up here, so Enabled always mirrors
        /// ApplyDS402UserUnits at those points.
        /// </summary>
        void DS402UserUnitsConfigChanged(object sender, EventArgs args)
        {
            Enabled = ConfigModel.ApplyDS402UserUnits;
        }

        #endregion Public
        #region Private

        public override void GetDriveData(UpdateSource source)
        {
            // Loads when no drive is selected, when the drive is disconnected, or when its
            // firmware main version is at least DS402UnitsVrsion. A connected drive below that
            // version leaves the model and the factors unchanged.
            if (ToolModel.SelectedDrive == null
                ||! (ToolModel.SelectedDrive.Connected
                ) || ToolModel.SelectedDrive.FirmwareMainVersion >= NotationConventions.DS402UnitsVrsion)
            {
                UnRegisterModelEvents();

                model.PositionUnitsRatioNumerator = ToolModel.GetBestParamValueAsDouble("FC[1]");
                model.PositionUnitsRatioDenominator = ToolModel.GetBestParamValueAsDouble("FC[2]");
                model.GearRatioNumerator = ToolModel.GetBestParamValueAsDouble("FC[5]");
                model.GearRatioDenominator = ToolModel.GetBestParamValueAsDouble("FC[6]");
                model.FeedConstantNumerator = ToolModel.GetBestParamValueAsDouble("FC[7]");
                model.FeedConstantDenominator = ToolModel.GetBestParamValueAsDouble("FC[8]");

                // SimpleFormat is derived only after the four ratio values are loaded. If it comes
                // out true, its setter writes the same 1 values again, so nothing changes.
                SimpleFormat = model.GearRatioNumerator == 1
                               && model.GearRatioDenominator == 1
                               && model.FeedConstantNumerator == 1
                               && model.FeedConstantDenominator == 1;

                model.VelocityUnitsRatioNumerator = ToolModel.GetBestParamValueAsDouble("FC[9]");
                model.VelocityUnitsRatioDenominator = ToolModel.GetBestParamValueAsDouble("FC[10]");
                model.AccelerationUnitsRatioNumerator = ToolModel.GetBestParamValueAsDouble("FC[11]");
                model.AccelerationUnitsRatioDenominator = ToolModel.GetBestParamValueAsDouble("FC[12]");
                // Order matters here: velocity uses PositionUnitsFactor and acceleration uses
                // VelocityUnitsFactor.
                CalculatePositionFactor();
                CalculateVelocityFactor();
                CalculateAccelerationFactor();

                int reg14 = ToolModel.GetBestParamValueAsInteger("OF[14]");
                // A set bit 7 of OF[14] means Reversed position polarity, and a set bit 6 means
                // Reversed velocity polarity; a clear bit means Straight.
                model.PositionPolarity = (ModelUtils.GetBit(reg14, 7)) ? Polarity.Reversed : Polarity.Straight;
                model.VelocityPolarity = (ModelUtils.GetBit(reg14, 6)) ? Polarity.Reversed : Polarity.Straight;

                RegisterModelEvents();
            }
        }

        private void RegisterModelEvents()
        {
            model.ParameterChanged += Model_ParameterChanged;
        }

        private void UnRegisterModelEvents()
        {
            model.ParameterChanged -= Model_ParameterChanged;
        }

        /// <summary>
        /// Writes the edit first, then splits the full name at the brackets, so "FC[9]" gives "FC"
        /// and "9". An index up to 8 recomputes all three factors, 9 or 10 recomputes velocity and
        /// acceleration, and a higher index recomputes only acceleration. Names that do not start
        /// with FC are only written.
        /// </summary>
        private void Model_ParameterChanged(string ChangedParamName, object value)
        {
            SafelyUpdateParamByFullName(ChangedParamName, value);
            string[] fullNamePart = ChangedParamName.Split(new char[] { '[', ']' });

            if (fullNamePart[0] == "FC")
            {
                int index = Int32.Parse(fullNamePart[1]);
                if (index <= 8)
                {
                    CalculatePositionFactor();
                }
                if (index <= 10)
                {
                    CalculateVelocityFactor();
                }
                CalculateAccelerationFactor();
            }
        }

        protected override void OnToolModelChange(ParametersToolModelWithPages oldValue)
        {
            base.OnToolModelChange(oldValue);
            // Gives the page model the tuner tool model once the base class has switched tool
            // models.
            Model.ToolModel = TunerToolModel;
        }

        /// <summary>
        /// Mirrors drive-side changes of FC ratios into the model while the page is shown, the tool
        /// is visible and the tool itself is not applying. Any other name, including OF[14],
        /// returns without change.
        /// </summary>
        protected override void ParamUpdated(ParameterChangedEventArgs args)
        {
            if (!IsCurrentPage
                || !ToolModel.Visible
                || ToolModel.ParamChangingByTool)
            {
                return;
            }

            switch (args.FullName)
            {
                case "FC[1]":
                    model.PositionUnitsRatioNumerator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[2]":
                    model.PositionUnitsRatioDenominator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[5]":
                    model.GearRatioNumerator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[6]":
                    model.GearRatioDenominator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[7]":
                    model.FeedConstantNumerator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[8]":
                    model.FeedConstantDenominator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[9]":
                    model.VelocityUnitsRatioNumerator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[10]":
                    model.VelocityUnitsRatioDenominator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[11]":
                    model.AccelerationUnitsRatioNumerator = Convert.ToDouble(args.NewValue);
                    break;

                case "FC[12]":
                    model.AccelerationUnitsRatioDenominator = Convert.ToDouble(args.NewValue);
                    break;
                default:
                    return;
            }
        }
        #endregion Private
        #region Public
        /// <summary>
        /// Reads FC[1], FC[2] and FC[5] to FC[8] from the tool model, skipping FC[3] and FC[4], and
        /// computes (FC8·FC1·FC5)/(FC7·FC2·FC6). Example: FC1 = 1000, FC5 = 3 and every other term
        /// 1 gives 3000.
        /// </summary>
        public void CalculatePositionFactor()
        {
            Dictionary<int, double> parVal = new Dictionary<int, double>();
            for (int i = 1; i <= 8; i++)
            {
                if (i != 3 && i!= 4)  parVal[i] = ToolModel.GetBestParamValueAsDouble("FC[" + i + "]");
            }
            PositionUnitsFactor = (parVal[8] * parVal[1] * parVal[5]) / (parVal[7] * parVal[2] * parVal[6]);
        }

        /// <summary>
        /// Multiplies the current PositionUnitsFactor by FC[10]/FC[9], so the position factor must
        /// already be up to date. Example: 3000 with FC9 = 60 and FC10 = 1 gives 50.
        /// </summary>
        public void CalculateVelocityFactor()
        {
            double fc9 = ToolModel.GetBestParamValueAsDouble("FC[9]");
            double fc10 = ToolModel.GetBestParamValueAsDouble("FC[10]");
            VelocityUnitsFactor = PositionUnitsFactor * (fc10 / fc9);
        }

        /// <summary>
        /// Multiplies the current VelocityUnitsFactor by FC[12]/FC[11]. Example: 50 with FC11 = 1
        /// and FC12 = 2 gives 100.
        /// </summary>
        public void CalculateAccelerationFactor()
        {
            double fc11 = ToolModel.GetBestParamValueAsDouble("FC[11]");
            double fc12 = ToolModel.GetBestParamValueAsDouble("FC[12]");
            AccelerationUnitsFactor = VelocityUnitsFactor * (fc12 / fc11);
        }

        /// <summary>
        /// When TT[4] is among the pending changes and a value for it is found, it is sent on its
        /// own before the base apply runs. The method returns whatever the base apply returns.
        /// </summary>
        public override bool ApplyChangedParams()
        {
            object tt4;
            if (ToolModel.ChangedParams.Contains("TT", 4) && GetBestParamValue("TT[4]", out tt4))
            {
                ToolModel.SendParamCheckErr("TT[4]", tt4);
            }
            return base.ApplyChangedParams();
        }
        #endregion Public
        #endregion Methods
    }
}
