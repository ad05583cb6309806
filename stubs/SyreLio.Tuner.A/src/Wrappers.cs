// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): the named, colored,
// checkable plant entries that the tuner lists and charts; names and colors are computed plainly from
// the inputs.
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.A.AG
{
    public class VelocityPlantIdentWrapper : A23
    {
        public VelocityPlantIdentWrapper(string name, VelocityPlantIdentClass data, VelocityPlantFrequencyTableClass frequencyTable, Color color, bool isChecked)
            : base(name, color)
        {
            Data = data;
            FrequencyTable = frequencyTable;
            Checked = isChecked;
        }

        /// <summary>The frequency table holds the plant's frequencies, each at the given current level.</summary>
        public VelocityPlantIdentWrapper(string name, VelocityPlantIdentClass data, double continuousCurrentLevel, Color color, bool isChecked)
            : this(name, data, new VelocityPlantFrequencyTableClass(data.PlantResponse.Keys.Select(k => k.F), continuousCurrentLevel), color, isChecked) { }

        public VelocityPlantIdentWrapper(string name, VelocityPlantIdentClass data, Color color, bool isChecked) : this(name, data, -1.0, color, isChecked) { }

        public VelocityPlantIdentClass Data { get; set; }
        public VelocityPlantFrequencyTableClass FrequencyTable { get; }
        public bool Checked { get; set; }

        /// <summary>
        /// The first free name "Plant n" (or "Sine n" for a sinusoidal test, "QuasiStatic n" for a
        /// torque motor) among the names of its kind, and the palette color of that n.
        /// </summary>
        public static string PreparePlantName(List<string> plantNames, out Color color, List<string> inspectionSinePlantNames, List<string> quasiStaticPlantNames,
            bool isTorqueMotor, bool isSinusoidalTest)
        {
            string prefix = isTorqueMotor ? "QuasiStatic " : isSinusoidalTest ? "Sine " : "Plant ";
            List<string> taken = (isTorqueMotor ? quasiStaticPlantNames : isSinusoidalTest ? inspectionSinePlantNames : plantNames) ?? new List<string>();
            int n = 1;
            while (taken.Contains(prefix + n)) n++;
            color = Palette.Of(n);
            return prefix + n;
        }
    }
}

namespace SyreLio.Tuner.A.AC
{
    public class CurrentPlantIdentWrapper : A23
    {
        /// <summary>The color comes from the palette, picked by the name.</summary>
        public CurrentPlantIdentWrapper(string name, CurrentPlantIdentClass data, bool isChecked)
            : base(name, Palette.Of((name ?? "").Sum(c => c)))
        {
            Data = data;
            Checked = isChecked;
        }

        public CurrentPlantIdentClass Data { get; set; }
        public bool Checked { get; set; }
    }
}

namespace SyreLio.Tuner.A
{
    internal static class Palette
    {
        static readonly Color[] Colors =
        {
            System.Windows.Media.Colors.Blue, System.Windows.Media.Colors.Red, System.Windows.Media.Colors.Green, System.Windows.Media.Colors.DarkOrange,
            System.Windows.Media.Colors.Purple, System.Windows.Media.Colors.Teal, System.Windows.Media.Colors.Brown, System.Windows.Media.Colors.Magenta
        };

        public static Color Of(int n) => Colors[((n - 1) % Colors.Length + Colors.Length) % Colors.Length];
    }
}
