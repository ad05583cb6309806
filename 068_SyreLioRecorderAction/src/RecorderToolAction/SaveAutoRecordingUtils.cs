/*
 * Reworks numbered auto-save recording files so that their combined length fits the recording
 * buffer. OrderAutoFiles first asks GetNeedDeleteLastFile how many samples overflow and whether
 * one file is surplus. It then loads each file as an ExportImportChart, can shift samples between
 * neighbouring files, and rewrites them under consecutive numbers in the requested format. It
 * deletes the surplus file and returns the names ordered by their numeric suffix. The static
 * IsFirstSave flag decides whether contents are shifted and whether .edv copies are written; the
 * other helpers find or delete files carrying a numeric suffix.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Recorder.Model;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    public static class SaveAutoRecordingUtils
    {
        public static List<string> OrderAutoFiles(RecorderToolModel toolModel, List<string> files, string rootFolder, string filesName, string extension)
        {
            int maxSignalCount, maxForSignal, lengthToRemove;
            bool needDeleteLastFile = GetNeedDeleteLastFile(toolModel, out maxSignalCount, out maxForSignal, out lengthToRemove, files.Count, out bool needLastFileData);

            // Non-.edv formats are rewritten on every call, while .edv files are rewritten only
            // while IsFirstSave is set.
            if (IsFirstSave || extension.ToLower() != ".edv")
                AdjustFiles(files, rootFolder, maxForSignal, toolModel, filesName, lengthToRemove, needDeleteLastFile, extension);
            // The surplus file is the last name in the incoming list; it is removed from disk and
            // from the list.
            if (needDeleteLastFile)
            {
                File.Delete(Path.Combine(rootFolder, files.Last()));
                files.Remove(files.Last());
            } 
            
            // For non-.edv formats the list is rebuilt from disk and sorted by the number after
            // filesName, and the highest-numbered file is removed once more when a file is
            // surplus.
            if (extension.ToLower() != ".edv")
            {
                var filesIn = Directory.GetFiles(rootFolder, filesName + "*" + extension);
                files = new List<string>(filesIn.OrderBy(o => GetAutoSaveFileIndex(o, filesName)).ToList());
                if (needDeleteLastFile)
                {
                    File.Delete(Path.Combine(rootFolder, files.Last()));
                    files.Remove(files.Last());
                }
            }

            // The number between each name's last '_' and last '.' sets its place. A number below
            // the current count is inserted at position number-1, any other number is appended,
            // and names without a number are dropped. For example, suffixes 3, 4, 1 give the order
            // 1, 3, 4.
            var ret = new List<string>();
            foreach (var t in files)
            {
                // file name *_x.* we need this x
                int start = t.LastIndexOf("_") + 1;
                int last = t.LastIndexOf(".") - t.LastIndexOf("_") - 1;
                string ind = t.Substring(start, last);
                int indAsInt;
                if (int.TryParse(ind, out indAsInt))
                {
                    if (indAsInt < ret.Count)
                        ret.Insert(indAsInt - 1, t);
                    else
                        ret.Add(t);
                }
            }
            return ret;
        }

        /// <summary>
        /// Takes the part after the last backslash and returns the integer between the gernalName
        /// prefix and the last '.'. It returns 0 when the name lacks the prefix, is no longer than
        /// it, or the text there is not an integer; with gernalName "Rec", "dir\Rec12.csv" yields
        /// 12.
        /// </summary>
        public static int GetAutoSaveFileIndex(string fileName, string gernalName)
        {
            var fileNameOnly = fileName;
            var fileNameIndex = fileNameOnly.LastIndexOf('\\');
            if (fileNameIndex >= 0)
            {
                fileNameOnly = fileNameOnly.Substring(fileNameIndex + 1);
            }
            if (!string.IsNullOrEmpty(fileNameOnly) && fileNameOnly.StartsWith(gernalName) && fileNameOnly.Length > gernalName.Length)
            {
                // file name *_x.* we need this x
                int lastIndex = fileNameOnly.LastIndexOf('.') - gernalName.Length;
                string maxIndexStr = fileNameOnly.Substring(gernalName.Length, lastIndex);
                int maxIndex;
                if (int.TryParse(maxIndexStr, out maxIndex))
                {
                    return maxIndex;
                }
            }
            return 0;
        }

        /// <summary>
        /// Deletes each numbered variant of fileName that GetSameAutoFiles finds in dir.
        /// </summary>
        public static void DeleteAuto(string fileName, string dir)
        {
            List<string> filesList = GetSameAutoFiles(fileName, dir);
            for (int i = 0; i < filesList.Count; i++)
                File.Delete(filesList[i]);
        }

        /// <summary>
        /// A file matches when the text between its last '_' and last '.' is all digits and its
        /// name with that part cut out equals fileName; for example, "Run_3.csv" matches "Run.csv".
        /// </summary>
        public static List<string> GetSameAutoFiles(string fileName, string directory)
        {
            return Directory.GetFiles(directory).Where(f => IsAutoFile(f) && IsSimilarName(Path.GetFileName(f), fileName)).ToList();
        }

        /// <summary>
        /// Deletes every file in rootFolder that matches filesName*extension, whether it is
        /// numbered or not.
        /// </summary>
        public static void DeleteTempFiles(string filesName, string rootFolder, string extension)
        {
            var files = new List<string>(Directory.GetFiles(rootFolder, filesName + "*" + extension));
            foreach (var file in files)
                File.Delete(file);
        }

        /// <summary>
        /// All lengths are counted in samples, that is, a time span divided by
        /// SamplingTime*TimeResolution. For example, maxForSignal 100, a buffer of 250, 4 files and
        /// 30 samples in the last file give total 330 and lengthToRemove 80. Only 3 files are
        /// needed, so the method returns true and keeps 80. When no file is surplus, or the excess
        /// exceeds a whole file, maxForSignal is subtracted from lengthToRemove.
        /// </summary>
        public static bool GetNeedDeleteLastFile(RecorderToolModel toolModel, out int maxSignalCount, out int maxForSignal, out int lengthToRemove, int filesCount, out bool needLastFileData)
        {
            maxSignalCount = GetMaxSignalCount(toolModel);
            maxForSignal = ChartsUtils.CalcMaxForSignal(toolModel);
            var totalSize = (int)(toolModel.CurrentRecordingSetup.RecordingBufferSize / (toolModel.SamplingTime * toolModel.CurrentRecordingSetup.TimeResolution));
            // First() throws InvalidOperationException when no chart holds a signal, so at least
            // one displayed signal is required.
            var signalsPoints = toolModel.DispData.ChartDataList.Values.Where(c => c.SignalDisplayDataList.Count > 0).First();
            // The last file's sample count is the last X position, in samples, modulo the per-file
            // maximum; the next line counts a remainder of 0 as a full file.
            var lastLen = (int)(signalsPoints.SignalDisplayDataList[0].SignalData.DataCollection.GetLastX() / (toolModel.SamplingTime * toolModel.CurrentRecordingSetup.TimeResolution)) % maxForSignal;
            var total = (filesCount - 1) * maxForSignal + (lastLen == 0 ? maxForSignal : lastLen);
            lengthToRemove = total - totalSize;
            var maxNeededFiles = (int)Math.Ceiling(totalSize / (double)maxForSignal);
            var extraFile = maxNeededFiles < filesCount;
            needLastFileData = extraFile && !(lengthToRemove > maxForSignal);
            if (!needLastFileData)
                lengthToRemove -= maxForSignal;
            return extraFile;
        }

        /// <summary>
        /// Loads every listed file and writes them all back under new numbers, shifting samples
        /// first only on the first save with a positive overflow.
        /// </summary>
        private static void AdjustFiles(List<string> files, string rootFolder, int maxForSignal, RecorderToolModel toolModel, string filesName, int lengthToRemove, bool needDeleteLastFile, string extension)
        {
            var exportImportCharts = GetExportImportCharts(files, rootFolder);
            if (IsFirstSave && lengthToRemove > 0)
            {
                OrderFilesContentByBuffer(exportImportCharts, maxForSignal, needDeleteLastFile, lengthToRemove);
            }
            SaveOrderFiles(exportImportCharts, toolModel, rootFolder, filesName, extension);
        }

        /// <summary>
        /// Each file is loaded into its own ExportImportChart from rootFolder plus the listed name,
        /// and the list order is kept.
        /// </summary>
        private static List<ExportImportChart> GetExportImportCharts(List<string> files, string rootFolder)
        {
            List<ExportImportChart> exportImportCharts = new List<ExportImportChart>();
            foreach (var fileName in files)
            {
                ExportImportChart exportImportChart = new ExportImportChart("", "Recorder");
                exportImportChart.FileName = Path.Combine(rootFolder, fileName);
                exportImportChart.LoadSavedChart();
                exportImportCharts.Add(exportImportChart);
            }
            return exportImportCharts;
        }
        
        /// <summary>
        /// Works on the reversed list, so each entry's next neighbour is the file numbered before
        /// it. Each kept entry drops its first lengthToRemove samples per signal and gets its
        /// neighbour's first lengthToRemove samples appended; the neighbour is read before it is
        /// trimmed. Signals are paired by index, so neighbours need equal signal counts. Example
        /// with files 1-4 and a surplus file: reversed to 4,3,2,1, file 4 takes 3's head, 3 takes
        /// 2's, 2 takes 1's, 1 is dropped, then the order is restored.
        /// </summary>
        private static void OrderFilesContentByBuffer(List<ExportImportChart> exportImportCharts, int maxForSignal,
            bool needDeleteLastFile, int lengthToRemove)
        {
            exportImportCharts.Reverse();
            // order files content by buffer start
            for (var i = 0; i < exportImportCharts.Count; i++)
            {
                if (needDeleteLastFile && i == exportImportCharts.Count - 1)
                    continue;
                for (var j = 0; j < exportImportCharts[i].LoadedSignals.Count; j++)
                {
                    var xList = exportImportCharts[i].LoadedSignals[j].DataCollection.GetXList();
                    var yList = exportImportCharts[i].LoadedSignals[j].DataCollection.GetYList();
                    // A signal holding fewer than lengthToRemove samples is emptied.
                    xList.RemoveRange(0, Math.Min(lengthToRemove, xList.Count));
                    yList.RemoveRange(0, Math.Min(lengthToRemove, yList.Count));
                    if (i + 1 < exportImportCharts.Count)
                    {
                        // Fewer samples are copied when the neighbour holds fewer than
                        // lengthToRemove.
                        var len = Math.Min(lengthToRemove, exportImportCharts[i + 1].LoadedSignals[j].DataCollection.Count);
                        var x = exportImportCharts[i + 1].LoadedSignals[j].DataCollection.GetXRange(0, len);
                        var y = exportImportCharts[i + 1].LoadedSignals[j].DataCollection.GetYRange(0, len);
                        xList.AddRange(x);
                        yList.AddRange(y);
                    }
                    exportImportCharts[i].LoadedSignals[j].DataCollection.SetData(xList, yList);
                }
            }
            if (needDeleteLastFile)
                exportImportCharts.RemoveAt(exportImportCharts.Count - 1);
            exportImportCharts.Reverse();
        }

        /// <summary>
        /// Extensions are matched case-sensitively. .txt, .csv and .edv go through the recording
        /// writer, .sdv goes through the external converter, and any other extension writes
        /// nothing.
        /// </summary>
        private static void SaveOrderFiles(List<ExportImportChart> exportImportCharts, RecorderToolModel toolModel,
            string rootFolder, string filesName, string extension)
        {
            switch (extension)
            {
                case ".txt":
                case ".csv":
                case ".edv":
                    SaveEdv(exportImportCharts, toolModel, rootFolder, filesName, extension);
                    break;
                case ".sdv":
                    SaveSdv(exportImportCharts, toolModel, rootFolder, filesName, extension);
                    break;
            }
        }

        /// <summary>
        /// Each chart's hidden signals are wrapped and passed, together with its charts, to the
        /// recording preparer. A null result skips that file, but i+1 still advances and leaves a
        /// gap in the numbering. On the first save a non-.edv format also writes filesName plus the
        /// number with .edv.
        /// </summary>
        private static void SaveEdv(List<ExportImportChart> exportImportCharts, RecorderToolModel toolModel, string rootFolder,
            string filesName, string extension)
        {
            for (int i = 0; i < exportImportCharts.Count; i++)
            {
                List<SignalDisplayDataEx> signals = new List<SignalDisplayDataEx>();
                foreach (var singal in exportImportCharts[i].UnShownSignals)
                    signals.Add(new SignalDisplayDataEx() { Name = singal.Name, SignalData = singal });
                var recordingData = new PrepareSaveScopeDataForEdvAction().SetScopeSaveData(
                    toolModel,
                    exportImportCharts[i].ChartDataList.Values.ToList(),
                    signals);
                if (recordingData == null)
                    continue;
                var saveRecording = new SaveRecording();
                saveRecording.Save(recordingData, Path.Combine(rootFolder, string.Format(filesName + "{0}" + extension, (i + 1))));
                if (IsFirstSave && extension.ToLower() != ".edv")
                    saveRecording.Save(recordingData, Path.Combine(rootFolder, string.Format(filesName + "{0}.edv", (i + 1))));
            }
        }
        
        /// <summary>
        /// Reuses the repository's SaveScopeAsSdvAction and hands it this file's charts before each
        /// run; that action clears ChartDataList when it finishes, so the field is set every time.
        /// Nothing is written when the repository returns no such action.
        /// </summary>
        private static void SaveSdv(List<ExportImportChart> exportImportCharts, RecorderToolModel toolModel, string rootFolder,
            string filesName, string extension)
        {
            for (int i = 0; i < exportImportCharts.Count; i++)
            {
                var saveFilePath = Path.Combine(rootFolder, string.Format(filesName + "{0}" + extension, (i + 1)));
                var saveSdv = ActionsRepository.Instance.GetIAction(typeof(SaveScopeAsSdvAction)) as IActionBaseExt<Tuple<RecorderToolModel, string>>;
                if (saveSdv != null)
                {
                    ((SaveScopeAsSdvAction)saveSdv).ChartDataList = exportImportCharts[i].ChartDataList;
                    saveSdv.Execute(new Tuple<RecorderToolModel, string>(toolModel, saveFilePath));
                }
            }
        }

        /// <summary>
        /// Returns true when the text between the last '_' and last '.' holds only digits. An empty
        /// run such as "a_.csv" also counts, and a name missing either character is rejected.
        /// </summary>
        private static bool IsAutoFile(string fileName)
        {
            int lastIndexOfDot = fileName.LastIndexOf(".");
            int lastIndexNumber = fileName.LastIndexOf("_");
            if (lastIndexOfDot == -1 || lastIndexNumber == -1)
                return false;
            bool isAutoFile = true;
            // check from _ to . is int number
            for (int i = lastIndexNumber + 1; i < lastIndexOfDot; i++)
                if (!char.IsDigit(fileName[i]))
                    isAutoFile = false;
            return isAutoFile;
        }

        /// <summary>
        /// Cuts from the last '_' up to the last '.', then compares the rest exactly and
        /// case-sensitively.
        /// </summary>
        private static bool IsSimilarName(string checkFile, string sourceFile)
        {
            int lastIndexNumber = checkFile.LastIndexOf('_');
            int lastIndexOfDot = checkFile.LastIndexOf(".");
            checkFile = checkFile.Remove(lastIndexNumber, lastIndexOfDot - lastIndexNumber);
            return checkFile == sourceFile;
        }

        /// <summary>
        /// Returns the largest signal count on any chart, and never less than 1, even with no
        /// charts.
        /// </summary>
        private static int GetMaxSignalCount(RecorderToolModel toolModel)
        {
            int signalsCount = 1;
            foreach (var chartData in toolModel.DispData.ChartDataList.Values)
                if (chartData.SignalDisplayDataList.Count > signalsCount)
                    signalsCount = chartData.SignalDisplayDataList.Count;
            return signalsCount;
        }

        /// <summary>
        /// Static flag shared by every caller. While it is true, AdjustFiles shifts contents and
        /// SaveEdv writes the extra .edv copies; this class never assigns it.
        /// </summary>
        public static bool IsFirstSave = true;
    }
}
