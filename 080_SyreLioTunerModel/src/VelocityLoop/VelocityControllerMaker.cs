using System;
using System.Collections.Generic;
using SyreLio.ErrorProcessing;
using SyreLio.Settings.Model.Tuner;
using SyreLio.Core.Model;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AG;
using AE = SyreLio.Tuner.A.AE;

namespace SyreLio.Tuner.Model.VelocityLoop
{
    /// <summary>
    /// Velocity Controller Maker model
    /// </summary>
    public class VelocityControllerMaker
    {
        #region Public Methods

        /// <summary>
        /// Creates the controller from the plant models
        /// </summary>
        /// <returns>true if a valid controller was made, otherwise false</returns>
        public bool MakeController(bool ignoreError6and10 = true)
        {
            // The solver reports failure through this value; 0 means success.
            int error = 0;

            AE.AE4 algorithmArgs = new AE.AE4();
            ((AE.AE2) algorithmArgs).AE2_P1 = (double) Bandwidth;
            ((AE.AE2) algorithmArgs).AE2_P2 = (double) PhaseMargin;
            ((AE.AE2) algorithmArgs).AE2_P5 = GainMargin;
            ((AE.AE2) algorithmArgs).AE2_P4 = GainMargin;
            ((AE.AE2) algorithmArgs).AE2_P6 = ControllerDelay;
            ((AE.AE2) algorithmArgs).AE2_P7 = CrossoverBandwidthFactor;
            ((AE.AE2) algorithmArgs).AE2_P8 = NumberOfUnstablePoles;
            ((AE.AE2) algorithmArgs).AE2_P9 = NumberOfIntegrators;
            ((AE.AE2) algorithmArgs).AE2_P10 = (A14) ComplementarySensitivity;
            // The normalized band edges are converted to frequencies using the controller's sample
            // time.
            algorithmArgs.AE4_P1 = ConvertFromNoDimToFreq(LowFrequency, Controller.SampleTimeSec);
            algorithmArgs.AE4_P2 = ConvertFromNoDimToFreq(HighFrequency, Controller.SampleTimeSec);
            algorithmArgs.AE4_P3 = Objective;
            ((AE.AE2) algorithmArgs).AE2_P3 = (double) Controller.SampleTimeSec;

            AE.AE1.AE1_M2(Plants, Controller, (AE.AE2) algorithmArgs, ProgressModel,
                ref error);

            // AE6_P3 on the progress model ends the design with false and shows no message.
            if (ProgressModel.AE6_P3)
            {
                return false;
            }

            // With ignoreError6and10, codes -6 and -10 are treated as success. Otherwise any
            // nonzero code fails, and only -11, -6 and -10 show a message.
            if (error != 0 && (ignoreError6and10 && (error != -6 && error != -10) || ignoreError6and10 == false))
            {
                if (error == -11)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Invalid, true, "VelLoopShapingFailed");
                }
                else if (error == -10 || error == -6)
                {
                    ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Invalid, true, "VelLoopShapingFailedSched");
                }
                return false;
            }
            
            // Even when the solver succeeds, a non-positive Kp or Ki is rejected.
            if (Controller.Kp <= 0.0 || Controller.Ki <= 0.0)
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Invalid, true, "ControllerParam");
                return false;
            }

            // The controller is rounded only once it has been accepted.
            Controller.RoundController();
            return true;
        }

        /// <summary>
        /// Converts normalized frequency to frequency domain
        /// </summary>
        private Freq ConvertFromNoDimToFreq(double noDimFreq, double sampleTime)
        {
            // Here 1.0 is taken as the Nyquist frequency. For example, 0.5 with a 1e-4 s sample
            // time gives 0.5/(2e-4) = 2500.
            return (Freq) ((double) noDimFreq / (2.0 *  sampleTime));
        }

        /// <summary>
        /// Computes the discrete convolution of two sequences.
        /// Convolution is basically taking two functions, rotating one 180 degrees,
        /// then sliding along the other function, evaluating the sum of point-multiplies in overlap.
        /// </summary>
        /// <param name="x"> the rotated function</param>
        /// <param name="h">the sliding function</param>
        /// <param name="y">the result</param>
        public static void Convolution(double[] x, double[] h, out double[] y)
        {
            // Both inputs are zero-padded to the combined length, so reads past either input's end
            // return 0.
            double[] x2 = new double[x.Length + h.Length];
            double[] h2 = new double[h.Length + x.Length];
            // The full convolution has x.Length + h.Length - 1 points; for example, 3 and 2 inputs
            // give 4.
            y = new double[x.Length + h.Length - 1];

            for (int i = 0; i < (x.Length + h.Length); i++)
            {
                if (i < x.Length)
                    x2[i] = x[i];
                if (i < h.Length)
                    h2[i] = h[i];
            }

            for (int i = 0; i < (x.Length + h.Length - 1); i++)
            {
                // j runs only over x, and the loop stops once i - j is negative, so h2 is never
                // read at a negative index.
                for (int j = 0; j < x.Length; j++)
                {
                    if ((i - j) < 0)
                        break;
                    y[i] = y[i] + x2[j] * h2[i - j];
                }
            }
        }

        /// <summary>
        /// Returns an array of frequencies evenly spaced on a logarithmic scale between the first and the last frequency.
        /// </summary>
        public static double[] FrequencyArrayGenerator(double firstFrequency, double lastFrequency, int capacity)
        {
            // null is returned for a zero capacity, for a bound below 1, or for a reversed range.
            // Equal bounds are allowed and give a constant array.
            if (capacity < 1 || firstFrequency < 1.0 || lastFrequency < 1.0 || lastFrequency - firstFrequency < 0.0)
            {
                return null;
            }

            double[] frequencyValues = new double[capacity];
            firstFrequency = Math.Log10(firstFrequency);
            lastFrequency = Math.Log10(lastFrequency);
            if (capacity == 1)
            {
                // A single point is placed at the geometric mean. For example, 10 and 1000 give
                // 100.
                frequencyValues[0] = Math.Pow(10.0, (firstFrequency + lastFrequency)/2.0);
            }
            else
            {
                for (int i = 0; i < capacity - 1; ++i)
                {
                    frequencyValues[i] = Math.Pow(10.0,
                                                             firstFrequency + (double) i*(lastFrequency - firstFrequency)/
                                                             (double) (capacity - 1));
                }
                // The last point is set directly, so the upper bound is hit exactly despite
                // floating-point steps.
                frequencyValues[capacity - 1] = Math.Pow(10.0, lastFrequency);
            }

            return frequencyValues;
        }

        #endregion

        #region Private Fields

        private AE.AE6 _progressModel;

        #endregion

        #region Constructor

        /// <summary>
        /// A constructor that receives a velocity controller and does default initializations
        /// </summary>
        /// <param name="controller"> the controller to build</param>
        public VelocityControllerMaker(VelocityControllerClass controller)
        {
            Controller = controller;
            // The defaults are a bandwidth of 1800, a phase margin of 50 and a gain margin of 6.
            // The shaping limits are read once from the application settings.
            Bandwidth = 1800;
            PhaseMargin = 50;
            GainMargin = 6;
            SchedulingModel = AdvancedFilters.VelocityDesignScheduling.BySpeed;


            var loopShapingVelocityControllerFilterSettings = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.LoopShapingVelocityControllerMakerSettings;
            NumberOfUnstablePoles = loopShapingVelocityControllerFilterSettings.NumberOfUnstablePoles;
            NumberOfIntegrators = loopShapingVelocityControllerFilterSettings.NumberOfIntegrators;
            ComplementarySensitivity = loopShapingVelocityControllerFilterSettings.ComplementarySensitivity;
            ControllerDelay = loopShapingVelocityControllerFilterSettings.ControllerDelay;
            CrossoverBandwidthFactor = loopShapingVelocityControllerFilterSettings.CrossoverBandwidthFactor;
            HighFrequency = loopShapingVelocityControllerFilterSettings.HighFrequency;
            LowFrequency = loopShapingVelocityControllerFilterSettings.LowFrequency;

            var velocityControllerMakerSettings = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.VelocityControllerMakerSettings;
            FrequencyArrayCapacity = velocityControllerMakerSettings.VelocityControllerFrequencyArrayCapacity;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Controller delay - Tr
        /// </summary>
        public double ControllerDelay { get; set; }

        /// <summary>
        /// Bandwidth - Bw
        /// </summary>
        public double Bandwidth { get; set; }

        /// <summary>
        /// P.M.
        /// </summary>
        public double PhaseMargin { get; set; }

        /// <summary>
        /// Gain Margin
        /// </summary>
        public double GainMargin { get; set; }

        /// <summary>
        /// The priority between the reducing of the influence of noise and 
        /// disturbance(Disturbance Rejection), or improved command tracking(Command Tracking)
        /// or maximum robustness to unmodeled plant dynamics(Robustness).
        /// </summary>
        public VelocityDesignObjective Objective { get; set; }

        /// <summary>
        /// Returns the objective value to be marshalled for Matlab
        /// </summary>
        public int MatlabObjective
        {   get
            {
                switch (Objective)
                {
                    // Both DisturbanceRejection and Optimal map to 2. Any other value throws.
                    case VelocityDesignObjective.CommandTracking: return 0;
                    case VelocityDesignObjective.DisturbanceRejection: return 2;
                    case VelocityDesignObjective.Robustness: return 1;
                    case VelocityDesignObjective.Optimal: return 2;
                    default: throw new ApplicationException("Invalid Objective Type");
                }   
            }   
        }

        public readonly int FrequencyArrayCapacity;

        /// <summary>
        /// The number of unstable poles
        /// </summary>
        public readonly int NumberOfUnstablePoles;

        /// <summary>
        /// The number of integrators
        /// </summary>
        public readonly int NumberOfIntegrators;

        /// <summary>
        /// The complementary sensitivity
        /// </summary>
        public readonly int ComplementarySensitivity;

        /// <summary>
        /// The crossover bandwidth
        /// </summary>
        public readonly double CrossoverBandwidthFactor;

        /// <summary>
        /// The high range for the frequency range
        /// </summary>
        public readonly double HighFrequency;

        /// <summary>
        /// The low range for the frequency range
        /// </summary>
        public readonly double LowFrequency;

        /// <summary>
        /// Sets or retrieves the scheduling model
        /// </summary>
        public AdvancedFilters.VelocityDesignScheduling SchedulingModel { get; set; }

        public AE.AE6 ProgressModel
        {
            get { return _progressModel; }
            set { _progressModel = value; }
        }

        /// <summary>
        /// The plant model between the output of the current loop 
        /// (torque reference) and the motor velocity feedback signal
        /// </summary>
        public List<VelocityPlantIdentClass> Plants;

        /// <summary>
        /// Sets or retrieves the controller to build
        /// </summary>
        public VelocityControllerClass Controller { get; set; }

        #endregion
    }
}
