/*
 * Adds the fast identification settings to the velocity-plant model and derives plant gain and
 * time constant from a discrete transfer function given as numerator and denominator coefficients.
 * Orders, lengths and iteration counts are plain settable values. Minimum quality,
 * excitation-in-drive and three-state are read live from the current settings on each access.
 * CalculateGain must run before CalculateTimeConstant, because the step response is normalised by
 * plant.Gain. Frequency responses are computed by FreqRespCalc straight into the plant.
 */
using System.Windows;
using SyreLio.Core.UI.WPF.ProgressDialog;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.ErrorProcessing;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.Model.Velocity_Position
{
    public class FastIdBase : BaseModelWithVelocityPlant
    {
        #region ===> Properties
            public int FastVelocityExcitationLength { get; set; }
            public int FastVelocityDesimation { get; set; }
            public int FastVelocityIdentificationBandwidth { get; set; }

            public int FastVelocityDenOrder { get; set; }
            public int FastVelocityNumOrder { get; set; }
            public int FastVelocityDelOrder { get; set; }
            public int FastVelocityFilterOrder { get; set; }
            public int FastVelocityIterationsNumber { get; set; }

            public double FastVelocityMinQuality
            {
                get
                {
                    return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopFastIdSettings.FastVelocityMinQuality;
                }
            }

            public int FastVelPosNumOrder { get; set; }
            public int FastVelPosDenOrder { get; set; }
            public int FastVelPosDelOrder { get; set; }
            public int FastVelPosFilterOrder { get; set; }
            public int FastVelPosIterationsNumber { get; set; }
        
            public bool FastVelocityExcitationInDrive
            {
                get
                {
                    return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopFastIdSettings.ExcitationInDrive;
                }
            }

            public bool FastVelocityIsThreeState
            {
                get
                {
                    return EASApplicationContext.Instance.CurrentSettingsModel.TuningWizardToolSettings.VelocityLoopFastIdSettings.IsThreeState;
                }
            }
        #endregion
        #region ===> Methods

        #region ---> Display
            /// <summary>
            /// DC gain is the ratio of the coefficient sums, the transfer function at z = 1: for
            /// num {0.1, 0} and den {1, -0.9} it is 0.1 / 0.1 = 1. Only den.Length terms are
            /// summed, so num needs at least that many.
            /// </summary>
            public bool CalculateGain(double[] num, double[] den)
            {
                var sumNum = 0.0;
                var sumDen = 0.0;
                
                for (var i = 0; i < den.Length; i++)
                {
                    sumNum += num[i];
                    sumDen += den[i];
                }
                // A near-zero sum gives no usable gain; a negative gain is still stored in
                // plant.Gain before false is returned.
                if (MathUtils.AlmostEqual(sumNum, 0) || MathUtils.AlmostEqual(sumDen, 0))
                    return false;
                plant.Gain = sumNum / sumDen;
                if (plant.Gain < 0)
                    return false;
                return true;
            }

            /// <summary>
            /// Simulates the unit-step response one sample at a time until the output divided by
            /// plant.Gain reaches 1 - 1/e, then stores the elapsed time in seconds, with SampleTime
            /// divided by 1e6. Example: num {0, 0.1}, den {1, -0.9} and gain 1 reach 0.651 on the
            /// eleventh step, giving 10 sample periods. If 10 s pass first, 0 is stored.
            /// </summary>
            public void CalculateTimeConstant(double[] num, double[] den)
            {
                double yNew = 0.0;
                // GetYNew reads history up to index den.Length - 2, so den may have at most
                // FastVelocityDenOrder + 1 coefficients.
                double[] y = new double[FastVelocityDenOrder];
                double[] u = new double[FastVelocityDenOrder];

                // Starting one sample period below zero makes the first step count as time zero.
                double timeConst = -((double)plant.SampleTime / 1e6);
                while (yNew < 0.63212055882856)
                {
                    double yRaw = GetYNew(num, den, u, y);
                    yNew = yRaw / plant.Gain;
                    // Shifts the history one place so index 0 can take the newest output and
                    // input; the input is 1 from the first step on.
                    for (int i = FastVelocityDenOrder - 1; i != 0; i--)
                    {
                        y[i] = y[i - 1];
                        u[i] = u[i - 1];
                    }
                    y[0] = yRaw;
                    u[0] = 1;

                    timeConst += (double)plant.SampleTime / 1e6;
                    if (timeConst > 10)
                    {
                        timeConst = 0;
                        break;
                    }
                }
                plant.TimeConstant = timeConst;
            }
        #endregion
         
        #region ---> Calculations
            public void FastVelocityFrequencyResponse(double[] num, double[] den, ref int errorCode)
            {
                // Fills the plant's velocity frequency response from the given polynomials.
                FreqRespCalc.FastVelocityFrequencyResponse(plant, num, den);
            }

            public void FastVelPosFrequencyResponse(double[] numVelPos, double[] denVelPos, ref int errorCode)
            {
                FreqRespCalc.FastVelPosFrequencyResponse(plant, numVelPos, denVelPos);
            }

            /// <summary>
            /// Difference equation y = sum of num[i]·u[i-1] minus sum of den[i]·y[i-1] for i from
            /// 1. num[0] is never read, and den[0] is treated as 1 with no division by it.
            /// </summary>
            private static double GetYNew(double[] num, double[] den, double[] u, double[] y)
            {
                double referenceSignal = 0;
                double yPart = 0;
                for (int i = 1; i < den.Length; i++)
                {
                    referenceSignal += num[i] * u[i - 1];
                    yPart += den[i] * y[i - 1];
                }
                double yNew = referenceSignal - yPart;
                return yNew;
            }
            public int RemoveVelocityFeedbackFilter(FilterClass firstFilter, FilterClass secondFilter)
            {
                return A21.A21_M2(firstFilter, secondFilter, plant);
            }
        #endregion
        #endregion
    }
}
