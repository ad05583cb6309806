// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): controller design
// and achieved performance. The gains come plainly from the bandwidth and phase margin asked for and
// the plants' responses at that frequency; the margins are read off the computed open loops.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.A.AE
{
    public class AE2
    {
        public double AE2_P1, AE2_P2, AE2_P3, AE2_P4, AE2_P5, AE2_P6, AE2_P7;
        public int AE2_P8, AE2_P9;
        public A14 AE2_P10;
    }

    public class AE4 : AE2
    {
        public Freq AE4_P1, AE4_P2;
        public VelocityDesignObjective AE4_P3;
    }

    public class AE5 : AE2 { }

    /// <summary>Progress of a design: percent done, the step it is reported in, and a stop flag.</summary>
    public class AE6
    {
        public int AE6_P1 { get; set; }
        public int AE6_P2 { get; set; }
        public bool AE6_P3 { get; set; }
        public event EventHandler AE6_E1;
        public event EventHandler AE6_E2;
        public event EventHandler AE6_E3;

        internal static void Start(AE6 p)
        {
            if (p == null) return;
            p.AE6_P1 = 0;
            p.AE6_E2?.Invoke(p, EventArgs.Empty);
        }

        internal static void Report(AE6 p, int percent)
        {
            if (p == null || percent - p.AE6_P1 < Math.Max(p.AE6_P2, 1)) return;
            p.AE6_P1 = percent;
            p.AE6_E1?.Invoke(p, EventArgs.Empty);
        }

        internal static void Done(AE6 p)
        {
            if (p == null) return;
            Report(p, 100);
            p.AE6_E3?.Invoke(p, EventArgs.Empty);
        }
    }

    public static class AE1
    {
        /// <summary>
        /// Velocity PI: at the crossover (bandwidth times the crossover factor, kept inside the band
        /// AE4_P1..AE4_P2) the loop of the plant with the highest gain gets 0 dB and the phase margin
        /// asked for. Errors: -11 no valid design, -6 gain margin below AE2_P4 on some plant, -10
        /// closed loop peak above AE2_P10 dB.
        /// </summary>
        public static void AE1_M2(List<VelocityPlantIdentClass> plants, VelocityControllerClass controller, AE2 args, AE6 progress, ref int error)
        {
            AE6.Start(progress);
            double fc = args.AE2_P1 * (args.AE2_P7 > 0 ? args.AE2_P7 : 1);
            if (args is AE4 band && band.AE4_P2.F > band.AE4_P1.F && band.AE4_P1.F > 0)
                fc = Math.Min(Math.Max(fc, band.AE4_P1.F), band.AE4_P2.F);
            double w = 2 * Math.PI * fc, ts = controller.SampleTimeSec;
            Complex delay = Complex.FromPolarCoordinates(1, -w * args.AE2_P6 * ts);
            var loops = (plants ?? new List<VelocityPlantIdentClass>()).Where(p => p.PlantSize > 0)
                .Select(p => Num.At(p.PlantResponse, r => r.Resp, w) * Num.Filters(controller.Filters, w) * delay).ToList();
            AE6.Report(progress, 30);
            error = -11;
            if (loops.Count > 0 && progress?.AE6_P3 != true)
            {
                Complex plant = loops.OrderByDescending(l => l.Magnitude).First();
                double phase = Math.Min(Math.Max(-180 + args.AE2_P2 - plant.Phase * 180 / Math.PI, -85), 0);
                Complex target = Complex.FromPolarCoordinates(1 / plant.Magnitude, phase * Math.PI / 180);
                Complex g = Num.Integrator(w, ts);
                double ki = g.Imaginary != 0 ? target.Imaginary / g.Imaginary : 0, kp = target.Real - ki * g.Real;
                if (kp > 0 && ki > 0 && !double.IsNaN(kp))
                {
                    controller.Kp = kp;
                    controller.Ki = ki;
                    error = Check(plants.Where(p => p.PlantSize > 0).Select(p => p.Points.Select(x => new KeyValuePair<double, Complex>(x.Key.F,
                        Num.Pi(kp, ki, x.Key.W, ts) * Num.Filters(controller.Filters, x.Key.W) * Num.C(x.Value.Resp) * Complex.FromPolarCoordinates(1, -x.Key.W * args.AE2_P6 * ts)))), args);
                }
            }
            AE6.Done(progress);
        }

        /// <summary>
        /// Position P gain: at the bandwidth asked for, the loop of the position plant (closed velocity
        /// loop times position per velocity) with the highest gain gets 0 dB. Errors: -13 no valid
        /// design, -2 gain margin below AE2_P4, -12 closed loop peak above AE2_P10 dB.
        /// </summary>
        public static void AE1_M3(VelocityControllerClass velocityController, FilterClass[] firstScheduledFilter, FilterClass[] secondScheduledFilter,
            PositionControllerClass positionController, List<VelocityPlantIdentClass> plants, AE5 args, AE6 progress, ref int error)
        {
            AE6.Start(progress);
            double w = 2 * Math.PI * args.AE2_P1;
            Func<VelPlantFreqResponse, double, Complex> posPlant = (r, wx) =>
            {
                Complex l = velocityController.Open(r, wx, -1);
                return l / (1 + l) / velocityController.Feedback(wx) * Num.C(r.RespVelPos) * Num.Filters(positionController.Filters, wx);
            };
            var valid = (plants ?? new List<VelocityPlantIdentClass>()).Where(p => p.PlantSize > 0).ToList();
            AE6.Report(progress, 30);
            error = -13;
            if (valid.Count > 0 && progress?.AE6_P3 != true)
            {
                double worst = valid.Max(p => posPlant(Interpolated(p, w), w).Magnitude);
                if (worst > 0 && !double.IsInfinity(worst))
                {
                    positionController.Kp = 1 / worst;
                    error = Check(valid.Select(p => p.Points.Select(x => new KeyValuePair<double, Complex>(x.Key.F, positionController.Kp * posPlant(x.Value, x.Key.W)))), args);
                    if (error == -6) error = -2;
                    if (error == -10) error = -12;
                }
            }
            AE6.Done(progress);
        }

        static VelPlantFreqResponse Interpolated(VelocityPlantIdentClass p, double w)
        {
            var r = new VelPlantFreqResponse();
            Num.Set(r.Resp, Num.At(p.PlantResponse, x => x.Resp, w));
            Num.Set(r.RespVelPos, Num.At(p.PlantResponse, x => ((VelPlantFreqResponse)x).RespVelPos, w));
            return r;
        }

        static int Check(IEnumerable<IEnumerable<KeyValuePair<double, Complex>>> loops, AE2 args)
        {
            foreach (var loop in loops.Select(l => l.ToList()))
            {
                Num.Margins(loop.Select(x => x.Key).ToList(), loop.Select(x => x.Value).ToList(), out _, out _, out double gm);
                if (gm < args.AE2_P4) return -6;
                if ((int)args.AE2_P10 > 0 && loop.Any(x => 20 * Math.Log10((x.Value / (1 + x.Value)).Magnitude) > (int)args.AE2_P10)) return -10;
            }
            return 0;
        }
    }
}

namespace SyreLio.Tuner.A.AA
{
    /// <summary>Achieved current loop bandwidth (Hz) and phase margin (deg): the worst over the plants.</summary>
    public static class AA1
    {
        public static int AA1_M1(List<CurrentPlantIdentClass> plants, CurrentControllerClass controller, ref double bandwidth, ref double phaseMargin)
        {
            var loops = plants.Select(p => p.PlantResponse.Select(x => new KeyValuePair<double, Complex>(x.Key.F, controller.Controller(x.Key.W) * Num.C(x.Value.Resp))));
            return Worst(loops, ref bandwidth, ref phaseMargin, out _);
        }

        internal static int Worst(IEnumerable<IEnumerable<KeyValuePair<double, Complex>>> loops, ref double bandwidth, ref double phaseMargin, out double gainMargin)
        {
            double bwMin = double.MaxValue, pmMin = double.MaxValue;
            gainMargin = double.PositiveInfinity;
            foreach (var loop in loops.Select(l => l.ToList()))
            {
                if (!Num.Margins(loop.Select(x => x.Key).ToList(), loop.Select(x => x.Value).ToList(), out double bw, out double pm, out double gm))
                    return -1;
                bwMin = Math.Min(bwMin, bw);
                pmMin = Math.Min(pmMin, pm);
                gainMargin = Math.Min(gainMargin, gm);
            }
            if (bwMin == double.MaxValue) return -1;
            bandwidth = bwMin;
            phaseMargin = pmMin;
            return 0;
        }
    }

    /// <summary>Achieved position loop bandwidth, phase and gain margin over the position plants.</summary>
    public static class AA2
    {
        public static void AA2_M1(PositionControllerClass controller, List<PositionPlantIdentClass> plants, int schedulingIndex,
            ref double bandwidth, ref double phaseMargin, ref double gainMargin, ref int usedSchedulingIndex, ref int status)
        {
            var loops = plants.Select(p => p.Plant.Points.Select(x =>
                new KeyValuePair<double, Complex>(x.Key.F, controller.Forward(x.Key.W, schedulingIndex) * Num.C(x.Value.RespPosition))));
            status = AA1.Worst(loops, ref bandwidth, ref phaseMargin, out double gm);
            gainMargin = gm;
            usedSchedulingIndex = controller.Scheduling > 0 ? schedulingIndex : -1;
        }
    }

    /// <summary>Achieved velocity loop bandwidth, phase and gain margin over the plants.</summary>
    public static class AA3
    {
        public static void AA3_M1(VelocityControllerClass controller, List<VelocityPlantIdentClass> plants, int schedulingIndex,
            ref double bandwidth, ref double phaseMargin, ref double gainMargin, ref int usedSchedulingIndex, ref int status)
        {
            var loops = plants.Select(p => p.Points.Select(x => new KeyValuePair<double, Complex>(x.Key.F, controller.Open(x.Value, x.Key.W, schedulingIndex))));
            status = AA1.Worst(loops, ref bandwidth, ref phaseMargin, out double gm);
            gainMargin = gm;
            usedSchedulingIndex = controller.Scheduling > 0 ? schedulingIndex : -1;
        }
    }
}
