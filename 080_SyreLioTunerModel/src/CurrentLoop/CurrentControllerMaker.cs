/*
 * Base for current-loop controller synthesis. The constructor sets a default Bandwidth of 2500 and
 * PhaseMargin of 52, and copies four tuning constants from the default settings model. The gain
 * and setting properties forward to the wrapped CurrentControllerClass, so a subclass's
 * MakeController writes its results straight into that object. A static Convolution helper
 * multiplies coefficient arrays.
 */
using System.Collections.Generic;
using SyreLio.Tuner.A;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AE;
using SyreLio.Core.Model;

namespace SyreLio.Tuner.Model.CurrentLoop
{
    /// <summary>
    /// Abstraction for the Current loop synthesis
    /// </summary>
    public abstract class CurrentControllerMaker
    {
        public List<CurrentPlantIdentClass> Plants;
        /// <summary>
        /// The internal model used for synthesis
        /// </summary>
        private AE6 _progressModel;
        
        /// <summary>
        /// These are set once in the constructor from the default settings model, so changing the
        /// settings afterwards does not affect an existing maker.
        /// </summary>
        public readonly double SafetyFactor;
        public readonly double MaxOvershoot;
        public readonly int kddt;
        public readonly double FrequencyDecreaseFactor;


        protected CurrentControllerMaker(CurrentControllerClass controller)
        {
            Bandwidth = 2500;
            PhaseMargin = 52;
            Controller = controller;
            var sett = EASApplicationContext.Instance.DefaultSettingsModel.TuningWizardToolSettings.CurrentControllerMakerSettings;
            SafetyFactor = sett.SafetyFactor;
            MaxOvershoot = sett.MaxOvershoot;
            kddt = sett.Kddt;
            FrequencyDecreaseFactor = sett.FrequencyDecreaseFactor;
        }

        /// <summary>
        /// The closed loop desired bandwidth, in [Hz]
        /// </summary>
        public int Bandwidth { get; set; }

        /// <summary>
        /// The desired Phase Margin, in [degree]
        /// </summary>
        public int PhaseMargin { get; set; }

        public CurrentControllerClass Controller { get; set; }
        /// <summary>
        /// These properties read and write Controller directly, so a null Controller makes them
        /// throw NullReferenceException.
        /// </summary>
        public double Kp
        {
            get { return Controller.Kp; }
            set { Controller.Kp = value; }
        }

        public double Ki
        {
            get { return Controller.Ki; }
            set { Controller.Ki = value; }
        }

        public int Xp6
        {
            get { return Controller.Xp6; }
            set { Controller.Xp6 = value; }
        }

        public int Xp5
        {
            get { return Controller.Xp5; }
            set { Controller.Xp5 = value; }
        }

        public int Xa1
        {
            get { return Controller.Xa1; }
            set { Controller.Xa1 = value; }
        }
        public int Xa2
        {
            get { return Controller.Xa2; }
            set { Controller.Xa2 = value; }
        }

        public int Xa3
        {
            get { return Controller.Xa3; }
            set { Controller.Xa3 = value; }
        }

        public int SampleTime
        {
            get { return Controller.SampleTime; }
            set { Controller.SampleTime = value; }
        }

        public AE6 ProgressModel
        {
            get { return _progressModel; }
            set { _progressModel = value; }
        }
        /// <summary>
        /// Run the synthesis, and as a result the controller should be filled with new values
        /// </summary>
        /// <returns></returns>
        public abstract bool MakeController();

        /// <summary>
        /// Computes a full linear convolution; y has x.Length + h.Length - 1 samples. For example,
        /// x {1,2} and h {1,1} give y {1,3,2}, the coefficients of (1+2z)(1+z). Two empty inputs
        /// make the length -1, and the allocation throws.
        /// </summary>
        public static void Convolution(double[] x, double[] h, out double[] y)
        {
            // Because of the zero padding, second[n - m] is 0 once n - m passes the end of h, so
            // no extra bounds test is needed.
            var first = new double[x.Length + h.Length];
            var second = new double[h.Length + x.Length];
            y = new double[x.Length + h.Length - 1];

            for (var n = 0; n < (x.Length + h.Length); n++)
            {
                if (n < x.Length)
                    first[n] = x[n];
                if (n < h.Length)
                    second[n] = h[n];
            }
            for (var n = 0; n < (x.Length + h.Length - 1); n++)
            {
                for (var m = 0; m < x.Length; m++)
                {
                    // Stops once m exceeds n, since later terms would index h at negative
                    // positions.
                    if (n - m < 0) break;
                    y[n] = y[n] + (first[m] * second[n - m]);
                }
            }
        }
    }
}
