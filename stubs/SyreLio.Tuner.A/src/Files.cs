// Stand-in for the tuner's numeric engine (not in this source tree, names hidden): saves identified
// plants with the controllers and scheduled filters as a plain text file written from its inputs,
// and reads the plants and controllers back from such a file.
using System;
using System.Collections.Generic;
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
                        w.WriteLine(key + "\t" + string.Join("\t", values.Select(v => v is double d ? d.ToString("G17", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture))));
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

        /// <summary>
        /// Reads back the plants, their frequency tables and the controllers of a file written by
        /// VelPosPlantsSave; status is -1 when the file can't be read or is not such a file.
        /// </summary>
        public static void VelPosPlantsLoad(string path, ref VelocityPlantIdentStruct[] plants, ref VelocityPlantFrequencyTable[] tables, ref int count,
            ref VelocityControllerStruct velocity, ref PositionControllerStruct position, ref GantryControllerStruct gantry, ref int status)
        {
            try
            {
                List<string[]> lines = File.ReadAllLines(path).Select(l => l.Split('\t')).ToList();
                Func<string, double> number = s => double.Parse(s, CultureInfo.InvariantCulture);
                Func<string, string[]> values = key => lines.First(l => l[0] == key);
                Func<string[], double[]> numbers = v => v.Skip(1).Where(s => s.Length > 0).Select(number).ToArray();
                Func<string, FilterStruct[]> filters = key => lines.Where(l => l[0] == key)
                    .Select(v => new FilterStruct { Type = int.Parse(v[1], CultureInfo.InvariantCulture), Params = v.Skip(2).Select(number).ToArray() }).ToArray();
                Func<string, VelocityControllerStruct> vel = key =>
                {
                    string[] v = values(key);
                    return new VelocityControllerStruct
                    {
                        Kp = number(v[1]), Ki = number(v[2]), SampleTime = int.Parse(v[3], CultureInfo.InvariantCulture), Scheduling = int.Parse(v[4], CultureInfo.InvariantCulture),
                        KpScheduled = numbers(values(key + ".KpScheduled")), KiScheduled = numbers(values(key + ".KiScheduled")), Filters = filters(key + ".Filter")
                    };
                };
                Func<string, PositionControllerStruct> pos = key =>
                {
                    string[] v = values(key);
                    return new PositionControllerStruct
                    {
                        Kp = number(v[1]), SampleTime = int.Parse(v[2], CultureInfo.InvariantCulture), Scheduling = int.Parse(v[3], CultureInfo.InvariantCulture),
                        KpScheduled = numbers(values(key + ".KpScheduled")), Filters = filters(key + ".Filter")
                    };
                };
                // Each plant is its "Plant" line and the four lines written after it.
                Func<int, string, double[]> after = (i, key) =>
                {
                    if (i >= lines.Count || lines[i][0] != key) throw new FormatException(key);
                    return numbers(lines[i]);
                };
                int[] starts = Enumerable.Range(0, lines.Count).Where(i => lines[i][0] == "Plant").ToArray();
                var readPlants = new VelocityPlantIdentStruct[starts.Length];
                var readTables = new VelocityPlantFrequencyTable[starts.Length];
                for (int n = 0; n < starts.Length; n++)
                {
                    int i = starts[n];
                    string[] v = lines[i];
                    readPlants[n] = new VelocityPlantIdentStruct
                    {
                        PlantType = int.Parse(v[1], CultureInfo.InvariantCulture), IdentMethod = int.Parse(v[2], CultureInfo.InvariantCulture),
                        SampleTime = int.Parse(v[3], CultureInfo.InvariantCulture), DualLoop = bool.Parse(v[4]), Gain = number(v[5]), TimeConstant = number(v[6]),
                        Frequencies = after(i + 1, "Plant.Frequencies"), Responses = after(i + 2, "Plant.Responses")
                    };
                    readTables[n] = new VelocityPlantFrequencyTable { Frequencies = after(i + 3, "Plant.Table.Frequencies"), Amplitudes = after(i + 4, "Plant.Table.Amplitudes") };
                }
                var readVelocity = vel("VelocityController");
                var readPosition = pos("PositionController");
                var readGantry = new GantryControllerStruct(vel("GantryVelocityController"), pos("GantryPositionController"));

                plants = readPlants;
                tables = readTables;
                count = starts.Length;
                velocity = readVelocity;
                position = readPosition;
                gantry = readGantry;
                status = 0;
            }
            catch (Exception e) when (e is IOException || e is UnauthorizedAccessException || e is ArgumentException || e is NotSupportedException
                                      || e is FormatException || e is OverflowException || e is InvalidOperationException || e is IndexOutOfRangeException)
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
