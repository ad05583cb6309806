// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): velocity and
// position plants, controllers, frequency tables and their data structs; results are computed
// plainly from their inputs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using System.Windows.Media;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.A.AF;

namespace SyreLio.Tuner.A.AG
{
    public enum VelocityPlantIdentType
    {
        Initial,
        Design,
        Verification,
        SingleAxis,
        SingleAxisCompliance,
        Gantry,
        UpperBody,
        DesignGantry,
        ImproperCharge_Gantry,
        Proper_Gantry,
        DriveUsedForCoupledAxes,
        VelCtrlPositionVerification,
        ScanTuningDSP,
        ScanTuningDSPVelocity,
        ScanDesignPositionFF,
        Velocity,
        VelocityHz
    }

    public enum VelocityAndPositionLoopTunerPlantIdentMethods
    {
        Chirp,
        FreqResp,
        AntiResonantChirp,
        AntiResonantSpectrumAnalyzer,
        InspectionType2,
        QuasiStatic,
        Combine,
        Calculate
    }

    public enum VelocityDesignObjective
    {
        CommandTracking,
        DisturbanceRejection,
        Robustness,
        Optimal,
        MinimumEffort,
        PosErrorMin
    }

    /// <summary>What every plant shown in a chart has: a name and a color.</summary>
    public class BasePlantWrapper
    {
        public BasePlantWrapper() { }
        public BasePlantWrapper(string name, Color color) { Name = name; Color = color; }
        public string Name { get; set; }
        public Color Color { get; set; }
    }

    /// <summary>Resp: velocity per current; RespVelPos: position per velocity; RespPosition: position plant.</summary>
    public class VelPlantFreqResponse : IFreqResp
    {
        public FrequencyResponse Resp { get; set; } = new FrequencyResponse();
        public FrequencyResponse RespPosition { get; set; } = new FrequencyResponse();
        public FrequencyResponse RespVelPos { get; set; } = new FrequencyResponse();

        internal VelPlantFreqResponse Copy() =>
            new VelPlantFreqResponse { Resp = Resp.Copy(), RespPosition = RespPosition.Copy(), RespVelPos = RespVelPos.Copy() };
    }

    public class VelPosBasePlantIdentClass
    {
        public VelocityPlantIdentType IdentType { get; set; }
    }

    /// <summary>A velocity plant: first-order Gain/(1 + s*TimeConstant) and its measured response.</summary>
    public class VelocityPlantIdentClass : VelPosBasePlantIdentClass, ICloneable
    {
        public new VelocityAndPositionLoopTunerPlantIdentMethods IdentType { get; set; }
        /// <summary>Sample time in microseconds.</summary>
        public int SampleTime { get; set; }
        public bool DualLoop { get; set; }
        public double Gain { get; set; }
        public double TimeConstant { get; set; }
        public SortedDictionary<Freq, IFreqResp> PlantResponse { get; set; } = new SortedDictionary<Freq, IFreqResp>();
        public int PlantSize => PlantResponse?.Count ?? 0;

        internal IEnumerable<KeyValuePair<Freq, VelPlantFreqResponse>> Points =>
            PlantResponse.Select(p => new KeyValuePair<Freq, VelPlantFreqResponse>(p.Key, (VelPlantFreqResponse)p.Value));

        public object Clone()
        {
            var copy = (VelocityPlantIdentClass)MemberwiseClone();
            copy.PlantResponse = new SortedDictionary<Freq, IFreqResp>(Points.ToDictionary(p => p.Key, p => (IFreqResp)p.Value.Copy()));
            return copy;
        }

        public VelocityPlantIdentStruct ConvertToStruct() => new VelocityPlantIdentStruct
        {
            PlantType = (int)base.IdentType,
            IdentMethod = (int)IdentType,
            SampleTime = SampleTime,
            DualLoop = DualLoop,
            Gain = Gain,
            TimeConstant = TimeConstant,
            Frequencies = PlantResponse.Keys.Select(k => k.F).ToArray(),
            Responses = Points.SelectMany(p => new[] { p.Value.Resp, p.Value.RespVelPos, p.Value.RespPosition })
                              .SelectMany(r => new[] { r.Magnitude, r.Phase }).ToArray()
        };

        /// <summary>The plant a struct of ConvertToStruct holds.</summary>
        public static VelocityPlantIdentClass ConvertFromStruct(VelocityPlantIdentStruct data)
        {
            var plant = new VelocityPlantIdentClass
            {
                IdentType = (VelocityAndPositionLoopTunerPlantIdentMethods)data.IdentMethod,
                SampleTime = data.SampleTime, DualLoop = data.DualLoop, Gain = data.Gain, TimeConstant = data.TimeConstant
            };
            ((VelPosBasePlantIdentClass)plant).IdentType = (VelocityPlantIdentType)data.PlantType;
            double[] f = data.Frequencies ?? new double[0], r = data.Responses ?? new double[0];
            Func<int, FrequencyResponse> resp = i => new FrequencyResponse { Magnitude = r[i], Phase = r[i + 1] };
            for (int i = 0; i < f.Length && 6 * i + 5 < r.Length; i++)
                plant.PlantResponse[f[i]] = new VelPlantFreqResponse { Resp = resp(6 * i), RespVelPos = resp(6 * i + 2), RespPosition = resp(6 * i + 4) };
            return plant;
        }
    }

    public struct VelocityPlantIdentStruct
    {
        public int PlantType, IdentMethod, SampleTime;
        public bool DualLoop;
        public double Gain, TimeConstant;
        public double[] Frequencies;
        /// <summary>Six values per frequency: magnitude and phase of Resp, RespVelPos, RespPosition.</summary>
        public double[] Responses;
    }

    /// <summary>Excitation amplitude per frequency (Hz).</summary>
    public class VelocityPlantFrequencyTableClass
    {
        public VelocityPlantFrequencyTableClass(int points, double startFrequency, double endFrequency, double amplitude, bool linear)
        {
            double[] freqs = linear || startFrequency <= 0
                ? Enumerable.Range(0, Math.Max(points, 1)).Select(i => points > 1 ? startFrequency + i * (endFrequency - startFrequency) / (points - 1) : startFrequency).ToArray()
                : Num.LogSpace(startFrequency, endFrequency, points).Take(Math.Max(points, 1)).ToArray();
            foreach (double f in freqs) Table[Math.Round(f, 6)] = amplitude;
        }

        internal VelocityPlantFrequencyTableClass(IEnumerable<double> frequencies, double amplitude)
        {
            foreach (double f in frequencies) Table[f] = amplitude;
        }

        /// <summary>The table a struct of ConvertToStruct holds.</summary>
        public VelocityPlantFrequencyTableClass(VelocityPlantFrequencyTable table)
        {
            double[] f = table.Frequencies ?? new double[0], a = table.Amplitudes ?? new double[0];
            for (int i = 0; i < Math.Min(f.Length, a.Length); i++) Table[f[i]] = a[i];
        }

        public SortedDictionary<double, double> Table { get; } = new SortedDictionary<double, double>();

        public VelocityPlantFrequencyTable ConvertToStruct() =>
            new VelocityPlantFrequencyTable { Frequencies = Table.Keys.ToArray(), Amplitudes = Table.Values.ToArray() };
    }

    public struct VelocityPlantFrequencyTable
    {
        public double[] Frequencies, Amplitudes;
    }

    /// <summary>
    /// Velocity PI controller Kp + Ki*Ts/(z-1) with its filters: 0-3 in the loop, 4-5 scheduled,
    /// 6-7 on the feedback.
    /// </summary>
    public class VelocityControllerClass : BaseExtendedController
    {
        public VelocityControllerClass() : base(8) { }

        public VelocityControllerStruct ConvertToStruct() => new VelocityControllerStruct
        {
            Kp = Kp, Ki = Ki, SampleTime = SampleTime, Scheduling = Scheduling,
            KpScheduled = (double[])KpScheduled.Clone(), KiScheduled = (double[])KiScheduled.Clone(), Filters = FilterStructs()
        };

        public static VelocityControllerClass ConvertFromStruct(VelocityControllerStruct data)
        {
            var controller = new VelocityControllerClass { Ki = data.Ki };
            controller.FromStruct(data.Kp, data.SampleTime, data.Scheduling, data.KpScheduled, data.Filters);
            if (data.KiScheduled != null) controller.KiScheduled = (double[])data.KiScheduled.Clone();
            return controller;
        }

        /// <summary>Controller and forward filters at w, with the gains for the scheduling index.</summary>
        internal Complex Forward(double w, int schedulingIndex) =>
            Num.Pi(Pick(Kp, KpScheduled, Scheduling, schedulingIndex), Pick(Ki, KiScheduled, Scheduling, schedulingIndex), w, SampleTimeSec)
            * Num.Filters(Filters.Take(6), w) * Feedback(w);

        internal Complex Feedback(double w) => Num.Filters(Filters.Skip(6), w);

        /// <summary>Open loop of the velocity loop for one plant point.</summary>
        internal Complex Open(VelPlantFreqResponse r, double w, int schedulingIndex) => Forward(w, schedulingIndex) * Num.C(r.Resp);
    }

    public struct VelocityControllerStruct
    {
        public double Kp, Ki;
        public int SampleTime, Scheduling;
        public double[] KpScheduled, KiScheduled;
        public FilterStruct[] Filters;
    }
}

namespace SyreLio.Tuner.A.AF
{
    /// <summary>Position P controller with its filters: 0-1 in the loop, 2 scheduled.</summary>
    public class PositionControllerClass : BaseControllerClass
    {
        public PositionControllerClass() : base(3) { }

        public PositionControllerStruct ConvertToStruct() => new PositionControllerStruct
        {
            Kp = Kp, SampleTime = SampleTime, Scheduling = Scheduling, KpScheduled = (double[])KpScheduled.Clone(), Filters = FilterStructs()
        };

        public static PositionControllerClass ConvertFromStruct(PositionControllerStruct data)
        {
            var controller = new PositionControllerClass();
            controller.FromStruct(data.Kp, data.SampleTime, data.Scheduling, data.KpScheduled, data.Filters);
            return controller;
        }

        internal Complex Forward(double w, int schedulingIndex) => Pick(Kp, KpScheduled, Scheduling, schedulingIndex) * Num.Filters(Filters, w);
    }

    public struct PositionControllerStruct
    {
        public double Kp;
        public int SampleTime, Scheduling;
        public double[] KpScheduled;
        public FilterStruct[] Filters;
    }

    /// <summary>The position view of a velocity plant: it reads and writes the plant's RespPosition.</summary>
    public class PositionPlantIdentClass
    {
        public PositionPlantIdentClass(AG.VelocityPlantIdentClass plant) { Plant = plant; }
        internal AG.VelocityPlantIdentClass Plant { get; }
    }
}

namespace SyreLio.Tuner.A.AD
{
    public struct GantryControllerStruct
    {
        public GantryControllerStruct(AG.VelocityControllerStruct velocity, PositionControllerStruct position)
        {
            Velocity = velocity;
            Position = position;
        }

        public AG.VelocityControllerStruct Velocity;
        public PositionControllerStruct Position;
    }
}
