// Stand-in for the tuner's numeric engine (not in the first commit, names hidden): saves identified
// plants with the controllers and scheduled filters as a plain text file written from its inputs.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SyreLio.Tuner.A.AB;
using SyreLio.Tuner.A.AD;
using SyreLio.Tuner.A.AF;
using SyreLio.Tuner.A.AG;

namespace SyreLio.Tuner.A
{
    public static class A20
    {
        public static void VelPosPlantsSave(string path, VelocityPlantIdentStruct[] plants, VelocityPlantFrequencyTable[] tables, int count,
            ref VelocityControllerStruct velocity, ref PositionControllerStruct position, ref GantryControllerStruct gantry,
            FilterStruct[] first, int firstCount, FilterStruct[] second, int secondCount, FilterStruct[] gantryFilters, int gantryCount, ref int status)
        {
            try
            {
                using (var w = new StreamWriter(path))
                {
                    Action<string, object[]> line = (key, values) =>
                        w.WriteLine(key + "\t" + string.Join("\t", values.Select(v => Convert.ToString(v, CultureInfo.InvariantCulture))));
                    Action<string, double[]> array = (key, values) => line(key, (values ?? new double[0]).Cast<object>().ToArray());
                    Action<string, VelocityControllerStruct> vel = (key, c) =>
                    {
                        line(key, new object[] { c.Kp, c.Ki, c.SampleTime, c.Scheduling });
                        array(key + ".KpScheduled", c.KpScheduled);
                        array(key + ".KiScheduled", c.KiScheduled);
                        Filters(line, key + ".Filter", c.Filters, c.Filters?.Length ?? 0);
                    };
                    Action<string, PositionControllerStruct> pos = (key, c) =>
                    {
                        line(key, new object[] { c.Kp, c.SampleTime, c.Scheduling });
                        array(key + ".KpScheduled", c.KpScheduled);
                        Filters(line, key + ".Filter", c.Filters, c.Filters?.Length ?? 0);
                    };
                    vel("VelocityController", velocity);
                    pos("PositionController", position);
                    vel("GantryVelocityController", gantry.Velocity);
                    pos("GantryPositionController", gantry.Position);
                    Filters(line, "ScheduledFilter1", first, firstCount);
                    Filters(line, "ScheduledFilter2", second, secondCount);
                    Filters(line, "GantryScheduledFilter", gantryFilters, gantryCount);
                    line("Plants", new object[] { count });
                    for (int i = 0; i < count; i++)
                    {
                        var p = plants[i];
                        line("Plant", new object[] { p.PlantType, p.IdentMethod, p.SampleTime, p.DualLoop, p.Gain, p.TimeConstant });
                        array("Plant.Frequencies", p.Frequencies);
                        array("Plant.Responses", p.Responses);
                        array("Plant.Table.Frequencies", tables[i].Frequencies);
                        array("Plant.Table.Amplitudes", tables[i].Amplitudes);
                    }
                }
                status = 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException)
            {
                status = -1;
            }
        }

        static void Filters(Action<string, object[]> line, string key, FilterStruct[] filters, int count)
        {
            for (int i = 0; i < Math.Min(count, filters?.Length ?? 0); i++)
                line(key, new object[] { filters[i].Type }.Concat((filters[i].Params ?? new double[0]).Cast<object>()).ToArray());
        }
    }
}
