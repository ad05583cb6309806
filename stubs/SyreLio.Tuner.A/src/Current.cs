// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): current loop plant
// and controller; every response is computed plainly from the plant data and the controller values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;

namespace SyreLio.Tuner.A.AC
{
    public enum CurrentPlantIdentType
    {
        Initial,
        Plant,
        Design,
        Verification,
        Preferred,
        ExternalIdentification,
        Velocity,
        NonlinearLikeIn4130727
    }

    public enum ActivePhaseEnum
    {
        PhaseA,
        PhaseB,
        PhaseC
    }

    public class CurrentPlantFreqResponse : IFreqResp
    {
        public FrequencyResponse Resp { get; set; } = new FrequencyResponse();
    }

    /// <summary>A current plant: first-order Gain/(1 + s*TimeConstant) and its measured response.</summary>
    public class CurrentPlantIdentClass : ICloneable
    {
        public CurrentPlantIdentType IdentType { get; set; }
        public ActivePhaseEnum ActivePhase { get; set; }
        public double Gain { get; set; }
        public double TimeConstant { get; set; }
        public SortedDictionary<Freq, IFreqResp> PlantResponse { get; set; } = new SortedDictionary<Freq, IFreqResp>();
        public int PlantSize => PlantResponse?.Count ?? 0;

        public object Clone()
        {
            var copy = (CurrentPlantIdentClass)MemberwiseClone();
            copy.PlantResponse = new SortedDictionary<Freq, IFreqResp>(PlantResponse.ToDictionary(
                p => p.Key, p => (IFreqResp)new CurrentPlantFreqResponse { Resp = p.Value.Resp.Copy() }));
            return copy;
        }
    }

    /// <summary>
    /// Current PI controller Kp + Ki*Ts/(z-1); Xp6 is the pre-filter corner in Hz (0 = none), Xp5 the
    /// slope limit.
    /// </summary>
    public class CurrentControllerClass : BaseExtendedController
    {
        public CurrentControllerClass() : base(0) { }

        public int Xp5 { get; set; }
        public int Xp6 { get; set; }
        public int Xa1 { get; set; }
        public int Xa2 { get; set; }
        public int Xa3 { get; set; }

        public bool VerifyControllerPresentation() =>
            Kp > 0 && Ki >= 0 && SampleTime > 0 && Xp5 >= 0 && Xp6 >= 0 && !double.IsNaN(Kp) && !double.IsNaN(Ki);

        internal Complex Controller(double w) => Num.Pi(Kp, Ki, w, SampleTimeSec);

        /// <summary>First-order pre-filter A/(z-B) with unity DC gain.</summary>
        internal Complex PreFilter(double w)
        {
            if (Xp6 <= 0 || SampleTime <= 0) return Complex.One;
            double b = Math.Exp(-2 * Math.PI * Xp6 * SampleTimeSec);
            return (1 - b) / (Complex.FromPolarCoordinates(1, w * SampleTimeSec) - b);
        }
    }
}
