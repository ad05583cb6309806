// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): chart responses of
// plants, controllers and loops, computed plainly from the plant data and the controller values.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.A.AC;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.A
{
    /// <summary>A plant wrapper shown in charts.</summary>
    public class A23 : BasePlantWrapper
    {
        public A23() { }
        public A23(string name, System.Windows.Media.Color color) : base(name, color) { }
    }

    /// <summary>Current controller response: plot 0 controller, 1 pre-filter, other both.</summary>
    public static class A11
    {
        public static void A11_M1(CurrentControllerClass controller, int plotType, int count, Freq min, Freq max, ref SortedDictionary<Freq, FrequencyResponse> result)
        {
            result = new SortedDictionary<Freq, FrequencyResponse>();
            foreach (double f in Num.LogSpace(min.F, max.F, count))
            {
                double w = 2 * Math.PI * f;
                Complex c = plotType == 0 ? controller.Controller(w) : plotType == 1 ? controller.PreFilter(w) : controller.Controller(w) * controller.PreFilter(w);
                var r = new FrequencyResponse();
                Num.Set(r, c);
                result[f] = r;
            }
        }
    }

    /// <summary>Current loop responses written over each plant's Resp.</summary>
    public static class A12Algorithm
    {
        /// <summary>Plot 0 open loop, 1 closed loop, 2 closed loop with pre-filter, 3 plant, other sensitivity.</summary>
        public static void CalculateOpenClosedLoopsAll(CurrentControllerClass controller, List<CurrentPlantIdentClass> plants, int plotType)
        {
            foreach (var point in plants.SelectMany(p => p.PlantResponse))
            {
                double w = point.Key.W;
                Complex p = Num.C(point.Value.Resp), l = controller.Controller(w) * p;
                Complex r = plotType == 0 ? l : plotType == 1 ? l / (1 + l) : plotType == 2 ? l / (1 + l) * controller.PreFilter(w) : plotType == 3 ? p : 1 / (1 + l);
                Num.Set(point.Value.Resp, r);
            }
        }
    }

    /// <summary>Takes the feedback filters' response out of a measured velocity plant.</summary>
    public static class A21
    {
        public static int A21_M2(FilterClass firstFilter, FilterClass secondFilter, VelocityPlantIdentClass plant)
        {
            if (plant == null || plant.PlantSize == 0) return -1;
            foreach (var p in plant.Points)
                Num.Set(p.Value.Resp, Num.C(p.Value.Resp) / (Num.Filter(firstFilter, p.Key.W) * Num.Filter(secondFilter, p.Key.W)));
            return 0;
        }
    }

    /// <summary>Combined or calculated plants: their stored phase is made continuous.</summary>
    public static class A22
    {
        public static void A22_M1(List<VelocityPlantIdentClass> plants, bool position)
        {
            foreach (var plant in plants)
                Num.Unwrap(plant.Points.Select(p => position ? p.Value.RespPosition : p.Value.Resp).ToList());
        }
    }

    /// <summary>Position plant of each velocity plant: closed velocity loop times position per velocity.</summary>
    public static class A25
    {
        public static void A25_M1(VelocityControllerClass controller, List<VelocityPlantIdentClass> plants, int schedulingIndex, ref int status)
        {
            status = controller == null || plants == null ? -1 : 0;
            if (status != 0) return;
            foreach (var p in plants.SelectMany(x => x.Points))
            {
                Complex l = controller.Open(p.Value, p.Key.W, schedulingIndex);
                Num.Set(p.Value.RespPosition, l / (1 + l) / controller.Feedback(p.Key.W) * Num.C(p.Value.RespVelPos));
            }
        }
    }

    /// <summary>
    /// Position charts (plot types 15 to 26) written over RespPosition, which holds the position plant.
    /// </summary>
    public static class A26
    {
        public static void A26_M1(List<PositionPlantIdentClass> plants, PositionControllerClass controller, int plotType, int schedulingIndex)
        {
            foreach (var p in plants.SelectMany(x => x.Plant.Points))
            {
                double w = p.Key.W;
                Complex plant = Num.C(p.Value.RespPosition), c = controller.Forward(w, schedulingIndex), l = c * plant;
                Complex f = Num.Filters(controller.Filters, w);
                Complex r;
                switch (plotType)
                {
                    case 15: r = plant; break;
                    case 16: case 17: r = l; break;
                    case 18: case 19: r = l / (1 + l); break;
                    case 23: r = f; break;
                    case 24: case 25: case 26: r = Num.Filter(controller.Filters[plotType - 24], w); break;
                    default: r = c; break;
                }
                Num.Set(p.Value.RespPosition, r);
            }
        }
    }

    /// <summary>
    /// Position charts of the equivalent single-loop controller C*(Kp + 1/RespVelPos) written over
    /// RespPosition.
    /// </summary>
    public static class A24
    {
        public static void A24_M1(List<VelocityPlantIdentClass> plants, VelocityControllerClass velocityController, PositionControllerClass positionController, int plotType, int schedulingIndex)
        {
            foreach (var p in plants.SelectMany(x => x.Points))
            {
                double w = p.Key.W;
                Complex cv = velocityController.Forward(w, schedulingIndex), kp = positionController.Forward(w, schedulingIndex);
                Complex plant = Num.C(p.Value.Resp), velPos = Num.C(p.Value.RespVelPos);
                Complex ceq = cv * (kp + 1 / velPos), l = ceq * plant * velPos;
                Complex r = plotType == 19 ? cv * plant * kp * velPos / (1 + l) : plotType == 20 || plotType == 21 ? ceq : plotType == 15 ? plant * velPos : l;
                Num.Set(p.Value.RespPosition, r);
            }
        }
    }

    /// <summary>
    /// Nichols restricted area around (-180 deg, 0 dB): an ellipse whose half widths are the phase
    /// margin and the gain margin (or, without one, the complementary sensitivity in dB). The
    /// magnitudes go to the first buffer and the phases to the second.
    /// </summary>
    public static class A29
    {
        public static void A29_M1(double[] gainMargins, double phaseMargin, int complementarySensitivity, double[] magnitudes, double[] phases, ref int length)
        {
            double gm = gainMargins == null || gainMargins.Length == 0 ? 0 : gainMargins.Max(Math.Abs);
            if (gm == 0) gm = Math.Abs(complementarySensitivity);
            length = Math.Min(361, Math.Min(magnitudes.Length, phases.Length));
            for (int i = 0; i < length; i++)
            {
                double t = 2 * Math.PI * i / (length - 1);
                phases[i] = -180 + phaseMargin * Math.Cos(t);
                magnitudes[i] = gm * Math.Sin(t);
            }
        }
    }

    /// <summary>
    /// Velocity charts (plot types 0 to 14, 27 to 29) written over each plant's Resp, from the plant,
    /// the controller gains for the scheduling index and its filters.
    /// </summary>
    public static class A31
    {
        public static void A31_M1(VelocityControllerClass controller, List<VelocityPlantIdentClass> plants, int schedulingIndex, int plotType, ref int status)
        {
            if (controller == null) { status += -1; return; }
            var f = controller.Filters;
            foreach (var p in plants.SelectMany(x => x.Points))
            {
                double w = p.Key.W;
                Complex plant = Num.C(p.Value.Resp), l = controller.Open(p.Value, w, schedulingIndex);
                Complex pi = Num.Pi(BaseControllerClass.Pick(controller.Kp, controller.KpScheduled, controller.Scheduling, schedulingIndex),
                                    BaseControllerClass.Pick(controller.Ki, controller.KiScheduled, controller.Scheduling, schedulingIndex), w, controller.SampleTimeSec);
                Complex r;
                switch (plotType)
                {
                    case 0: case 29: r = plant; break;
                    case 1: r = l; break;
                    case 2: r = l / (1 + l); break;
                    case 3: r = pi * Num.Filters(f.Take(6), w); break;
                    case 4: r = pi; break;
                    case 5: r = Num.Filters(f.Take(6), w); break;
                    case 6: r = controller.Feedback(w); break;
                    case 27: r = plant * Num.C(p.Value.RespVelPos); break;
                    case 28: r = Num.C(p.Value.RespVelPos); break;
                    default: r = plotType >= 7 && plotType <= 14 ? Num.Filter(f[plotType - 7], w) : l; break;
                }
                Num.Set(p.Value.Resp, r);
            }
        }
    }

    /// <summary>Responses of a discrete transfer function num/den (coefficients of z^-i) at the plant's frequencies.</summary>
    public static class FreqRespCalc
    {
        public static void FastVelocityFrequencyResponse(VelocityPlantIdentClass plant, double[] num, double[] den) =>
            Fill(plant, num, den, r => r.Resp);

        public static void FastVelPosFrequencyResponse(VelocityPlantIdentClass plant, double[] num, double[] den) =>
            Fill(plant, num, den, r => r.RespVelPos);

        static void Fill(VelocityPlantIdentClass plant, double[] num, double[] den, Func<VelPlantFreqResponse, FrequencyResponse> pick)
        {
            double ts = plant.SampleTime / 1e6;
            if (plant.PlantSize == 0 && ts > 0)
                foreach (double f in Num.LogSpace(1, 0.4 / ts, 200)) plant.PlantResponse[f] = new VelPlantFreqResponse();
            foreach (var p in plant.Points)
            {
                Complex zInv = Complex.FromPolarCoordinates(1, -p.Key.W * ts), n = 0, d = 0, zi = 1;
                for (int i = 0; i < Math.Max(num.Length, den.Length); i++, zi *= zInv)
                {
                    if (i < num.Length) n += num[i] * zi;
                    if (i < den.Length) d += den[i] * zi;
                }
                Num.Set(pick(p.Value), n / d);
            }
            Num.Unwrap(plant.Points.Select(p => pick(p.Value)).ToList());
        }
    }
}
