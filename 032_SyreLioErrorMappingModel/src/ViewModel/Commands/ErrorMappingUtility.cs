using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using SyreLio.ErrorMapping.Model.Editing;

namespace SyreLio.ErrorMapping.ViewModel.Commands
{
    /// <summary>
    /// Builds the point grids of the correction tables from their parameters, and keeps a mapping
    /// in a file: one XML file per device, holding the drive's table or the six GMAS tables A to
    /// F, each with its parameters and its values. For the controller such a file is converted
    /// into one text file per table.
    /// </summary>
    public static class ErrorMappingUtility
    {
        private const string RootElement = "ErrorMapping";
        private const string TableElement = "Table";
        private const string DimensionElement = "Dimension";
        private const string ValuesElement = "Values";
        private const string DriveDevice = "Drive";
        private const string GmasDevice = "GMAS";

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
                var drive = new DriveErrorMappingEditingModel();
                drive.ModuloPosition = Number(element, "ModuloPosition");
                drive.ModuloMode = (bool)element.Attribute("ModuloMode");
                drive.Socket = (int)element.Attribute("Socket");
                drive.ArrayMapped = (ArrayMappedEnum)Enum.Parse(typeof(ArrayMappedEnum), (string)element.Attribute("ArrayMapped"));
                drive.FromIndex = (int)element.Attribute("FromIndex");
                DriveErrorTableModel table = drive.ErrorTableModel;
                table.Interval = Number(element, "Interval");
                table.StartPosition = Number(element, "Start");
                table.NumberOfPoint = (int)element.Attribute("Points");
                drive.IsEnable = (bool)element.Attribute("Enable");

                drive.ListDimension = CreateDriveTable(table, null);
                SetValues(drive.ListDimension, element);
                drive.SelectedListDimension = drive.ListDimension;
                drive.IsChangedTarget = false;
                return drive;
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
                Dimension3 points = table.Table3Dimension;
                if (points == null || points.Count == 0 || points[0].Count == 0)
                {
                    continue;
                }

                var text = new StringBuilder();
                int dimensions = table.ErrorTableModel.Count;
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

                string file = Path.Combine(outputFolder,
                    string.Format("{0}_{1}.txt", Path.GetFileNameWithoutExtension(filePath), table.CharIndexTable));
                File.WriteAllText(file, text.ToString());
                files.Add(file);
            }
            return files;
        }

        private static XElement ValuesOf(IEnumerable<CellData> cells)
        {
            return new XElement(ValuesElement, cells == null ? string.Empty : Line(cells.Select(cell => cell.Value)));
        }

        private static void SetValues(IList<CellData> cells, XElement table)
        {
            if (cells == null)
            {
                return;
            }
            string[] values = ((string)table.Element(ValuesElement) ?? string.Empty)
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < cells.Count && i < values.Length; i++)
            {
                cells[i].Value = double.Parse(values[i], CultureInfo.InvariantCulture);
            }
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
