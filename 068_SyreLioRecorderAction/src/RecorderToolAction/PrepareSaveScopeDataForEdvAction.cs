/*
 * Turns the recorder's charts and hidden signals into a RecordingDataModel for an EDV file, and
 * Execute then queues that model on the tool model. SetScopeSaveData walks each non-empty chart,
 * first saving its optional X-axis signal and then each displayed signal. Values come from
 * AdjustValues, which in single-trigger mode may take them from automation samples or trim samples
 * that were already saved. CopyValues and AddSignalDataToSuitableList group the stored series into
 * SignalsDataCollections that share an X axis, and give out IDs from the running counter
 * _signalID. _sourceSignalDataMap records which source signal each ID came from, so a signal met
 * again is linked instead of stored twice. This state lives in instance fields that are reset on
 * every SetScopeSaveData call, so one instance cannot serve two calls at the same time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyreLio.Controller.Action;
using SyreLio.Core.Model;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Analysis;
using SyreLio.Recorder.Model.Setup;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Common.EASComponents.Recording;
using NationalInstruments.Controls.Data;
using Properties = SyreLio.Recorder.Action.Properties;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Prepares recording data for saving to an EDV file.
    /// </summary>
    public class PrepareSaveScopeDataForEdvAction : IActionBaseExt<RecorderToolModel>
    {
        /// <summary>
        /// Next ID to give to a stored series. It starts at 1, so a key of 0 from the
        /// FirstOrDefault lookups below means that nothing was found.
        /// </summary>
        private int _signalID = 1;
        private Dictionary<int, SignalData> _sourceSignalDataMap;
        private Dictionary<AnalysisModel, List<SignalDisplayData>> _signalDisplayWithAnalysis;
        /// <summary>
        /// Automation samples indexed first by ChartData.Index and then by the signal's position in
        /// that chart. They are null when the displayed data is saved, and AdjustValues only reads
        /// them in single-trigger recording mode.
        /// </summary>
        public List<Dictionary<int, IList<Sample<double, double>>>> AutoData;
        /// <summary>
        /// Automation samples for hidden signals, read by position 0..Count-1. When set, its Count
        /// decides how many entries of the unshown list are visited, so the keys must run from 0
        /// and the list must be at least that long.
        /// </summary>
        public Dictionary<int, IList<Sample<double, double>>> AutoUnshownSignals;

        /// <summary>
        /// Constructor for saving the displayed data
        /// </summary>
        public PrepareSaveScopeDataForEdvAction()
        {
            AutoData = null;
            AutoUnshownSignals = null;
        }

        /// <summary>
        /// Constructor for signals in edv automation
        /// </summary>
        public PrepareSaveScopeDataForEdvAction(List<Dictionary<int, IList<Sample<double, double>>>> saveData, Dictionary<int, IList<Sample<double, double>>> unshownSaveData)
        {
            AutoData = saveData;
            AutoUnshownSignals = unshownSaveData;
        }

        /// <summary>
        /// The whole model is built before the lock is taken, so only the enqueue itself is held
        /// under the queue's lock.
        /// </summary>
        public void Execute(RecorderToolModel toolModel)
        {
            RecordingDataModel recordingData = SetScopeSaveData(toolModel, toolModel.DispData.ChartDataList.Values.ToList(), toolModel.DispData.UnShownSignalsList);

            // the operation is not thread safe, should lock until the operation is complete
            lock(toolModel.RecordingDataModelQueue)
            {
                toolModel.RecordingDataModelQueue.Enqueue(recordingData);
            }
        }

        /// <summary>
        /// Returns a new model for the given charts and hidden signals; the caller decides whether
        /// to queue it. Charts are handled in list order, and IDs grow in that order.
        /// </summary>
        public RecordingDataModel SetScopeSaveData(RecorderToolModel toolModel, List<ChartData> charts, List<SignalDisplayDataEx> unShownSignalsList)
        { 
            RecordingDataModel recordingDataModel = new RecordingDataModel();

            SetFileAndRecordingProperties(toolModel, recordingDataModel);
            
            // Reset so every saved file numbers its series from 1, even when this instance is
            // reused.
            _signalID = 1;
            recordingDataModel.SaveIndexValuesInFile = EASApplicationContext.Instance.CurrentSettingsModel.RecorderToolSettingsModel.SaveIndexValuesInFile;
            recordingDataModel.ChartDataList = new List<RecordingChartData>();
            List<SignalData> newSignalsData = new List<SignalData>();
            // Maps each saved ID to its source SignalData. It is used to spot signals shared by
            // several charts so they are written once.
            _sourceSignalDataMap = new Dictionary<int, SignalData>();
            _signalDisplayWithAnalysis = new Dictionary<AnalysisModel, List<SignalDisplayData>>();
            recordingDataModel.SignalsDataCollections = new List<SignalsDataCollection>();
            recordingDataModel.SignalsNameList = new Dictionary<int, string>();

            ChartsUtils.CalcMaxForSignal(toolModel);

            // Charts with a null or empty signal list are dropped entirely, including any X-axis
            // signal they have.
            var chartsToSave = charts.Where(ch => ch.SignalDisplayDataList != null && ch.SignalDisplayDataList.Count > 0).ToList();
            for (int i = 0; i < chartsToSave.Count; i++)
            {
                ChartData chartData = chartsToSave[i];
                // Built from the chart's persistent settings; the X-axis ID and display list are
                // filled in below.
                var liveScopeChartData = new RecordingChartData(chartData.ChartPersistent);
                liveScopeChartData.SignalDisplayDataList = new List<SignalDisplayData>();
                bool saveSignalData = false;
                if (chartData.ChartPersistent.XAxisSignal != null)
                {
                    // A source object that is already in the map was saved for an earlier chart,
                    // so the else branch only links to it.
                    if (!_sourceSignalDataMap.ContainsValue(chartData.ChartPersistent.XAxisSignal))
                    {
                        // Looks for a collection holding a series equal to this X-axis signal's
                        // values, whose own X axis source has values equal to this signal's X
                        // data, and whose saved name matches. When found, the chart reuses that
                        // collection's X-axis ID and nothing new is stored.
                        var sdc = recordingDataModel.SignalsDataCollections.FirstOrDefault(x => x.SignalDataList.Any(s=> s.Value.Values.SequenceEqual(chartData.ChartPersistent.XAxisSignal.DataCollection.GetYList())
                        && _sourceSignalDataMap.ContainsKey(x.XAxisSignalID) &&
                        _sourceSignalDataMap[x.XAxisSignalID].DataCollection.GetYList().SequenceEqual(chartData.ChartPersistent.XAxisSignal.DataCollection.GetXList())
                        && recordingDataModel.SignalsNameList.ContainsKey(s.Value.SignalRecordingId) && recordingDataModel.SignalsNameList[s.Value.SignalRecordingId] == chartData.ChartPersistent.XAxisSignal.Name));

                        if (sdc != null)
                        {
                            saveSignalData = false;
                            liveScopeChartData.XAxisSignalID = sdc.XAxisSignalID;
                        }
                        else
                        {
                            saveSignalData = true;
                        }
                    }
                    else
                    {
                        saveSignalData = false;
                        // With saveSignalData false, CopyValues only sets the chart's
                        // XAxisSignalID to the ID already held for this source signal.
                        CopyValues(recordingDataModel, chartData.ChartPersistent.XAxisSignal, null, null, null, newSignalsData, liveScopeChartData, false, saveSignalData);
                    }

                    if (saveSignalData)
                    {
                        List<double> dataX;
                        List<double> dataY;
                        // An X-axis signal is saved with isYAxis false, so the ID returned for its
                        // values becomes the chart's XAxisSignalID.
                        AdjustValues(toolModel, chartData.ChartPersistent.XAxisSignal, out dataX, out dataY, null);
                        CopyValues(recordingDataModel, chartData.ChartPersistent.XAxisSignal, null, dataX, dataY, newSignalsData, liveScopeChartData, false, saveSignalData);
                        _signalID++;
                    }
                }
                // Reset before the displayed signals so the X-axis decision does not carry over.
                saveSignalData = false;
                for (int j = 0; j < chartData.SignalDisplayDataList.Count; j++)
                {
                    var liveScopeSignalDataEx = chartData.SignalDisplayDataList[j];
                    // A signal shared by several charts is stored once, and later charts link to
                    // it by ID.
                    if (!_sourceSignalDataMap.ContainsValue(liveScopeSignalDataEx.SignalData))
                    {
                        saveSignalData = true;
                    }
                    else
                    {
                        saveSignalData = false;
                    }
                    var signalDisplayData = new SignalDisplayData();
                    signalDisplayData.LineColor = liveScopeSignalDataEx.LineColor;
                    signalDisplayData.LineSize = liveScopeSignalDataEx.LineSize;
                    signalDisplayData.LineType = liveScopeSignalDataEx.LineType;
                    signalDisplayData.Name = liveScopeSignalDataEx.Name;
                    if (saveSignalData)
                    {
                        List<double> toCpyXList;
                        List<double> toCpyYList;
                        // The automation samples are looked up by chart index and signal position
                        // j, matching the order of SignalDisplayDataList.
                        AdjustValues(toolModel, liveScopeSignalDataEx.SignalData, out toCpyXList, out toCpyYList, 
                                        AutoData != null ? AutoData[chartData.Index][j] : null);

                        // FFT results need a frequency X axis instead of time. The frequency list
                        // is the signal's X data, stored as a series whose X and Y are both that
                        // list.
                        if (liveScopeSignalDataEx.AnalysisModel != null &&
                            liveScopeSignalDataEx.AnalysisModel.Type == AnalysisType.FFT)
                        {
                            // Reuses an already stored frequency axis named XAXIS_NAME_Frequency
                            // with identical values, so several FFT signals with the same bins
                            // share one axis.
                            var sdc = recordingDataModel.SignalsDataCollections.FirstOrDefault(x => x.SignalDataList.Values.Any(s => s.Values.SequenceEqual(toCpyXList) && _sourceSignalDataMap.ContainsKey(x.XAxisSignalID) && _sourceSignalDataMap[x.XAxisSignalID].DataCollection.GetYList().SequenceEqual(toCpyXList) &&
                            recordingDataModel.SignalsNameList.ContainsKey(s.SignalRecordingId) && recordingDataModel.SignalsNameList[s.SignalRecordingId] == Properties.Resources.XAXIS_NAME_Frequency));

                            if (sdc != null)
                            {
                                liveScopeChartData.XAxisSignalID = sdc.XAxisSignalID;
                            }
                            else
                            {
                                // A synthetic source signal carries the frequency axis. Because
                                // its X equals its Y, AddSignalDataToSuitableList makes its one
                                // stored series the collection's X axis.
                                var signalData = new SignalData();
                                signalData.Name = Properties.Resources.XAXIS_NAME_Frequency;
                                signalData.DataCollection.SetData(toCpyXList, toCpyXList);
                                signalData.SignalMetaData = new SignalMetaData();
                                CopyValues(recordingDataModel, signalData, null, toCpyXList, toCpyXList, newSignalsData, liveScopeChartData, false, saveSignalData);
                                _signalID++;
                            }
                        }
                        // Stored as a Y series; CopyValues adds the display entry to this chart
                        // and sets its SignalID.
                        CopyValues(recordingDataModel, liveScopeSignalDataEx.SignalData, signalDisplayData, toCpyXList, toCpyYList, newSignalsData, liveScopeChartData, true, saveSignalData);
                        _signalID++;
                    }
                    else
                    {
                        if (liveScopeSignalDataEx.AnalysisModel != null &&
                            liveScopeSignalDataEx.AnalysisModel.Type == AnalysisType.FFT)
                        {
                            var toCpyXList = liveScopeSignalDataEx.SignalData.DataCollection.GetXList();
                            // For an FFT signal already stored, this finds the frequency axis
                            // saved earlier by comparing values and name. The default KeyValuePair
                            // gives key 0 when there is no match, so the chart's X-axis ID is left
                            // unchanged.
                            var key = _sourceSignalDataMap.Where(
                                                        s =>
                                                          s.Value.DataCollection.GetYList().SequenceEqual(toCpyXList) &&
                                                          s.Value.DataCollection.GetXList().SequenceEqual(toCpyXList) &&
                                                          s.Value.Name == Properties.Resources.XAXIS_NAME_Frequency).FirstOrDefault().Key;
                            if (key != 0)
                            {
                                liveScopeChartData.XAxisSignalID = key;
                            }
                        }
                        // No data is copied here; the display entry only gets the existing ID and
                        // is added to this chart.
                        CopyValues(recordingDataModel, liveScopeSignalDataEx.SignalData, signalDisplayData, null, null, newSignalsData, liveScopeChartData, true, saveSignalData);
                    }
                }
                recordingDataModel.ChartDataList.Add(liveScopeChartData);
            }

            bool saveUnshownSignalData = false;
            // In automation the sample dictionary's Count limits the loop, but the signal objects
            // still come from unShownSignalsList by the same position.
            int unshownCount = AutoUnshownSignals != null ? AutoUnshownSignals.Count : unShownSignalsList.Count;
            for (int i = 0; i < unshownCount; i++)
            {
                var liveScopeSignalDataEx = unShownSignalsList[i];
                // Hidden signals are saved only if they have no analysis and were not already
                // stored through a chart. Hidden analysis results are skipped.
                if (liveScopeSignalDataEx.AnalysisModel == null && !_sourceSignalDataMap.ContainsValue(liveScopeSignalDataEx.SignalData))
                {
                    saveUnshownSignalData = true;
                    var signalDisplayData = new SignalDisplayData();
                    signalDisplayData.LineColor = liveScopeSignalDataEx.LineColor;
                    signalDisplayData.LineSize = liveScopeSignalDataEx.LineSize;
                    signalDisplayData.LineType = liveScopeSignalDataEx.LineType;
                    signalDisplayData.Name = liveScopeSignalDataEx.Name;
                    if (saveUnshownSignalData)
                    {
                        List<double> toCpyXList;
                        List<double> toCpyYList;
                        AdjustValues(toolModel, liveScopeSignalDataEx.SignalData, out toCpyXList, out toCpyYList, AutoUnshownSignals != null ? AutoUnshownSignals[i] : null);
                        // A null chart means the series is stored with a name in SignalsNameList
                        // but is attached to no chart.
                        CopyValues(recordingDataModel, liveScopeSignalDataEx.SignalData, signalDisplayData, toCpyXList, toCpyYList, newSignalsData, null, true, saveUnshownSignalData);
                        _signalID++;
                    }
                }
            } 
            return recordingDataModel;
        }

        /// <summary>
        /// Uses the display's file and recording properties when present. Otherwise it builds
        /// defaults, and it always stamps LastUpdate with the current local time.
        /// </summary>
        private static void SetFileAndRecordingProperties(RecorderToolModel toolModel, RecordingDataModel recordingDataModel)
        {
            // The display's own FileProperties is assigned, not copied, so setting LastUpdate
            // below also updates it when it is a reference type.
            recordingDataModel.FileProperties = toolModel.DispData.RecordingFileProperties;
            DateTime now = DateTime.Now;
            if (recordingDataModel.FileProperties == null)
            {
                recordingDataModel.FileProperties = new FileProperties { CreationTime = now };
            }
            recordingDataModel.FileProperties.LastUpdate = now;
            recordingDataModel.RecordingProperties = toolModel.DispData.RecordingProperties;
            // Fallback recording properties take resolution, sampling time and record time from
            // the tool model's current selections; a null selection leaves that property at its
            // default.
            if (recordingDataModel.RecordingProperties == null)
            {
                recordingDataModel.RecordingProperties = new RecordingProperties();
                if (toolModel.SelectedResolution != null)
                {
                    recordingDataModel.RecordingProperties.Resolution = toolModel.SelectedResolution.value;
                }
                recordingDataModel.RecordingProperties.SamplingTime = toolModel.SamplingTime;
                if (toolModel.SelectedRecordTime != null)
                {
                    recordingDataModel.RecordingProperties.RecordingTime = toolModel.SelectedRecordTime.value;
                }
            }
        }

        /// <summary>
        /// Picks the X/Y values to save for one signal. In single-trigger recording mode it may
        /// also record LastSavedX, and after recording it may trim the source signal's stored data.
        /// </summary>
        private void AdjustValues(RecorderToolModel toolModel, SignalData signalData, out List<double> dataX, out List<double> dataY, IList<Sample<double, double>> autoList)
        {
            // Trigger handling applies only when there is a recording setup whose trigger mode is
            // Single.
            bool isTrigMode = toolModel.CurrentRecordingSetup != null && toolModel.CurrentRecordingSetup.TriggerSetup.TrigMode == TriggerMode.Single;
            List<double> toCpyX = null;
            List<double> toCpyY = null;
            // While recording, automation samples replace the live data when given: Index becomes
            // X and Value becomes Y. The last X is remembered so a later save can start after it.
            if (isTrigMode && toolModel.SelectedTarget.IsInRecordingMode)
            {
                if (autoList == null)
                {
                    toCpyX = signalData.DataCollection.GetXList();
                    toCpyY = signalData.DataCollection.GetYList();
                }
                else 
                {
                    toCpyX = autoList.Select(a => a.Index).ToList();
                    toCpyY = autoList.Select(a => a.Value).ToList();
                }
                toolModel.LastSavedX = toCpyX.Last();
            }

            // After recording, a save that follows one made during recording keeps only samples
            // newer than LastSavedX. This changes the source SignalData itself, not just the
            // values returned.
            if (isTrigMode && !toolModel.SelectedTarget.IsInRecordingMode && toolModel.LastSavedX > 0)
            {
                List<double> toUpdateX;
                List<double> toUpdateY;
                // find index of saved value
                int index = signalData.DataCollection.GetXList().IndexOf(toolModel.LastSavedX);
                if (index > -1)
                {
                    // Takes the range that starts after the matched sample. For example, X = [0,
                    // 1, 2, 3] with LastSavedX = 1 gives index 1 and keeps the samples from index
                    // 2 on.
                    toUpdateX = signalData.DataCollection.GetXRange(index + 1, signalData.DataCollection.Count);
                    toUpdateY = signalData.DataCollection.GetYRange(index + 1, signalData.DataCollection.Count);

                    signalData.DataCollection.SetData(toUpdateX, toUpdateY);
                }
            }
            // Falls back to the signal's current (possibly trimmed) data when no trigger-mode
            // values were chosen.
            dataX = toCpyX == null ? signalData.DataCollection.GetXList() : toCpyX;
            dataY = toCpyY == null ? signalData.DataCollection.GetYList() : toCpyY;
        }

        /// <summary>
        /// Either links a display entry or chart X axis to an already stored ID, or stores a copy
        /// of the signal and links to the new ID. isYAxis chooses between setting SignalID on the
        /// display entry and setting the chart's XAxisSignalID.
        /// </summary>
        private void CopyValues(RecordingDataModel recordingDataModel, SignalData signalData, SignalDisplayData liveScopeSignalData, 
                                                List<double> toCpyX, List<double> toCpyY, 
                                                List<SignalData> newSignalsData, RecordingChartData liveScopeChartData, 
                                                            bool isYAxis, bool saveSignalData)
        {
            if (!saveSignalData)
            {
                // Finds the ID under which this exact source signal was stored; it is 0 if absent.
                var key = _sourceSignalDataMap.FirstOrDefault(x => x.Value == signalData).Key;

                if (isYAxis) 
                {
                    if (liveScopeSignalData != null)
                    {
                        liveScopeSignalData.SignalID = key;
                        if (liveScopeChartData != null)
                        {
                            
                            liveScopeChartData.SignalDisplayDataList.Add(liveScopeSignalData);
                        }
                    }
                }
                else
                {
                    if (liveScopeChartData != null)
                    {
                        liveScopeChartData.XAxisSignalID = key;
                    }
                }
            }
            else
            {
                // The stored copy keeps the source's metadata, or its PIData when no metadata
                // exists, but holds only the values chosen by AdjustValues.
                SignalData signalDataToSave;
                if (signalData.SignalMetaData != null)
                {
                    signalDataToSave = new SignalData(signalData.SignalMetaData);
                }
                else
                {
                    signalDataToSave = new SignalData(signalData.PIData);
                }
                
                signalDataToSave.Name = signalData.Name;
                signalDataToSave.DataCollection.SetData(toCpyX, toCpyY);
                string signalName = liveScopeSignalData != null ? liveScopeSignalData.Name : signalDataToSave.Name;
                // The name saved for the series is the display name when one is given, otherwise
                // the signal's own name.
                var signalKey = AddSignalDataToSuitableList(recordingDataModel, signalDataToSave, liveScopeChartData, signalName);
                var existSignalData = GetSignalDataByKey(recordingDataModel.SignalsDataCollections, signalKey);
                // Linking to the chart happens only when the entry stored under the returned key
                // does not equal the new copy.
                if (!existSignalData.Equals(signalDataToSave))
                {
                    if (isYAxis)
                    {
                        if (liveScopeSignalData != null)
                        {
                            if (liveScopeChartData != null)
                            {
                                liveScopeChartData.SignalDisplayDataList.Add(liveScopeSignalData);
                            }
                            liveScopeSignalData.SignalID = signalKey;
                        }
                    }
                    else
                    {
                        if (liveScopeChartData != null)
                        {
                            liveScopeChartData.XAxisSignalID = signalKey;
                        }
                    }
                }
                // Both maps are written even when the key is an existing X axis that was reused,
                // which overwrites that axis's saved name.
                recordingDataModel.SignalsNameList[signalKey] = signalName;
                // The original source object is recorded, not the copy, so later ContainsValue
                // checks on the same source find it.
                _sourceSignalDataMap[signalKey] = signalData;
            }
        }

        /// <summary>
        /// Stores the Y values in a collection whose X axis matches the signal's X data and returns
        /// the ID the caller should link to. It may advance or step back _signalID, which the
        /// caller then increments once.
        /// </summary>
        private int AddSignalDataToSuitableList(RecordingDataModel recordingDataModel, SignalData signalData, RecordingChartData liveScopeChartData, string signalName)
        {
            Dictionary<int, SignalRecordingData> signalRecordingDataCollection = null;
            int signalKey;
            var xAxisSignalKey = GetXAxisSignalKey(recordingDataModel.SignalsDataCollections, signalData);
            signalKey = 0;
            List<double> dataX = signalData.DataCollection.GetXList();
            List<double> dataY = signalData.DataCollection.GetYList();
            if (xAxisSignalKey == -1)
            {
                signalRecordingDataCollection = new Dictionary<int, SignalRecordingData>();
                // No collection has this X data yet, so a new one is created whose X-axis ID is
                // the current counter.
                recordingDataModel.SignalsDataCollections.Add(new SignalsDataCollection(_signalID, signalRecordingDataCollection));
                var dataYisNotequalsdataX = !dataY.SequenceEqual(dataX);
                if (dataYisNotequalsdataX)
                {
                    signalRecordingDataCollection.Add(_signalID, new SignalRecordingData(_signalID, dataX));
                    string XAxisName = Properties.Resources.XAXIS_NAME_TIME;
                    // The X-axis name defaults to time; a chart that has no X-axis ID yet supplies
                    // its own X-axis name.
                    if (liveScopeChartData != null && liveScopeChartData.XAxisSignalID == 0)
                        XAxisName = ((RecordingChartData_Base)liveScopeChartData).XAxisName;
                    recordingDataModel.SignalsNameList.Add(_signalID, XAxisName);
                    _signalID++;
                }
                // When X differs from Y, for example with _signalID at 1, X is stored as 1, Y as 2
                // and 2 is returned. When X equals Y, the single series at that ID serves as the X
                // axis itself.
                signalKey = _signalID;
            }
            else
            {
                var isEqauals = dataY.SequenceEqual(dataX);
                // Due to operator precedence this reads: X equals Y, and either the existing axis
                // has the same name or both names are time or frequency.
                if (isEqauals && (recordingDataModel.SignalsNameList[xAxisSignalKey].Equals(signalName) ||
                    (signalName.Equals(Properties.Resources.XAXIS_NAME_TIME) ||
                     signalName.Equals(Properties.Resources.XAXIS_NAME_Frequency)) && 
                    (recordingDataModel.SignalsNameList[xAxisSignalKey].Equals(Properties.Resources.XAXIS_NAME_TIME) ||
                    recordingDataModel.SignalsNameList[xAxisSignalKey].Equals(Properties.Resources.XAXIS_NAME_Frequency))))
                {
                    signalKey = xAxisSignalKey;
                    // Reuses the existing axis without storing anything. Stepping back offsets the
                    // caller's increment, so no ID is skipped; with _signalID at 5 it drops to 4
                    // and the caller returns it to 5.
                    _signalID--;
                }
                else
                {
                    // Adds the Y series to the existing collection under the next free ID, which
                    // is also returned.
                    signalRecordingDataCollection =
                        recordingDataModel.SignalsDataCollections.First(s => s.XAxisSignalID == xAxisSignalKey).
                                                SignalDataList;
                    signalKey = _signalID;
                }
            }
            // Collection stays null only when an existing axis was reused, and then no series is
            // added.
            if (signalRecordingDataCollection != null)
            {
                signalRecordingDataCollection.Add(_signalID, new SignalRecordingData(_signalID, dataY));
            }
            return signalKey;
        }

        /// <summary>
        /// Returns the X-axis ID of the first collection whose axis values equal the signal's X
        /// data, or -1 when none does.
        /// </summary>
        private int GetXAxisSignalKey(List<SignalsDataCollection> signalsDataCollections, SignalData signalData)
        {
            foreach (var recordingData in signalsDataCollections)
            {
                if (recordingData.SignalDataList[recordingData.XAxisSignalID].Values.SequenceEqual(signalData.DataCollection.GetXList()))
                {
                    return recordingData.XAxisSignalID;
                }
            }
            return -1;
        }

        /// <summary>
        /// Searches every collection for the ID and returns the first match, or null when no
        /// collection holds it.
        /// </summary>
        private SignalRecordingData GetSignalDataByKey(List<SignalsDataCollection> signalsDataCollections, int signalId)
        {
            foreach (var collection in signalsDataCollections)
            {
                Dictionary<int, SignalRecordingData> dict = collection.SignalDataList;
                SignalRecordingData signalRecordingData = dict.FirstOrDefault(s => s.Key == signalId).Value;
                if (signalRecordingData != null)
                {
                    return signalRecordingData;
                }
            }
            return null;
        }

        /// <summary>
        /// This action needs a RecorderToolModel, so the overload without parameters always throws.
        /// </summary>
        public void Execute()
        {
            throw new NotSupportedException();
        }
    }
}
