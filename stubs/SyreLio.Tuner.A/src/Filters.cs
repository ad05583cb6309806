// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): filter types and
// filter data; their responses are computed plainly from type and parameters (see Num.Filter).
namespace SyreLio.Tuner.A.AB
{
    /// <summary>
    /// NoFilter to BiquadFilter is the range the drive stores; the other "no filter" names the
    /// callers use share value 0.
    /// </summary>
    public enum FilterType
    {
        NoFilter = 0,
        NONE = NoFilter,
        None = NoFilter,
        NoFiltering = NoFilter,
        Off = NoFilter,
        Undefined = NoFilter,
        NoNotch = NoFilter,
        Filter2ndOrder = 1,
        LowPass = 2,
        HighPass = 3,
        Notch = 4,
        Band_Pass = 5,
        BiquadFilter = 6,
        Lead,
        DualPole,
        Resonance,
        NotchBandstop,
        DoubleNotch,
        BiQuadratic,
        BiQuadratic2nsP,
        BiQuadNotch1W
    }

    public class FilterClass
    {
        public FilterType Type { get; set; }
        public double[] Params { get; set; } = new double[4];

        internal FilterStruct ConvertToStruct() =>
            new FilterStruct { Type = (int)Type, Params = Params == null ? new double[4] : (double[])Params.Clone() };

        internal static FilterClass ConvertFromStruct(FilterStruct data) =>
            new FilterClass { Type = (FilterType)data.Type, Params = data.Params == null ? new double[4] : (double[])data.Params.Clone() };
    }

    public struct FilterStruct
    {
        public int Type;
        public double[] Params;
    }
}

namespace SyreLio.Tuner.A.AB.Velocity { internal class Namespace_ { } }
namespace SyreLio.Tuner.A.AC.Template { internal class Namespace_ { } }
namespace SyreLio.Tuner.A.AH { internal class Namespace_ { } }
namespace SyreLio.Tuner.A.Design { internal class Namespace_ { } }
namespace SyreLio.Core.Tuner.A.AB { internal class Namespace_ { } }
