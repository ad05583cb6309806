/*
 * Keeps a numbered rotation of auto-saved .edv files per tool model, with the newest as index 1.
 * Under the model's AutoSaveLocker it shifts every existing file up by one index and writes the
 * next queued recording as index 1. During recording it then deletes the highest-indexed file when
 * the retained samples exceed the configured limit. File names are built from the workspace and
 * selected target names, so each combination rotates separately.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Base;
using SyreLio.Main.Model;
using SyreLio.Recorder.Model;
using SyreLio.Core.Base.Elements;
using SyreLio.Core.Model;
using DraleLix.Common.EASComponents.Recording;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Auto save scope to disk when Recorder State chanche to Finish
    /// </summary>
    public class AutoSaveScopeAction : IActionBaseExt<RecorderToolModel>
    {
        /// <summary>
        /// Orders indexes from high to low so that the renaming below runs from the highest index
        /// down.
        /// </summary>
        private class IndexedFilesReversedComparer : IComparer<int>
        {
            public int Compare(int x, int y)
            {
                if (x < y)
                {
                    return 1;
                }

                if (x > y)
                {
                    return -1;
                }

                return 0;
            }
        }

        public void Execute(RecorderToolModel toolModel)
        {
            // Use a different lock for memory MAV-24
            lock (toolModel.AutoSaveLocker)
            {
                var tempFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), @"SyreLio\Application Studio\", @"GMASAutomaticFiles", toolModel.Name);
                if (!Directory.Exists(tempFolder))
                    Directory.CreateDirectory(tempFolder);

                var workspaceName = MainModel.Instance.Workspace.Name;
                var targetName = toolModel.SelectedTarget.Name;
                string filesName = workspaceName + "_" + targetName + "_" + "AutoSave" + "_";

                // Bump the names by one
                SortedList<int, string> indexFilePath = new SortedList<int, string>(new IndexedFilesReversedComparer());
                var files = new List<string>(System.IO.Directory.GetFiles(tempFolder, filesName + "*" + ".edv"));
                foreach (string file in files)
                {
                    indexFilePath.Add(SaveAutoRecordingUtils.GetAutoSaveFileIndex(file, filesName), file);
                }
                // Renaming from the top avoids collisions: files 1, 2, 3 are renamed 3 to 4, then
                // 2 to 3, then 1 to 2, leaving index 1 free for the new save.
                foreach (KeyValuePair<int, string> kvp in indexFilePath)
                {
                    // GetFiles returns full paths and Path.Combine returns a rooted second
                    // argument unchanged, so path is the file as found.
                    var path = Path.Combine(tempFolder, kvp.Value);
                    var newPath = Path.Combine(tempFolder, String.Format(filesName + "{0}.edv", kvp.Key + 1));
                    File.Move(path, newPath);
                }

                if (toolModel.RecordingDataModelQueue.Count > 0)
                {
                    var recordingDataModel = toolModel.RecordingDataModelQueue.Dequeue();
                    if (recordingDataModel != null)
                    {
                        var saveRecording = new SaveRecording();
                        saveRecording.Save(recordingDataModel, Path.Combine(tempFolder, filesName + "1.edv"));
                    }

                    // Cleared whenever an item was dequeued, even a null one that writes nothing.
                    toolModel.NeedSaveAuto = false;
                }

                // Now delete some files, if needed
                files = new List<string>(Directory.GetFiles(tempFolder, filesName + "*" + ".edv"));

                // Sort by number
                files = new List<string>(System.Linq.Enumerable.OrderBy(files, o => SaveAutoRecordingUtils.GetAutoSaveFileIndex(o, filesName)));

                // Check if to decrease number of files
                int maxValue = 1;
                // maxValue ends as the largest signal count on any chart, and at least 1.
                foreach (ChartData chartData in toolModel.DispData.ChartDataList.Values)
                {
                    if (chartData.SignalDisplayDataList.Count > maxValue)
                        maxValue = chartData.SignalDisplayDataList.Count;
                }

                // How many samples are held by each file?
                int samplesHeldByFile = (int)(toolModel.CurrentRecordingSetup.RecordingBufferSize / (toolModel.SamplingTime * toolModel.CurrentRecordingSetup.TimeResolution)) * maxValue;

                // How many samples are currently held in total? 
                int totalNumOfSamples = EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.MaxContinuousRecordedSamples * files.Count;

                // Remove the fossil (if needed and if possible)
                bool deletingLastFile = (totalNumOfSamples - samplesHeldByFile) >= EASApplicationContext.Instance.DefaultSettingsModel.RecorderGeneralSettings.MaxContinuousRecordedSamples && toolModel.IsInRecording;
                // Files are sorted by ascending index, so Last is the highest index. Example: a
                // limit of 1000 samples and 3 files give 3000, and if a file holds 1500 then 3000
                // - 1500 = 1500 >= 1000, so that file is deleted; at most one file goes per call,
                // and none while not recording.
                if (deletingLastFile)
                {
                    File.Delete(Path.Combine(tempFolder, files.Last()));
                }
            }
        }

        public void Execute()
        {
        }
    }
}
