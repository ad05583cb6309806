/*
 * Designs a position controller from the current velocity controller, two sets of scheduled
 * filters and a list of identified plants. The constructor copies limits and loop-shaping options
 * from the application's default tuning settings and sets defaults of bandwidth 40, phase margin
 * 50, gain margin 6 and scheduling by speed. MakeController packs these values into an AE5 and
 * passes it, with the controllers, filters, plants and ProgressModel, to AE1.AE1_M3, which reports
 * a status through isOk. A nonzero status is shown as a data error and rejected. A zero status is
 * accepted only if the resulting Kp is positive, and the controller is then rounded.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Windows.Forms;
using SyreLio.Tuner.A;
using SyreLio.Tuner.Model.AdvancedFilters;
using SyreLio.ErrorProcessing;
using Common.Logging;
using SyreLio.Tuner.A.AE;
using SyreLio.Tuner.A.AB;
using SyreLio.Settings.Model;
using SyreLio.Settings.Model.Tuner;
using SyreLio.Core.Model;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;
using SyreLio.Target.Model;

namespace SyreLio.Tuner.Model.PositionLoop
{
    public class PositionControllerMaker
    {
        /// <summary>
        /// Copied once from the settings at construction; the readonly fields below also keep their
        /// construction-time values.
        /// </summary>
        public readonly double MinBandwidthRatio;
        public readonly int NumberOfUnstablePoles;
        public readonly int NumberOfIntegrators;
        public readonly int ComplementarySensitivity;
        public readonly double CrossoverBandwidthFactor;
        private AE6 _progressModel;
        public List<VelocityPlantIdentClass> Plants;

        public PositionControllerMaker(PositionControllerClass controller)
        {
            PositionControllerMakerSettings Settings = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.PositionControllerMakerSettings;
            MinBandwidthRatio = Settings.MinBandwidthRatio;
            PositionController = controller;
            // Defaults that callers may overwrite before MakeController; the settings only supply
            // ControllerDelay and the readonly loop-shaping values.
            this.Bandwidth = 40;
            this.PhaseMargin = 50;
            this.GainMargin = 6;
            this.SchedulingModel = VelocityDesignScheduling.BySpeed;

            LoopShapingPositionControllerMakerSettings PositionSettings = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.LoopShapingPositionControllerMakerSettings;
            this.NumberOfUnstablePoles = PositionSettings.NumberOfUnstablePoles;
            this.NumberOfIntegrators = PositionSettings.NumberOfIntegrators;
            this.ComplementarySensitivity = PositionSettings.ComplementarySensitivity;
            this.ControllerDelay = PositionSettings.ControllerDelay;
            this.CrossoverBandwidthFactor = PositionSettings.CrossoverBandwidthFactor;
        }

        public double ControllerDelay { get; set; }

        public double Bandwidth { get; set; }

        public double PhaseMargin { get; set; }

        public double GainMargin { get; set; }

        /// <summary>
        /// Treats Bandwidth as hertz and converts it to rad/s: the default 40 gives about 251.3.
        /// </summary>
        public double BandwidthRad { get { return Bandwidth * 2 * Math.PI;  } }
        /// <summary>
        /// Degrees to radians: the default 50 gives about 0.873.
        /// </summary>
        public double PhaseMarginRad { get { return (PhaseMargin / 180) * Math.PI; } }

        public VelocityDesignScheduling SchedulingModel { get; set; }

        public VelocityControllerClass VelocityController { get; set; }

        public FilterClass[] FirstVelocityScheduledFilter { get; set; }

        public FilterClass[] SecondVelocityScheduledFilter { get; set; }

        public AE6 ProgressModel
        {
            get { return _progressModel; }
            set { _progressModel = value; }
        }

        public PositionControllerClass PositionController { get; set; }

        public bool MakeController(bool ignoreError2to12)
        {
            int isOk = 0;
            // VelocityController, both filter arrays, Plants and ProgressModel are read at call
            // time, so they are set before this call.
            var currVC = VelocityController;
            var NPC = this.PositionController;
            // Bandwidth and GainMargin each fill two fields; the integer ComplementarySensitivity
            // is cast to A14.
            var params1 = new AE5
            {
                AE2_P3 = Bandwidth,
                AE2_P1 = Bandwidth,
                AE2_P6 = this.ControllerDelay,
                AE2_P7 = this.CrossoverBandwidthFactor,
                AE2_P5 = this.GainMargin,
                AE2_P4 = this.GainMargin,
                AE2_P9 = this.NumberOfIntegrators,
                AE2_P8 = this.NumberOfUnstablePoles,
                AE2_P10 = (A14)this.ComplementarySensitivity,
                AE2_P2 = this.PhaseMargin
            };
            
            // isOk is passed by reference and stays 0 on success. Kp is then read from NPC, the
            // object handed in as PositionController.
            AE1.AE1_M3(currVC, FirstVelocityScheduledFilter, SecondVelocityScheduledFilter, NPC, Plants, params1, ProgressModel, ref isOk);

            if (isOk != 0)
            {
                log.Error(string.Format("Error back from MatlabWrapper.PositionLoopShaping: {0}", isOk));
            }
            else
            {
                log.Debug("MatlabWrapper.PositionLoopShaping is OK");
            }
            // test true means the status is treated as a failure. With ignoreError2to12, codes -12
            // to -2 pass: -5 fails both (-5 < -12) and (-5 > -2), so it goes on to the Kp check,
            // while -13 still fails. Codes with no case below, such as -1 or positive values, fail
            // without a message.
            bool test = (isOk != 0);
            if (ignoreError2to12)
            {
                test = test && ((isOk < -12) || (isOk > -2));
            }
            if (test)
            {
                switch (isOk)
                {
                    case -13:
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.DataError, true, "LoopShapingPosition");
                        break;
                    case -12:
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.DataError, true, "LoopShapingPositionScheduledCont");
                        break;
                    case -11:
                    case -10:
                    case -9:
                    case -8:
                    case -7:
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.DataError, true, "LoopShapingPositionScheduledFilt2");
                        break;
                    case -2:
                    case -3:
                    case -4:
                    case -5:
                    case -6:
                        ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.DataError, true, "LoopShapingPositionScheduledFilt1");
                        break;
                }
                return false;
            }
            // Even when the status is accepted, a Kp of zero or less rejects the design with the
            // ControllerParam message.
            if (NPC.Kp <= 0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.DataError, true, "ControllerParam");
                return false;
            }
            this.PositionController = NPC;
            // Rounding is applied only to an accepted controller.
            this.PositionController.RoundController();
            return true;
        }

        /// <summary>
        /// One logger is shared by all instances of this class.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger(typeof(PositionControllerMaker));
    }
}
