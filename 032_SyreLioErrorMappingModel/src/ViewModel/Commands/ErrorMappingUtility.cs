using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SyreLio.ErrorMapping.Model;
using SyreLio.ErrorMapping.Model.Editing;
using SyreLio.ErrorMapping.Model.Experiment;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Builds the point grids of the correction tables from their parameters, and keeps a mapping
    /// in a file: one XML file per device, holding the drive's table or the six GMAS tables A to
    /// F, each with its parameters and its values. For the controller such a file is converted
    /// into one text file per table. An experiment's settings are kept in a file of their own.
    /// </summary>
    public static class ErrorMappingUtility
    {
        private const string RootElement = "ErrorMapping";
        private const string TableElement = "Table";
        private const string DimensionElement = "Dimension";
        private const string ValuesElement = "Values";
        private const string DriveDevice = "Drive";
        private const string GmasDevice = "GMAS";
        private const string ExperimentElement = "ErrorMappingExperiment";

        #region Tables

        /// <summary>
        /// The drive's points: NumberOfPoint positions from StartPosition, one interval apart. A
        /// point whose position was in the old table keeps its value; the others start at 0. Null
        /// while the parameters are not legal.
        /// </summary>
        public static Dimension1 CreateDriveTable(DriveErrorTableModel table, Dimension1 oldTable)
        {
            if (table == null || !table.ParamsLegal)
            {
                return null;
            }

            var positions = GetPositions(table, false);
            var dimension = new Dimension1();
            foreach (double position in positions)
            {
                var cell = new CellData();
                if (oldTable != null)
                {
                    int oldIndex = oldTable.Headers.IndexOf(position);
                    if (oldIndex >= 0 && oldIndex < oldTable.Count)
                    {
                        cell.Value = oldTable[oldIndex].Value;
                    }
                }
                dimension.Headers.Add(position);
                dimension.Add(cell);
            }
            return dimension;
        }

        /// <summary>
        /// The GMAS table's points: X along the first dimension table, Y along the second and Z
        /// along the third; a missing dimension has the one position 0. With ZeroPadding each
        /// real dimension gets one more position before its start and after its end, whose cells
        /// are zero padding and stay 0. A point whose positions were in the old table keeps its
        /// value. Null while any dimension's parameters are not legal.
        /// </summary>
        public static Dimension3 CreateGmasTable(GMASErrorTableModel table, Dimension3 oldTable)
        {
            if (table == null || !table.GetCanCreateTable || table.ErrorTableModel.Count == 0)
            {
                return null;
            }

            var dimensions = table.ErrorTableModel;
            bool padding = table.ZeroPadding;
            List<double> xs = GetPositions(dimensions[0], padding);
            List<double> ys = dimensions.Count > 1 ? GetPositions(dimensions[1], padding) : new List<double> { 0 };
            List<double> zs = dimensions.Count > 2 ? GetPositions(dimensions[2], padding) : new List<double> { 0 };
            bool padX = padding;
            bool padY = padding && dimensions.Count > 1;
            bool padZ = padding && dimensions.Count > 2;

            var dim3 = new Dimension3();
            for (int z = 0; z < zs.Count; z++)
            {
                var dim2 = new Dimension2();
                for (int y = 0; y < ys.Count; y++)
                {
                    var dim1 = new Dimension1();
                    for (int x = 0; x < xs.Count; x++)
                    {
                        var cell = new CellData();
                        cell.IsZeroPadding = (padX && IsEdge(x, xs.Count)) || (padY && IsEdge(y, ys.Count)) || (padZ && IsEdge(z, zs.Count));
                        if (!cell.IsZeroPadding)
                        {
                            CellData oldCell = FindCell(oldTable, zs[z], ys[y], xs[x]);
                            if (oldCell != null)
                            {
                                cell.Value = oldCell.Value;
                            }
                        }
                        dim1.Headers.Add(xs[x]);
                        dim1.Add(cell);
                    }
                    dim2.Headers.Add(ys[y]);
                    dim2.Add(dim1);
                }
                dim3.Headers.Add(zs[z]);
                dim3.Add(dim2);
            }
            return dim3;
        }

        /// <summary>
        /// Gives the GMAS table one dimension table per dimension of TableDimensions (one when it
        /// is not set): new ones are added at the end, extra ones removed from the end.
        /// </summary>
        public static void SetGmasDimensionCount(GMASErrorTableModel table)
        {
            int wanted = table.TableDimensions.HasValue ? (int)table.TableDimensions.Value + 1 : 1;
            while (table.ErrorTableModel.Count < wanted)
            {
                table.AddNewGmasErrorTBL();
            }
            while (table.ErrorTableModel.Count > wanted)
            {
                table.ErrorTableModel.RemoveAt(table.ErrorTableModel.Count - 1);
            }
        }

        private static List<double> GetPositions(ErrorTableModel table, bool padding)
        {
            var positions = new List<double>();
            for (int i = 0; i < table.NumberOfPoint; i++)
            {
                positions.Add(Math.Round(table.StartPosition + i * table.IntervalToCalculate, 4));
            }
            if (padding)
            {
                positions.Insert(0, Math.Round(table.StartPosition - table.IntervalToCalculate, 4));
                positions.Add(Math.Round(positions[positions.Count - 1] + table.IntervalToCalculate, 4));
            }
            return positions;
        }

        private static bool IsEdge(int index, int count)
        {
            return index == 0 || index == count - 1;
        }

        private static CellData FindCell(Dimension3 table, double z, double y, double x)
        {
            if (table == null)
            {
                return null;
            }
            int zi = table.Headers.IndexOf(z);
            if (zi < 0 || zi >= table.Count)
            {
                return null;
            }
            int yi = table[zi].Headers.IndexOf(y);
            if (yi < 0 || yi >= table[zi].Count)
            {
                return null;
            }
            int xi = table[zi][yi].Headers.IndexOf(x);
            if (xi < 0 || xi >= table[zi][yi].Count)
            {
                return null;
            }
            return table[zi][yi][xi];
        }

        #endregion

        #region File

        /// <summary>
        /// Writes the device's mapping to the file, replacing it.
        /// </summary>
        public static void SaveMappingFile(string path, IDeviceErrorMappingEditingModel device)
        {
            XElement root;
            var drive = device as DriveErrorMappingEditingModel;
            var gmas = device as GMASErrorMappingEditingModel;
            if (drive != null)
            {
                DriveErrorTableModel table = drive.ErrorTableModel;
                root = new XElement(RootElement, new XAttribute("Device", DriveDevice),
                    new XElement(TableElement,
                        new XAttribute("Interval", Text(table.Interval)),
                        new XAttribute("Start", Text(table.StartPosition)),
                        new XAttribute("Points", table.NumberOfPoint),
                        new XAttribute("FromIndex", drive.FromIndex),
                        new XAttribute("Socket", drive.Socket),
                        new XAttribute("ArrayMapped", drive.ArrayMapped),
                        new XAttribute("ModuloMode", drive.ModuloMode),
                        new XAttribute("ModuloPosition", Text(drive.ModuloPosition)),
                        new XAttribute("Enable", drive.IsEnable),
                        ValuesOf(drive.ListDimension)));
            }
            else if (gmas != null)
            {
                root = new XElement(RootElement, new XAttribute("Device", GmasDevice));
                foreach (GMASErrorTableModel table in gmas.GmasCollection)
                {
                    var element = new XElement(TableElement,
                        new XAttribute("Index", table.CharIndexTable),
                        new XAttribute("Dimensions", table.TableDimensions.HasValue ? table.TableDimensions.Value : DimensionEnum.D1),
                        new XAttribute("ZeroPadding", table.ZeroPadding),
                        new XAttribute("Enable", table.IsEnable),
                        new XAttribute("AutoEnable", table.AutoEnable),
                        new XAttribute("TargetAxis", table.TargetAxisName ?? string.Empty));
                    foreach (GmasErrorDimensionTableModel dimension in table.ErrorTableModel)
                    {
                        element.Add(new XElement(DimensionElement,
                            new XAttribute("Interval", Text(dimension.Interval)),
                            new XAttribute("Start", Text(dimension.StartPosition)),
                            new XAttribute("Points", dimension.NumberOfPoint),
                            new XAttribute("TargetAxis", dimension.TargetAxisName ?? string.Empty)));
                    }
                    if (table.Table3Dimension != null)
                    {
                        element.Add(ValuesOf(table.Table3Dimension.SelectMany(d2 => d2).SelectMany(d1 => d1)));
                    }
                    root.Add(element);
                }
            }
            else
            {
                throw new ArgumentException("The mapping holds no drive or GMAS tables.", "device");
            }

            new XDocument(root).Save(path);
        }

        /// <summary>
        /// Reads a mapping file written by SaveMappingFile: a new drive or GMAS device model with
        /// the tables, their points and values, and nothing marked changed.
        /// </summary>
        public static IDeviceErrorMappingEditingModel LoadMappingFile(string path)
        {
            XElement root = XDocument.Load(path).Root;
            if (root == null || root.Name != RootElement)
            {
                throw new InvalidDataException(string.Format("{0} is no error mapping file.", path));
            }

            if ((string)root.Attribute("Device") == DriveDevice)
            {
                XElement element = root.Element(TableElement);
                return CreateDriveModel(Number(element, "Interval"), Number(element, "Start"), (int)element.Attribute("Points"),
                    (int)element.Attribute("FromIndex"), (int)element.Attribute("Socket"),
                    (ArrayMappedEnum)Enum.Parse(typeof(ArrayMappedEnum), (string)element.Attribute("ArrayMapped")),
                    (bool)element.Attribute("ModuloMode"), Number(element, "ModuloPosition"), (bool)element.Attribute("Enable"),
                    Numbers((string)element.Element(ValuesElement)));
            }

            var gmas = new GMASErrorMappingEditingModel();
            foreach (XElement element in root.Elements(TableElement))
            {
                var index = (TableGmasIndex)Enum.Parse(typeof(TableGmasIndex), (string)element.Attribute("Index"));
                GMASErrorTableModel table = gmas.GmasCollection[(int)index];
                table.TableDimensions = (DimensionEnum)Enum.Parse(typeof(DimensionEnum), (string)element.Attribute("Dimensions"));
                SetGmasDimensionCount(table);
                table.ZeroPadding = (bool)element.Attribute("ZeroPadding");
                table.IsEnable = (bool)element.Attribute("Enable");
                table.OnUpdatingAutoEnableFromMaestro = true;
                table.AutoEnable = (bool)element.Attribute("AutoEnable");
                table.OnUpdatingAutoEnableFromMaestro = false;
                string targetAxis = (string)element.Attribute("TargetAxis");
                table.TargetAxisName = string.IsNullOrEmpty(targetAxis) ? null : targetAxis;

                int i = 0;
                foreach (XElement dimensionElement in element.Elements(DimensionElement))
                {
                    GmasErrorDimensionTableModel dimension = table.ErrorTableModel[i++];
                    dimension.Interval = Number(dimensionElement, "Interval");
                    dimension.StartPosition = Number(dimensionElement, "Start");
                    dimension.NumberOfPoint = (int)dimensionElement.Attribute("Points");
                    string axis = (string)dimensionElement.Attribute("TargetAxis");
                    dimension.TargetAxisName = string.IsNullOrEmpty(axis) ? null : axis;
                }

                if (element.Element(ValuesElement) != null)
                {
                    table.UnregisterTableValuesChanges();
                    table.Table3Dimension = CreateGmasTable(table, null);
                    if (table.Table3Dimension != null)
                    {
                        SetValues(table.Table3Dimension.SelectMany(d2 => d2).SelectMany(d1 => d1).ToList(), element);
                    }
                    table.RegisterTableValuesChanges();
                }
                table.UpdateChangedParamsAndIsChanged(table.HasChangedParams, false);
            }
            return gmas;
        }

        /// <summary>
        /// Writes each GMAS table of the mapping file that holds points as a text file of its
        /// own in the output folder, named after the file and the table (name_A.txt): a line with
        /// the number of dimensions, one line of positions per dimension (X, Y, Z), then the
        /// values, one line per X row, Y rows of each Z slice in turn. Returns the files written;
        /// none for a drive mapping.
        /// </summary>
        public static List<string> ConvertGmasFilesToTxt(string filePath, string outputFolder)
        {
            var files = new List<string>();
            var gmas = LoadMappingFile(filePath) as GMASErrorMappingEditingModel;
            if (gmas == null)
            {
                return files;
            }

            Directory.CreateDirectory(outputFolder);
            foreach (GMASErrorTableModel table in gmas.GmasCollection)
            {
                string text = TableText(table);
                if (text == null)
                {
                    continue;
                }

                string file = Path.Combine(outputFolder,
                    string.Format("{0}_{1}.txt", Path.GetFileNameWithoutExtension(filePath), table.CharIndexTable));
                File.WriteAllText(file, text);
                files.Add(file);
            }
            return files;
        }

        /// <summary>
        /// The table as the controller reads it: a line with the number of dimensions, one line of
        /// positions per dimension (X, Y, Z), then the values, one line per X row, Y rows of each
        /// Z slice in turn. A drive's table is one dimension. Null while the table has no points.
        /// </summary>
        public static string TableText(ErrorMappingEditingModel table)
        {
            var text = new StringBuilder();
            var drive = table as DriveErrorMappingEditingModel;
            if (drive != null)
            {
                if (drive.ListDimension == null)
                {
                    return null;
                }
                text.AppendLine("1");
                text.AppendLine(Line(drive.ListDimension.Headers));
                text.AppendLine(Line(drive.ListDimension.Select(cell => cell.Value)));
                return text.ToString();
            }

            var gmas = table as GMASErrorTableModel;
            Dimension3 points = gmas == null ? null : gmas.Table3Dimension;
            if (points == null || points.Count == 0 || points[0].Count == 0)
            {
                return null;
            }
            int dimensions = gmas.ErrorTableModel.Count;
            text.AppendLine(dimensions.ToString(CultureInfo.InvariantCulture));
            text.AppendLine(Line(points[0][0].Headers));
            if (dimensions > 1)
            {
                text.AppendLine(Line(points[0].Headers));
            }
            if (dimensions > 2)
            {
                text.AppendLine(Line(points.Headers));
            }
            foreach (Dimension2 slice in points)
            {
                foreach (Dimension1 row in slice)
                {
                    text.AppendLine(Line(row.Select(cell => cell.Value)));
                }
            }
            return text.ToString();
        }

        /// <summary>
        /// Gives the GMAS table the points and values of a text that TableText wrote: its number
        /// of dimensions, each dimension's start, interval and number of points (the positions
        /// without the zero padding ones when the table pads) and all its values.
        /// </summary>
        public static void ReadTableText(GMASErrorTableModel table, string text)
        {
            List<List<double>> lines = text.Split('\n').Select(Numbers).Where(line => line.Count > 0).ToList();
            int dimensions = (int)lines[0][0];
            table.TableDimensions = (DimensionEnum)(dimensions - 1);
            SetGmasDimensionCount(table);
            for (int i = 0; i < dimensions; i++)
            {
                List<double> positions = lines[1 + i];
                if (table.ZeroPadding)
                {
                    positions = positions.Skip(1).Take(positions.Count - 2).ToList();
                }
                GmasErrorDimensionTableModel dimension = table.ErrorTableModel[i];
                if (positions.Count > 1)
                {
                    dimension.Interval = positions[1] - positions[0];
                }
                dimension.StartPosition = positions[0];
                dimension.NumberOfPoint = positions.Count;
            }

            table.UnregisterTableValuesChanges();
            table.Table3Dimension = CreateGmasTable(table, null);
            if (table.Table3Dimension != null)
            {
                SetValues(table.Table3Dimension.SelectMany(d2 => d2).SelectMany(d1 => d1).ToList(),
                    lines.Skip(1 + dimensions).SelectMany(line => line).ToList());
            }
            table.RegisterTableValuesChanges();
        }

        /// <summary>
        /// A drive mapping with the table's parameters and values (points without a value stay
        /// 0), nothing marked changed.
        /// </summary>
        internal static DriveErrorMappingEditingModel CreateDriveModel(double interval, double start, int points, int fromIndex,
            int socket, ArrayMappedEnum arrayMapped, bool moduloMode, double moduloPosition, bool enable, IList<double> values)
        {
            var drive = new DriveErrorMappingEditingModel();
            drive.ModuloPosition = moduloPosition;
            drive.ModuloMode = moduloMode;
            drive.Socket = socket;
            drive.ArrayMapped = arrayMapped;
            drive.FromIndex = fromIndex;
            DriveErrorTableModel table = drive.ErrorTableModel;
            table.Interval = interval;
            table.StartPosition = start;
            table.NumberOfPoint = points;
            drive.IsEnable = enable;

            drive.ListDimension = CreateDriveTable(table, null);
            SetValues(drive.ListDimension, values);
            drive.SelectedListDimension = drive.ListDimension;
            drive.IsChangedTarget = false;
            return drive;
        }

        /// <summary>
        /// The points an experiment on a drive measures when it does not take the table's own:
        /// a table of the experiment tab, whose interval is the real distance of two points.
        /// </summary>
        public static DriveErrorTableModel CreateExperimentPoints(double interval, double start, int points)
        {
            var table = new DriveErrorTableModel { SelectedTab = TabEnum.Experiment };
            table.InsertValuesFlag = false;
            table.NumberOfPoint = points;
            table.Interval = interval;
            table.StartPosition = start;
            table.EndPosition = start + (points - 1) * interval;
            table.SetFlagsToInsert();
            return table;
        }

        /// <summary>
        /// A table to verify the given one with: the same points, all 0.
        /// </summary>
        public static ErrorMappingEditingModel CreateVerificationTable(ErrorMappingEditingModel table)
        {
            var drive = table as DriveErrorMappingEditingModel;
            if (drive != null)
            {
                DriveErrorTableModel points = drive.ErrorTableModel;
                return CreateDriveModel(points.Interval, points.StartPosition, points.NumberOfPoint, drive.FromIndex,
                    drive.Socket, drive.ArrayMapped, drive.ModuloMode, drive.ModuloPosition, false, new double[0]);
            }

            var gmas = (GMASErrorTableModel)table;
            var copy = new GMASErrorTableModel();
            copy.CharIndexTable = gmas.CharIndexTable;
            copy.TableDimensions = gmas.TableDimensions;
            SetGmasDimensionCount(copy);
            copy.ZeroPadding = gmas.ZeroPadding;
            copy.TargetAxisName = gmas.TargetAxisName;
            for (int i = 0; i < gmas.ErrorTableModel.Count; i++)
            {
                copy.ErrorTableModel[i].Interval = gmas.ErrorTableModel[i].Interval;
                copy.ErrorTableModel[i].StartPosition = gmas.ErrorTableModel[i].StartPosition;
                copy.ErrorTableModel[i].NumberOfPoint = gmas.ErrorTableModel[i].NumberOfPoint;
                copy.ErrorTableModel[i].TargetAxisName = gmas.ErrorTableModel[i].TargetAxisName;
            }
            copy.Table3Dimension = CreateGmasTable(copy, null);
            return copy;
        }

        /// <summary>
        /// Writes the experiment's settings to the file, replacing it: its runs, samples, dwell
        /// time, allowed error, the axis motion, how the measurement is read and converted, and,
        /// for a drive, the points it measures when it does not take the table's own.
        /// </summary>
        public static void SaveExperimentFile(string path, ExperimentDataModel experiment, DriveErrorMappingEditingModel drive)
        {
            ExperimentAxisMotionParams motion = experiment.AxisMotionParams;
            ExperimentTableParameters table = experiment.ErrorCorrectionTableParametersFirst;
            var root = new XElement(ExperimentElement,
                new XAttribute("Runs", experiment.NumberOfRuns),
                new XAttribute("Samples", Text(experiment.SamplesNumber)),
                new XAttribute("DwellTime", Text(experiment.DwellTime)),
                new XAttribute("AllowedError", Text(experiment.AllowedError)),
                new XAttribute("OnTableGridPoints", experiment.OnTableGridPoints),
                new XAttribute("Velocity", Text(motion.Velocity)),
                new XAttribute("Acceleration", Text(motion.Acceleration)),
                new XAttribute("Deceleration", Text(motion.Deceleration)),
                new XAttribute("Jerk", Text(motion.Jerk)),
                new XAttribute("ConversionFactor", Text(table.ConversionFactor)),
                new XAttribute("ConnectionType", table.ConnectionType),
                new XAttribute("Offset", Text(table.ErrCorrValueOffset)),
                new XAttribute("Position", table.Position),
                new XAttribute("GmasNetworkDrive", table.GmasNetworkDriveName ?? string.Empty),
                new XAttribute("DirectAccessDrive", table.DirectAccessDriveName ?? string.Empty),
                new XAttribute("Command", table.CommandText ?? string.Empty));
            if (drive != null && drive.ExperimentErrorTableModel != null)
            {
                DriveErrorTableModel points = drive.ExperimentErrorTableModel;
                root.Add(new XElement(TableElement,
                    new XAttribute("Interval", Text(points.Interval)),
                    new XAttribute("Start", Text(points.StartPosition)),
                    new XAttribute("Points", points.NumberOfPoint)));
            }
            new XDocument(root).Save(path);
        }

        /// <summary>
        /// Reads a file written by SaveExperimentFile into the experiment (and the drive's
        /// experiment points, when the file holds them and a drive is given).
        /// </summary>
        public static void LoadExperimentFile(string path, ExperimentDataModel experiment, DriveErrorMappingEditingModel drive)
        {
            XElement root = XDocument.Load(path).Root;
            if (root == null || root.Name != ExperimentElement)
            {
                throw new InvalidDataException(string.Format("{0} is no error mapping experiment file.", path));
            }

            experiment.NumberOfRuns = (int)root.Attribute("Runs");
            experiment.SamplesNumber = Number(root, "Samples");
            experiment.DwellTime = Number(root, "DwellTime");
            experiment.OnTableGridPoints = (bool)root.Attribute("OnTableGridPoints");
            ExperimentAxisMotionParams motion = experiment.AxisMotionParams;
            motion.Velocity = Number(root, "Velocity");
            motion.Acceleration = Number(root, "Acceleration");
            motion.Deceleration = Number(root, "Deceleration");
            motion.Jerk = (float)Number(root, "Jerk");
            ExperimentTableParameters table = experiment.ErrorCorrectionTableParametersFirst;
            table.ConversionFactor = Number(root, "ConversionFactor");
            table.ConnectionType = (ConnectionTypeEnum)Enum.Parse(typeof(ConnectionTypeEnum), (string)root.Attribute("ConnectionType"));
            table.ErrCorrValueOffset = Number(root, "Offset");
            table.Position = (PositionEnum)Enum.Parse(typeof(PositionEnum), (string)root.Attribute("Position"));
            table.GmasNetworkDriveName = NameOrNull((string)root.Attribute("GmasNetworkDrive"));
            table.DirectAccessDriveName = NameOrNull((string)root.Attribute("DirectAccessDrive"));
            table.CommandText = NameOrNull((string)root.Attribute("Command"));
            experiment.AllowedError = Number(root, "AllowedError");

            XElement points = root.Element(TableElement);
            if (drive != null && points != null)
            {
                drive.ExperimentErrorTableModel = CreateExperimentPoints(Number(points, "Interval"), Number(points, "Start"), (int)points.Attribute("Points"));
            }
        }

        private static string NameOrNull(string name)
        {
            return string.IsNullOrEmpty(name) ? null : name;
        }

        private static XElement ValuesOf(IEnumerable<CellData> cells)
        {
            return new XElement(ValuesElement, cells == null ? string.Empty : Line(cells.Select(cell => cell.Value)));
        }

        private static void SetValues(IList<CellData> cells, XElement table)
        {
            SetValues(cells, Numbers((string)table.Element(ValuesElement)));
        }

        private static void SetValues(IList<CellData> cells, IList<double> values)
        {
            if (cells == null)
            {
                return;
            }
            for (int i = 0; i < cells.Count && i < values.Count; i++)
            {
                cells[i].Value = values[i];
            }
        }

        private static List<double> Numbers(string line)
        {
            return (line ?? string.Empty).Split(new[] { ' ', '\t', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(value => double.Parse(value, CultureInfo.InvariantCulture)).ToList();
        }

        private static string Line(IEnumerable<double> values)
        {
            return string.Join(" ", values.Select(Text));
        }

        private static string Text(double value)
        {
            return value.ToString("R", CultureInfo.InvariantCulture);
        }

        private static double Number(XElement element, string attribute)
        {
            return double.Parse((string)element.Attribute(attribute), CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
