/*
 * Exports scope charts to an .sdv file through an external converter. SaveScopeTxt writes a
 * temporary, line-based Scope.txt holding the target path, the sample spacing, the chart and
 * signal counts and each signal's Y values. Execute then runs ScopedataExt.exe from the
 * application folder on that file. ChartDataList lets a caller supply charts other than the tool
 * model's, and it is reset after every run.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public class SaveScopeAsSdvAction : IActionBaseExt<Tuple<RecorderToolModel, string>>
    {
        /// <summary>
        /// When this is null at run time, the tool model's displayed charts are used.
        /// </summary>
        public SerializableDictionary<int, ChartData> ChartDataList;

        public void Execute(Tuple<RecorderToolModel, string> param)
        {
            try
            {
                try
                {
                    // An empty path means writing failed, and nothing is launched.
                    var saveFilePath = SaveScopeTxt(param.Item1, param.Item2);
                    if (string.IsNullOrEmpty(saveFilePath))
                        return;
                    var scopeFilePath = Path.Combine(StringHelper.ApplicationFolder(), "ScopedataExt.exe");
                    // Without the converter, the temporary file is left in place and nothing else
                    // happens.
                    if (!File.Exists(scopeFilePath))
                        return;
                    // modal, show the utility
                    var prc = System.Diagnostics.Process.Start(scopeFilePath, String.Format("\"{0}\"", saveFilePath));
                    if (prc == null)
                        return;
                    // The temporary file is deleted only when the converter exits within 10
                    // seconds; on timeout it stays and the process keeps running. Any exception is
                    // swallowed, so failures pass silently.
                    if (!prc.WaitForExit(10000)) // wait 10 sec
                        return;
                    File.Delete(saveFilePath);
                }
                catch { }
            }
            finally
            {
                // Cleared even on early return or exception, so the next call falls back to the
                // tool model's charts unless a caller sets it again.
                ChartDataList = null;
            }
        }
        
        public void Execute() { }
        
        private string SaveScopeTxt(RecorderToolModel toolModel, string fileName)
        {
            StreamWriter sw = null;
            try
            {
                if (ChartDataList == null)
                    ChartDataList = toolModel.DispData.ChartDataList;
                var tempFolder = Path.GetTempPath();
                // The fixed name means each export overwrites the previous temporary file.
                var saveFilePath = tempFolder + "Scope.txt";
                sw = new StreamWriter(saveFilePath);
                // print the file name
                sw.WriteLine("FileName");
                sw.WriteLine(fileName);
                sw.WriteLine("RecGap");
                var firstChart =
                    ChartDataList.Values.FirstOrDefault(
                        s => s.SignalDisplayDataList != null && s.SignalDisplayDataList.Count > 0 && !s.ChartPersistent.IsFrequencyChart);
                // When no non-frequency chart holds signals, the file ends after the RecGap label;
                // its path is still returned, so the converter runs on it.
                if (firstChart == null)
                {
                    sw.Close();
                    return saveFilePath;
                }
                sw.WriteLine(1); // always 1
                sw.WriteLine("dSample");
                // The spacing is the distance between the first two X values of the first signal;
                // the converter gets only Y values plus this spacing.
                double recGap = Math.Abs(firstChart.SignalDisplayDataList[0].SignalData.DataCollection.GetX(0) -
                                                     firstChart.SignalDisplayDataList[0].SignalData.DataCollection.GetX(1));
                sw.WriteLine(recGap.ToString(CultureInfo.InvariantCulture));

                // print the number of charts
                sw.WriteLine("DisplaysNumber");
                int charts = 0;
                // print the number of signals
                int signals = 0;
                // Only non-frequency charts with at least one signal are counted, which matches
                // the blocks written below.
                foreach (var key in ChartDataList.Values)
                {
                    if (key.SignalDisplayDataList.Count > 0 && !key.ChartPersistent.IsFrequencyChart)
                    {
                        charts++;
                        signals += key.SignalDisplayDataList.Count;
                    }
                }
                sw.WriteLine(charts.ToString(CultureInfo.InvariantCulture));
                sw.WriteLine("ValuesNumber");
                sw.WriteLine(signals.ToString(CultureInfo.InvariantCulture));

                foreach (int key in ChartDataList.Keys)
                {
                    ChartData chartData = ChartDataList[key];
                    if (chartData.ChartPersistent.IsFrequencyChart)
                        continue;
                    // Colors restart for each chart and cycle through SDVColors; with three
                    // colors, four signals use entries 0, 1, 2, 0.
                    int colorIndex = 0;
                    foreach (SignalDisplayDataEx signalDisplayDataEx in chartData.SignalDisplayDataList)
                    {
                        sw.WriteLine("Display");
                        sw.WriteLine((key + 1).ToString(CultureInfo.InvariantCulture));
                        sw.WriteLine("Color");
                        sw.WriteLine(EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.SDVColors[colorIndex++ % EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.SDVColors.Count]);
                        sw.WriteLine("NameVec");
                        var name = signalDisplayDataEx.Name;
                        // One trailing ']' or ')' is dropped before the replacements, so "Pos
                        // [mm]" becomes "Pos__mm".
                        if (name[name.Length - 1].Equals(']') || name[name.Length - 1].Equals(')'))
                            name = name.Remove(name.Length - 1, 1);
                        // replace unsupported chars
                        name = name.Replace(' ', '_');
                        name = name.Replace('.', '_');
                        name = name.Replace('[', '_');
                        name = name.Replace(']', '_');
                        name = name.Replace('(', '_');
                        name = name.Replace(')', '_');
                        sw.WriteLine(name);
                        // In circular-buffer mode while the target is recording, only the first
                        // MaxContinuousRecordedSamples values are written; otherwise every sample
                        // is written.
                        var maxSamples =
                            toolModel.CurrentRecordingSetup != null &&
                            toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.CircularBuffer &&
                            toolModel.SelectedTarget.IsInRecordingMode
                                ? Math.Min(signalDisplayDataEx.SignalData.DataCollection.Count,
                                    EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings
                                        .MaxContinuousRecordedSamples)
                                : signalDisplayDataEx.SignalData.DataCollection.Count;
                        // The header gives the number of samples written below.
                        sw.WriteLine("Vectors-" + maxSamples.ToString(CultureInfo.InvariantCulture));
                        for (int i = 0; i < maxSamples; i++)
                            sw.WriteLine(signalDisplayDataEx.SignalData.DataCollection
                                .GetY(i).ToString(CultureInfo.InvariantCulture));
                    }
                }
                sw.Close();
                return saveFilePath;
            }
            catch
            {
                // On any error the writer is closed and an empty path is returned, which makes
                // Execute stop.
                if (sw != null)
                    sw.Close();
                return "";
            }
        }
    }
}
