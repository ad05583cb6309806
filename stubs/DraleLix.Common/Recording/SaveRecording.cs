// Stand-in for the maker's DraleLix.Common.EASComponents library (Recording): writes a saved scope
// (.edv, .txt or .csv) in the text chart format that the recorder's own file import reads back:
// a version line, then [File Properties], [Chart Properties], [Chart Data], [Signal Names] and one
// [Signals Data Group N] per set of signals that share an X axis. A .csv uses commas, others tabs.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DraleLix.Common.EASComponents.Recording
{
    public class SaveRecording
    {
        public const string FileHeader = "Gallerex txt chart ver 2.0";

        /// <summary>Writes the scope to path; false when the model is incomplete or the file can't be written.</summary>
        public bool Save(RecordingDataModel model, string path)
        {
            if (model == null || string.IsNullOrEmpty(path))
            {
                return false;
            }
            try
            {
                string d = ".csv".Equals(Path.GetExtension(path), StringComparison.OrdinalIgnoreCase) ? "," : "\t";
                File.WriteAllText(path, Format(model, d), Encoding.UTF8);
                return true;
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        private static string Format(RecordingDataModel model, string d)
        {
            var inv = CultureInfo.InvariantCulture;
            var charts = model.ChartDataList ?? new List<RecordingChartData>();
            var groups = model.SignalsDataCollections ?? new List<SignalsDataCollection>();
            var names = model.SignalsNameList ?? new Dictionary<int, string>();
            var sb = new StringBuilder();
            sb.AppendLine(FileHeader);
            // The reader skips the line after the version line.
            sb.AppendLine();

            sb.AppendLine("[File Properties]");
            if (model.FileProperties != null)
            {
                sb.AppendLine("Creation Time" + d + model.FileProperties.CreationTime.ToString("yyyy-MM-dd hh:mm:ss", inv));
                sb.AppendLine("Last Update" + d + model.FileProperties.LastUpdate.ToString("yyyy-MM-dd hh:mm:ss", inv));
            }
            if (model.RecordingProperties != null)
            {
                // The reader takes these three with the machine's own number format.
                sb.AppendLine("Resolution" + d + model.RecordingProperties.Resolution.ToString(CultureInfo.CurrentCulture));
                sb.AppendLine("Sampling Time" + d + model.RecordingProperties.SamplingTime.ToString(CultureInfo.CurrentCulture));
                sb.AppendLine("Recording Time" + d + model.RecordingProperties.RecordingTime.ToString(CultureInfo.CurrentCulture));
            }

            // Charts are numbered from 1 in list order; X No. 0 means a time axis.
            sb.AppendLine("[Chart Properties]");
            sb.AppendLine(string.Join(d, "No.", "Name", "X Linear", "X No."));
            for (int i = 0; i < charts.Count; i++)
            {
                var c = charts[i];
                sb.AppendLine(string.Join(d, (i + 1).ToString(inv), Clean(c.Name, d),
                    (c.XAxisScale == ScaleTypeGallerex.Linear).ToString(), c.XAxisSignalID.ToString(inv)));
            }

            sb.AppendLine("[Chart Data]");
            sb.AppendLine(string.Join(d, "Display No.", "X No.", "Y No.", "X Unit", "Y Unit", "Color", "Style", "Width"));
            for (int i = 0; i < charts.Count; i++)
            {
                var c = charts[i];
                foreach (var s in c.SignalDisplayDataList ?? new List<SignalDisplayData>())
                {
                    var group = groups.FirstOrDefault(g => g.SignalDataList != null && g.SignalDataList.ContainsKey(s.SignalID));
                    int xNo = c.XAxisSignalID != 0 ? c.XAxisSignalID : (group != null ? group.XAxisSignalID : 0);
                    sb.AppendLine(string.Join(d, (i + 1).ToString(inv), xNo.ToString(inv), s.SignalID.ToString(inv),
                        Clean(c.XAxisUnitName, d), Clean(c.YAxisUnitName, d), s.LineColor.ToArgb().ToString("X8", inv),
                        s.LineType.ToString(), s.LineSize.ToString()));
                }
            }

            sb.AppendLine("[Signal Names]");
            foreach (var n in names.OrderBy(n => n.Key))
            {
                sb.AppendLine(n.Key.ToString(inv) + d + Clean(n.Value, d));
            }

            int groupNo = 1;
            foreach (var g in groups)
            {
                if (g.SignalDataList == null || g.SignalDataList.Count == 0)
                {
                    continue;
                }
                // The X axis column comes first: the reader keys the group by its first id.
                var ids = g.SignalDataList.Keys.OrderBy(k => k == g.XAxisSignalID ? 0 : 1).ThenBy(k => k).ToList();
                var columns = ids.Select(k => g.SignalDataList[k].Values ?? new List<double>()).ToList();
                int rows = columns.Count == 0 ? 0 : columns.Max(v => v.Count);

                sb.AppendLine("[Signals Data Group " + groupNo++ + "]");
                var header = ids.Select(k => k.ToString(inv));
                if (model.SaveIndexValuesInFile)
                {
                    // Id 0 carries no data for the reader: the sample index, for a reader's eye.
                    header = new[] { "0" }.Concat(header);
                }
                sb.AppendLine(string.Join(d, header));
                for (int r = 0; r < rows; r++)
                {
                    var cells = columns.Select(v => r < v.Count ? v[r].ToString("R", inv) : string.Empty);
                    if (model.SaveIndexValuesInFile)
                    {
                        cells = new[] { r.ToString(inv) }.Concat(cells);
                    }
                    sb.AppendLine(string.Join(d, cells));
                }
            }
            return sb.ToString();
        }

        private static string Clean(string text, string delimiter)
        {
            return (text ?? string.Empty).Replace(delimiter, " ").Replace("\r", " ").Replace("\n", " ");
        }
    }
}
