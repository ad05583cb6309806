// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): the shared value
// types and the plain complex-arithmetic helpers; every result is computed plainly from its inputs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SyreLio.Tuner.A.AB;

namespace SyreLio.Tuner.A
{
    /// <summary>A frequency in Hz; W is the same frequency in rad/s.</summary>
    public struct Freq : IComparable<Freq>, IComparable, IEquatable<Freq>
    {
        public Freq(double f) { F = f; }
        public double F { get; }
        public double W => 2 * Math.PI * F;
        public static implicit operator Freq(double f) => new Freq(f);
        public int CompareTo(Freq other) => F.CompareTo(other.F);
        public int CompareTo(object obj) => obj is Freq f ? CompareTo(f) : 1;
        public bool Equals(Freq other) => F.Equals(other.F);
        public override bool Equals(object obj) => obj is Freq f && Equals(f);
        public override int GetHashCode() => F.GetHashCode();
        public override string ToString() => F.ToString();
    }

    /// <summary>One point of a response: magnitude in dB, phase in degrees.</summary>
    public class FrequencyResponse
    {
        public double Magnitude { get; set; }
        public double Phase { get; set; }
        internal FrequencyResponse Copy() => new FrequencyResponse { Magnitude = Magnitude, Phase = Phase };
    }

    public interface IFreqResp
    {
        FrequencyResponse Resp { get; }
    }

    public enum A14 { }

    public class BaseControllerClass
    {
        public const int ScheduledCount = 63;
        public double Kp { get; set; }
        /// <summary>Sample time in microseconds.</summary>
        public int SampleTime { get; set; }
        public double SampleTimeSec => SampleTime / 1e6;
        public int Scheduling { get; set; }
        public double[] KpScheduled { get; set; } = new double[ScheduledCount];
        public FilterClass[] Filters { get; set; }

        protected BaseControllerClass(int filters)
        {
            Filters = Enumerable.Range(0, filters).Select(i => new FilterClass()).ToArray();
        }

        /// <summary>Rounds the gains to the single precision the drive keeps.</summary>
        public virtual void RoundController()
        {
            Kp = (float)Kp;
            for (int i = 0; i < KpScheduled.Length; i++) KpScheduled[i] = (float)KpScheduled[i];
        }

        internal static double Pick(double plain, double[] scheduled, int scheduling, int index)
        {
            int i = scheduling == 1 ? 0 : index;
            return scheduling > 0 && scheduled != null && i >= 0 && i < scheduled.Length ? scheduled[i] : plain;
        }

        internal FilterStruct[] FilterStructs() => Filters.Select(f => f?.ConvertToStruct() ?? new FilterStruct()).ToArray();

        internal void FromStruct(double kp, int sampleTime, int scheduling, double[] kpScheduled, FilterStruct[] filters)
        {
            Kp = kp;
            SampleTime = sampleTime;
            Scheduling = scheduling;
            if (kpScheduled != null) KpScheduled = (double[])kpScheduled.Clone();
            for (int i = 0; i < Math.Min(filters?.Length ?? 0, Filters.Length); i++) Filters[i] = FilterClass.ConvertFromStruct(filters[i]);
        }
    }

    public class BaseExtendedController : BaseControllerClass
    {
        public double Ki { get; set; }
        public double[] KiScheduled { get; set; } = new double[ScheduledCount];

        protected BaseExtendedController(int filters) : base(filters) { }

        public override void RoundController()
        {
            base.RoundController();
            Ki = (float)Ki;
            for (int i = 0; i < KiScheduled.Length; i++) KiScheduled[i] = (float)KiScheduled[i];
        }
    }

    internal static class Num
    {
        public static Complex C(FrequencyResponse r) =>
            r == null ? Complex.One : Complex.FromPolarCoordinates(Math.Pow(10, r.Magnitude / 20), r.Phase * Math.PI / 180);

        public static void Set(FrequencyResponse r, Complex c)
        {
            r.Magnitude = 20 * Math.Log10(c.Magnitude);
            r.Phase = c.Phase * 180 / Math.PI;
        }

        /// <summary>Discrete PI: Kp + Ki*Ts/(z-1), z = e^(jwTs); continuous when Ts is 0.</summary>
        public static Complex Pi(double kp, double ki, double w, double ts) => kp + ki * Integrator(w, ts);

        public static Complex Integrator(double w, double ts) =>
            ts > 0 ? ts / (Complex.FromPolarCoordinates(1, w * ts) - 1) : 1 / (Complex.ImaginaryOne * w);

        static Complex SecondOrder(double f, double zeta, Complex s)
        {
            double w = 2 * Math.PI * f;
            return s * s + 2 * zeta * w * s + w * w;
        }

        public static Complex Filter(FilterClass f, double w)
        {
            if (f == null || f.Params == null || f.Params.Length < 4 || f.Params[0] <= 0) return Complex.One;
            var s = Complex.ImaginaryOne * w;
            double[] p = f.Params;
            double w0 = 2 * Math.PI * p[0];
            double zeta = p[1] > 0 ? p[1] : 0.5;
            switch (f.Type)
            {
                case FilterType.NoFilter: return Complex.One;
                case FilterType.LowPass: return 1 / (1 + s / w0);
                case FilterType.HighPass: return (s / w0) / (1 + s / w0);
                case FilterType.Notch: return SecondOrder(p[0], zeta * Math.Pow(10, -Math.Abs(p[2]) / 20), s) / SecondOrder(p[0], zeta, s);
                case FilterType.Band_Pass: return 2 * zeta * w0 * s / SecondOrder(p[0], zeta, s);
                case FilterType.Filter2ndOrder: return w0 * w0 / SecondOrder(p[0], zeta, s);
                default:
                    if (p[2] <= 0) return w0 * w0 / SecondOrder(p[0], zeta, s);
                    double wd = 2 * Math.PI * p[2];
                    return SecondOrder(p[0], zeta, s) / SecondOrder(p[2], p[3] > 0 ? p[3] : 0.5, s) * (wd * wd) / (w0 * w0);
            }
        }

        public static Complex Filters(IEnumerable<FilterClass> filters, double w) =>
            filters.Aggregate(Complex.One, (acc, f) => acc * Filter(f, w));

        public static double[] LogSpace(double from, double to, int count)
        {
            from = Math.Max(from, 1e-3);
            to = Math.Max(to, from);
            count = Math.Max(count, 2);
            return Enumerable.Range(0, count).Select(i => from * Math.Pow(to / from, i / (double)(count - 1))).ToArray();
        }

        /// <summary>Value of a stored response at w, interpolated on log frequency.</summary>
        public static Complex At<T>(SortedDictionary<Freq, T> resp, Func<T, FrequencyResponse> pick, double w)
        {
            double f = w / (2 * Math.PI);
            var pts = resp.ToList();
            if (pts.Count == 0) return Complex.One;
            if (f <= pts[0].Key.F) return C(pick(pts[0].Value));
            for (int i = 1; i < pts.Count; i++)
            {
                if (f > pts[i].Key.F) continue;
                double t = Math.Log(f / pts[i - 1].Key.F) / Math.Log(pts[i].Key.F / pts[i - 1].Key.F);
                FrequencyResponse a = pick(pts[i - 1].Value), b = pick(pts[i].Value);
                return C(new FrequencyResponse { Magnitude = a.Magnitude + t * (b.Magnitude - a.Magnitude), Phase = a.Phase + t * (b.Phase - a.Phase) });
            }
            return C(pick(pts[pts.Count - 1].Value));
        }

        /// <summary>
        /// Closed loop -3 dB bandwidth (Hz), phase margin (deg) and gain margin (dB) of an open loop
        /// sampled at increasing frequencies; false when the loop never crosses 0 dB.
        /// </summary>
        public static bool Margins(IList<double> f, IList<Complex> l, out double bw, out double pm, out double gm)
        {
            bw = 0; pm = 0; gm = double.PositiveInfinity;
            bool crossed = false;
            for (int i = 0; i < l.Count; i++)
            {
                if (bw == 0 && (l[i] / (1 + l[i])).Magnitude < Math.Sqrt(0.5)) bw = f[i];
                if (!crossed && i > 0 && l[i - 1].Magnitude >= 1 && l[i].Magnitude < 1)
                {
                    crossed = true;
                    pm = 180 - Math.Abs(l[i].Phase * 180 / Math.PI);
                }
                if (i > 0 && l[i].Real < 0 && Math.Sign(l[i].Imaginary) != Math.Sign(l[i - 1].Imaginary))
                    gm = Math.Min(gm, -20 * Math.Log10(l[i].Magnitude));
            }
            return crossed;
        }

        /// <summary>Makes the phases continuous along frequency.</summary>
        public static void Unwrap(IEnumerable<FrequencyResponse> resps)
        {
            FrequencyResponse prev = null;
            foreach (var r in resps)
            {
                if (prev != null)
                {
                    double d = r.Phase - prev.Phase;
                    while (d > 180) d -= 360;
                    while (d < -180) d += 360;
                    r.Phase = prev.Phase + d;
                }
                prev = r;
            }
        }

        /// <summary>Circular mean of angles given in counts of one period.</summary>
        public static double AngleMean(IEnumerable<double> counts, int period)
        {
            double s = 0, c = 0;
            foreach (double a in counts) { s += Math.Sin(2 * Math.PI * a / period); c += Math.Cos(2 * Math.PI * a / period); }
            double m = Math.Atan2(s, c) * period / (2 * Math.PI);
            return m < 0 ? m + period : m;
        }

        public static double AngleDiff(double a, double b, int period)
        {
            double d = (a - b) % period;
            if (d > period / 2.0) d -= period;
            if (d < -period / 2.0) d += period;
            return d;
        }
    }
}
