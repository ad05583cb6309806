/*
 * Loads a saved recorder chart file from disk and builds chart, signal and display models from it.
 * LoadSavedChart chooses the reader by file extension. ".sdv" files go through LoadSDVFile, which
 * reads a character buffer filled by ScopeWrapper. Every other file goes through LoadTextFile,
 * which reads a version header line and then either parses the 1.x line formats itself or passes
 * the open RcdReader to LoadNewFileFormat for the sectioned 2.0 format. The readers fill the
 * shared ChartDataList and LoadedSignals, and the 2.0 reader also fills Scope and UnShownSignals.
 * The text readers all consume lines from the single RcdReader, so helpers such as GetValue and
 * LoadDisplay must be called in the same order as the lines appear in the file.
 */
using SyreLio.Recorder.Action.Exceptions;
using System;
using System.IO;
using System.Collections.Generic;
using DraleLix.Common.EASComponents.Recording;
using System.Drawing;
using SyreLio.Recorder.Model;
using System.Windows.Forms;
using DraleLix.Common.EASComponents.Personality;
using SyreLio.Core.Base.Collections;
using SyreLio.Core.Base.Strings;
using SyreLio.ErrorProcessing;
using System.Text.RegularExpressions;
using SyreLio.Recorder.Action.Properties;
using System.Globalization;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Loader state lives in instance fields. LoadSavedChart replaces the chart, signal and ID
    /// collections on each call, so an instance can load another file after FileName is changed.
    /// RecordingProperties and FileProperties are kept between loads, however, and are only
    /// overwritten field by field.
    /// </summary>
    public class ExportImportChart
    {
        /// <summary>
        /// Dialog filters use the "description|pattern" pair form. The save list has a fourth, JPEG
        /// entry that the open list lacks, so the one-based filter indexes for saving and loading
        /// are kept apart in DlgFilterIndexSave and DlgFilterIndexLoad.
        /// </summary>
        private const string DlgFilterSave = "Text file (*.txt)|*.txt|SDV Viewer file (*.sdv)|*.sdv|Excel file (*.csv)|*.csv|JPEG files (*.jpg)|*.jpg";
        private const string DlgFilterOpen = "Text file (*.txt)|*.txt|SDV Viewer file (*.sdv)|*.sdv|Excel file (*.csv)|*.csv";
        /// <summary>
        /// These are the exact first lines that IdentificationFile maps to a format version.
        /// Headers 1.0 to 1.5 must match the whole line, while the 2.0 header may also carry
        /// trailing tab or comma characters.
        /// </summary>
        private const string StrGallerexTxtChart10 = "Gallerex txt chart ver 1.0";
        private const string StrGallerexTxtChart11 = "Gallerex txt chart ver 1.1";
        private const string StrGallerexTxtChart12 = "Gallerex txt chart ver 1.2";
        private const string StrGallerexTxtChart13 = "Gallerex txt chart ver 1.3";
        private const string StrGallerexTxtChart14 = "Gallerex txt chart ver 1.4";
        private const string StrGallerexTxtChart15 = "Gallerex txt chart ver 1.5";
        private const string StrGallerexTxtChart20 = "Gallerex txt chart ver 2.0";
        /// <summary>
        /// These are key names that GetValue expects before the first '=' of a property line, for
        /// example "Resolution=0.001". The comparison ignores case and surrounding spaces.
        /// </summary>
        private const string StrZoomNumber = "Zoom Number";
        private const string StrZoom = "Zoom";
        private const string StrResolution = "Resolution";
        private const string StrSamplingTime = "SamplingTime";
        private const string StrRecordTime = "RecordTime";
        private const string StrChartsYAxes = "ChartsYAxes";
        /// <summary>
        /// This is the initial number of points per signal in the SDV buffers. With 16 signals the
        /// first value buffer holds 16 × 4096 = 65536 doubles.
        /// </summary>
        private const int MaxVectorSize = 4096;

        /// <summary>
        /// Holds the format version as major × 10 + minor, so "ver 1.3" gives 13 and "ver 2.0"
        /// gives 20, while 0 means unrecognised. LoadTextFile sets it, and LoadDisplay reads it to
        /// decide whether zoom lines follow a display line.
        /// </summary>
        private int Version;
        private readonly string NameControls;
        /// <summary>
        /// A field rather than a local so that IdentificationFile, GetValue, GetAllValues,
        /// LoadDisplay and LoadNewFileFormat all advance the same stream position. It is only
        /// usable inside the using block in LoadTextFile.
        /// </summary>
        private StreamReader RcdReader;

        /// <summary>
        /// Marks the section of a 2.0 file being read. A line starting with '[' switches the
        /// section, and every other line is parsed according to the current value.
        /// </summary>
        private enum SegmentInFile
        {
            FileProperties,
            ChartProperties,
            DisplayData,
            SignalNames,
            SignalsData
        }

        #region ExportImportChart members
        /// <summary>
        /// Keyed by zero-based chart index, which is the one-based display or chart number from the
        /// file minus one.
        /// </summary>
        private SerializableDictionary<int, ChartData> _chartDataList;
        /// <summary>
        /// Only LoadNewFileFormat builds this model. It holds the signal names and the raw value
        /// lists of each data group read from a 2.0 file.
        /// </summary>
        private RecordingDataModel _scope;
        /// <summary>
        /// Maps a 2.0 signal ID to the SignalData built for it. Because of this cache each ID is
        /// converted and added to LoadedSignals only once, and after loading the keys tell which
        /// signals were referenced by a chart.
        /// </summary>
        private Dictionary<int, SignalData> _signalsDataID;

        #endregion


        #region ExportImportChart properties
        /// <summary>
        /// Receives every SignalData the loaders create, including the x-axis signals that
        /// SaveXAxisSignal adds for the 1.x text formats.
        /// </summary>
        public SerializableList<SignalData> LoadedSignals { get; set; }
        /// <summary>
        /// Only the 2.0 reader fills this list, with the data-group signals that no display row or
        /// chart X column referenced.
        /// </summary>
        public SerializableList<SignalData> UnShownSignals { get; set; }

        public RecordingProperties RecordingProperties { get; set; }
        public FileProperties FileProperties { get; set; }
        public SerializableDictionary<int, ChartData> ChartDataList
        {
            get { return _chartDataList; }
            set { _chartDataList = value; }
        }

        public RecordingDataModel Scope
        {
            get { return _scope; }
        }

        public string FileName { get; set; }
        public RecorderToolModel ToolModel { get; set; }
        /// <summary>
        /// Seeds the open dialog. After a confirmed selection it becomes the folder of the chosen
        /// file.
        /// </summary>
        public string DlgInitialDirectory { get; private set; }

        /// <summary>
        /// These are one-based indexes into the pipe-separated filter lists, as the file dialog
        /// filter expects.
        /// </summary>
        public int DlgFilterIndexLoad { get; set; }
        public int DlgFilterIndexSave { get; set; }

        #endregion

        #region Ctor Methods

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="dlgInitialDirectory">Initial directory of the file dialog.</param>
        /// <param name="nameControls">Name of the controls.</param>
        public ExportImportChart(string dlgInitialDirectory, string nameControls)
        {
            DlgInitialDirectory = dlgInitialDirectory;
            NameControls = nameControls;
        }
        #endregion

        /// <summary>
        /// This function loads a saved scope file to the recorder
        /// </summary>
        /// <returns></returns>
        public bool LoadSavedChart()
        {
            // Existing property objects are reused. A loader only writes the fields its format
            // supplies, so fields missing from a file keep the values from earlier loads or from
            // the caller.
            if (RecordingProperties == null)
            {
                RecordingProperties = new RecordingProperties();
            }
            if (FileProperties == null)
            {
                FileProperties = new FileProperties();
            }

            // These collections are new on every load, so charts and signals from an earlier file
            // are never mixed into the new result.
            _chartDataList = new SerializableDictionary<int, ChartData>();
            LoadedSignals = new SerializableList<SignalData>();
            UnShownSignals = new SerializableList<SignalData>();
            _signalsDataID = new Dictionary<int, SignalData>();

            // GetExtension includes the leading dot. A file name without an extension yields an
            // empty string and falls through to the text loader.
            string extension = System.IO.Path.GetExtension(FileName);

            try
            {
                if (".sdv".Equals(extension, StringComparison.InvariantCultureIgnoreCase))
                {
                    // SDV files carry no resolution or sampling lines, so fixed values are set:
                    // resolution 1 and a sampling time of 0.5 / 1000 = 0.0005.
                    RecordingProperties.Resolution = 1;
                    RecordingProperties.SamplingTime = 0.5 / 1000;

                    // LoadSDVFile overwrites this with the largest last x value over all charts.
                    // It is copied to RecordingTime only when the load succeeds.
                    double recordTime = 1;
                    if (LoadSDVFile(ref recordTime))
                    {
                        RecordingProperties.RecordingTime = recordTime;
                        return true;
                    }
                    else { return false; }

                }
                else
                {
                    // Text, CSV and any other extension are read as text; the header line inside
                    // the file, not the extension, selects the format.
                    if (LoadTextFile())
                        return true;
                }

            }
            catch (Exception exception)
            {
                throw exception;
            }
            return false;
        }



        /// <summary>
        /// Loads the chart data from a text file
        /// </summary>
        /// <returns></returns>
        private bool LoadTextFile()
        {
            // Reads the 1.x text formats: a version line, property lines in a fixed order, then
            // blocks that each start with a 'D' display line followed by "index,x,y" rows. A
            // block's signal is committed only when the next 'D' line or the end of file is
            // reached. Until then, chartData and the values LoadDisplay set describe the pending
            // block.
            string xName = string.Empty;
            string yName = string.Empty;
            char[] splitSign = { ',' };
            // Keyed by the one-based chart number as written in the file. It is only filled for
            // version 1.4 and later.
            Dictionary<int, string> chartsYAxes = new Dictionary<int, string>();
            Dictionary<int, string> chartsName = new Dictionary<int, string>();



            ChartData chartData = null;
            SignalDisplayDataEx displayData = null;
            string line;
            int dispNumber = 1;
            string strResolution;
            double d;
            string allNames;
            Regex chartsTitlesReg;

            using (RcdReader = new System.IO.StreamReader(FileName))
            {
                chartData = null;
                displayData = null;
                // The header must be the first line. Reading it here advances the shared reader,
                // so every later read starts at the second line.
                Version = this.IdentificationFile();

                if (Version == 0) { return false; }
                // The 2.0 reader continues on the same open reader, just past the header line.
                if (Version == 20)
                {
                    return LoadNewFileFormat();
                }
                // Version 1.0 has only a "Displays=" line and no timing lines, so Resolution,
                // SamplingTime and RecordingTime keep their current values.
                if (Version == 10)
                {
                    line = GetValue("Displays");

                    if (string.Empty.Equals(line))
                    {
                        return false;
                    }
                }
                else
                {
                    // Property lines must follow in this order: Resolution and SamplingTime, then
                    // RecordTime from 1.3, ChartsYAxes from 1.4 and ChartsNames from 1.5. GetValue
                    // returns empty when a line has another key, so an out-of-order line ends the
                    // load with false.
                    strResolution = GetValue(StrResolution);
                    if (strResolution.Equals(string.Empty))
                    {
                        return false;
                    }

                    if (!StringHelper.TryParseDouble(strResolution, out d))
                    {
                        SetError(FileName);
                    }
                    RecordingProperties.Resolution = d;


                    strResolution = GetValue(StrSamplingTime);
                    if (strResolution.Equals(string.Empty))
                    {
                        return false;
                    }

                    if (!StringHelper.TryParseDouble(strResolution, out d))
                    {
                        SetError(FileName);
                    }
                    RecordingProperties.SamplingTime = d;

                    // This reads as "version 13 or later". The nested tests below use the same
                    // pattern for 14 and 15.
                    if (!(Version < 13))
                    {
                        strResolution = GetValue(StrRecordTime);
                        if (strResolution.Equals(string.Empty))
                        {
                            return false;
                        }

                        if (!StringHelper.TryParseDouble(strResolution, out d))
                        {
                            SetError(FileName);
                        }
                        RecordingProperties.RecordingTime = d;

                        //Version 1.4 includes Y axes names of the charts
                        if (!(Version < 14))
                        {
                            allNames = GetValue(StrChartsYAxes);
                            if (allNames.Equals(string.Empty))
                            {
                                return false;
                            }
                            if (string.IsNullOrEmpty(allNames))
                            {
                                return false;
                            }
                            // Captures a single digit, a colon and a non-empty double-quoted name.
                            // For example, 1:"Volts" 2:"Amps" yields {1: Volts, 2: Amps}.
                            chartsTitlesReg = new Regex("(\\d)[:][\"]([^\"]+)[\"]");
                            MatchCollection matches = chartsTitlesReg.Matches(allNames);
                            foreach (Match match in matches)
                            {
                                if (match.Groups.Count > 2)
                                {
                                    string chartNumber = match.Groups[1].Value.Trim();
                                    string chartName = match.Groups[2].Value.Trim();

                                    int chartNum;
                                    if (!int.TryParse(chartNumber, out chartNum))
                                    {
                                        SetError(FileName);
                                        return false;
                                    }
                                    // When a chart number repeats, the first name wins.
                                    if (!chartsYAxes.ContainsKey(chartNum))
                                        chartsYAxes.Add(chartNum, chartName);
                                }
                            }

                            //Version 1.5 includes chart names of the charts
                            if (!(Version < 15))
                            {
                                allNames = GetValue("ChartsNames");
                                if (string.IsNullOrEmpty(allNames))
                                {
                                    return false;
                                }


                                // If no non-empty quoted name matches, the pattern for empty
                                // quotes such as 1:"" is tried. Its matches have only two groups,
                                // so name stays empty and the chart gets the Chart_txt default
                                // built from its number.
                                matches = chartsTitlesReg.Matches(allNames);
                                if (matches.Count == 0)
                                {
                                    chartsTitlesReg = new Regex("(\\d)[:][\"][\"]");
                                    matches = chartsTitlesReg.Matches(allNames);
                                }
                                foreach (Match match in matches)
                                {
                                    string name = string.Empty;
                                    string strChartNumber = match.Groups[1].Value.Trim();
                                    if (match.Groups.Count > 2)
                                    {
                                        name = match.Groups[2].Value.Trim();
                                    }

                                    int chartNum;
                                    if (!int.TryParse(strChartNumber, out chartNum))
                                    {
                                        SetError(FileName);
                                        return false;
                                    }
                                    if (!chartsName.ContainsKey(chartNum))
                                    {
                                        if (string.IsNullOrEmpty(name))
                                        {
                                            name = string.Format(Properties.Resources.Chart_txt, chartNum.ToString());
                                        }
                                        chartsName.Add(chartNum, name);
                                    }
                                }
                            }


                        }
                    }
                }

                // Holds the pending block's data and its display settings. These defaults apply
                // until the first LoadDisplay call overwrites them through its ref parameters.
                List<double> time = new List<double>();
                List<double> values = new List<double>();
                Color color = Color.Black;
                LineStyleGallerex lineType = LineStyleGallerex.Solid;
                LineWidth lineSize = LineWidth.Width_2;

                // Kept as an int because LoadDisplay fills it with int.TryParse; it is cast to
                // ScaleTypeGallerex when applied to a chart.
                int x_Axis_Scale = (int)ScaleTypeGallerex.Linear;
                bool isFrequency = false;
                string xUnitName = string.Empty;
                string xBaseName = string.Empty;

                while ((line = RcdReader.ReadLine()) != null)
                {
                    if (line[0] == 'D')
                    {
                        // A new 'D' line closes the previous block. Its collected time and values
                        // become one signal in the previous chart, and that chart's x-axis
                        // settings come from the display line that opened the block.
                        if (time != null)
                        {
                            if (time.Count > 0)
                            {
                                var data = new SignalData();
                                data.DataCollection.SetData(time, values);
                                data.Name = yName;

                                data.SignalMetaData = new SignalMetaData();
                                data.SignalMetaData.Name = yName;
                                if (isFrequency)
                                {
                                    data.FrequencyValues = new List<double>(values);
                                }
                                displayData = new SignalDisplayDataEx();
                                displayData.Name = yName;
                                displayData.ShowSignalName = true;
                                displayData.SignalData = data;
                                displayData.LineColor = color;
                                displayData.LineType = lineType;
                                displayData.LineSize = lineSize;
                                LoadedSignals.Add(data);
                                chartData.SignalDisplayDataList.Add(displayData);
                                // The literal "Time(sec)" is replaced by the XAXIS_NAME_TIME
                                // resource text. Any other x name is kept as written.
                                chartData.ChartPersistent.XAxisName = "Time(sec)".Equals(xName) ? Properties.Resources.XAXIS_NAME_TIME : xName;
                                chartData.ChartPersistent.XAxisScale = (ScaleTypeGallerex)x_Axis_Scale;
                                chartData.ChartPersistent.IsFrequencyChart = (isFrequency);
                                chartData.ChartPersistent.XAxisUnitName = (xUnitName);
                                chartData.ChartPersistent.XBaseName = (xBaseName);

                                // xName takes the possibly replaced name, so SaveXAxisSignal files
                                // the time axis under the resource name and adds it only once.
                                xName = chartData.ChartPersistent.XAxisName;
                                SaveXAxisSignal(xName, time);
                            }
                        }


                        // LoadDisplay returns the one-based display number from this line. From
                        // version 1.2 it also reads the zoom lines that follow, so those never
                        // reach the data-row branch.
                        dispNumber = LoadDisplay(line, dispNumber, ref color, ref xName, ref yName, ref x_Axis_Scale, ref isFrequency, ref xUnitName, ref xBaseName, ref lineType, ref lineSize);
                        chartData = null;
                        // Charts are looked up by display number minus one. An existing chart is
                        // reused, so two 'D' lines with number 2 both add signals to chart index
                        // 1. A null entry is replaced, and a missing chart is created. Only newly
                        // created charts receive the Y-axis name from ChartsYAxes.
                        if (ChartDataList.ContainsKey(dispNumber - 1))
                        {
                            if (ChartDataList[dispNumber - 1] != null)
                            {
                                chartData = ChartDataList[dispNumber - 1];
                            }
                            else
                            {
                                chartData = new ChartData(dispNumber - 1);
                                ChartDataList[chartData.Index] = chartData;
                            }
                        }
                        else
                        {
                            //Chart wasn't created. The chart will be created with the same characteristics as saved.
                            chartData = new ChartData(dispNumber - 1);
                            ChartDataList.Add(chartData.Index, chartData);
                            if (chartsYAxes.ContainsKey(dispNumber))
                            {
                                chartData.ChartPersistent.YAxisName = chartsYAxes[dispNumber];
                            }
                        }
                        // The chart name is set again for every display line, from ChartsNames
                        // when listed, otherwise from the Chart_txt format with the display
                        // number.
                        if (chartsName.ContainsKey(dispNumber))
                        {
                            chartData.ChartPersistent.Name = chartsName[dispNumber];
                        }
                        else
                        {
                            chartData.ChartPersistent.Name = string.Format(Properties.Resources.Chart_txt, dispNumber);
                        }


                        // Fresh lists are started so the signal just committed keeps its own time
                        // and value lists.
                        time = new List<double>();
                        values = new List<double>();
                    }
                    else if (line[0] == 'A')
                    {
                        // An 'A' line ends the load with an exception that passes out of
                        // LoadSavedChart to the caller.
                        throw new SpecifiedMessageException(Properties.Resources.ERR_SCOPE_CONTAINS_ANALYSIS, null);
                    }
                    else if (time != null)
                    {
                        // A data row is "index,x,y": the first field is never read, the second is
                        // x and the third is y. Fewer than three fields reports an error and
                        // returns false.
                        var lineSplits = line.Split(splitSign);

                        if (lineSplits.Length < 3) { SetError(this.FileName); return false; }

                        // With a positive resolution on a non-frequency chart, x is generated
                        // rather than read. For resolution 0.001, three rows give 0, 0.001 and
                        // 0.002 whatever the x column holds. Frequency charts and non-positive
                        // resolutions use the parsed x field.
                        if (RecordingProperties.Resolution > 0 && !isFrequency)
                        {
                            if (time.Count == 0) { time.Add(0); }
                            else { time.Add(time[time.Count - 1] + RecordingProperties.Resolution); }
                        }
                        else
                        {
                            double x;
                            if (!StringHelper.TryParseDouble(lineSplits[1], out x))
                            {
                                SetError(this.FileName);
                            }
                            time.Add(x);
                        }

                        double y;
                        if (!StringHelper.TryParseDouble(lineSplits[2], out y))
                        {
                            SetError(this.FileName);
                        }
                        values.Add(y);
                    }
                }

                // The last block has no following 'D' line, so it is committed here after the end
                // of file, in the same way as the in-loop commit.
                if (time != null && time.Count > 0)
                {
                    SignalData data = new SignalData();
                    data.DataCollection.SetData(time, values);
                    data.SignalMetaData = new SignalMetaData();

                    if (isFrequency)
                    {
                        data.FrequencyValues = new List<double>(values);
                    }


                    displayData = new SignalDisplayDataEx();
                    displayData.Name = yName;
                    displayData.ShowSignalName = true;

                    data.Name = yName;
                    data.SignalMetaData.Name = yName;
                    displayData.SignalData = data;

                    displayData.LineColor = color;
                    displayData.LineType = lineType;
                    displayData.LineSize = lineSize;
                    LoadedSignals.Add(data);

                    chartData.SignalDisplayDataList.Add(displayData);

                    chartData.ChartPersistent.XAxisName = "Time(sec)".Equals(xName) ? Properties.Resources.XAXIS_NAME_TIME : xName;
                    chartData.ChartPersistent.XAxisScale = (ScaleTypeGallerex)x_Axis_Scale;
                    chartData.ChartPersistent.IsFrequencyChart = isFrequency;
                    chartData.ChartPersistent.XAxisUnitName = (xUnitName);
                    chartData.ChartPersistent.XBaseName = (xBaseName);

                    xName = chartData.ChartPersistent.XAxisName;
                    SaveXAxisSignal(xName, time);
                }

                RcdReader.Close();
            }
            return true;


        }

        /// <summary>
        /// This function loads new Scope format
        /// </summary>
        private bool LoadNewFileFormat()
        {
            // Reads the 2.0 sectioned format in one pass, keeping display rows, chart X columns
            // and signal values separately. Charts are linked to signals only after the whole file
            // is read, because a display row may name signal IDs whose names and values appear in
            // other sections.
            ChartData chartData = null;
            SignalDisplayDataEx displayData = null;
            string xName = string.Empty;
            string text = string.Empty;
            Dictionary<int, string> chartsYAxes = new Dictionary<int, string>();
            string line;
            // The line following the version header is read and discarded before the section loop
            // starts.
            line = RcdReader.ReadLine();
            Dictionary<int, string> chartsName = new Dictionary<int, string>();
            List<double> time = new List<double>();
            List<double> values = new List<double>();
            int dispNumber = 1;
            Dictionary<AnalysisModel, List<string>> analysisModels = new Dictionary<AnalysisModel, List<string>>();
            string[] columnsToReadBuffer = null;
            Dictionary<string, int> columnsName = null;
            List<DisplaySignalBaseData> displaySignalBaseDataList = new List<DisplaySignalBaseData>();

            // Starts in DisplayData, so lines before the first section header are checked as
            // display rows or as a display column-header row.
            ExportImportChart.SegmentInFile currentSegment = SegmentInFile.DisplayData;
            _scope = new RecordingDataModel();

            int loadDataGroup = 0;
            bool isFirstLineOfSegment = true;
            // Maps a value column position in the current data group to its signal ID. IDs of 0 or
            // below mark columns whose values are skipped.
            Dictionary<int, int> signaldidx = new Dictionary<int, int>();
            Dictionary<int, SignalRecordingData> signalRecordingData = null;
            _scope.SignalsDataCollections = new List<SignalsDataCollection>();


            // Maps a zero-based chart index to the signal ID from that chart's "X No." column; 0
            // means the chart has no X signal.
            Dictionary<int, int> chartsXNo = new Dictionary<int, int>();


            // The delimiter is chosen once: from the first File Properties line, or else from the
            // Chart Properties header when no File Properties line came first. Later sections
            // reuse that choice.
            bool hasLoadedFileProperties = false;
            // Tab is the default. It switches to comma when the deciding line holds no tab, since
            // splitting then yields a single field.
            char delimiter = '\t';
            while ((line = RcdReader.ReadLine()) != null)
            {

                // Skips lines that are empty or made only of the current delimiter, for example a
                // row of tabs between sections.
                if (line.TrimEnd(delimiter).Length == 0) { continue; }

                if (line[0] == '[')
                {
                    if (line.StartsWith("[File Properties]"))
                    {
                        currentSegment = SegmentInFile.FileProperties;
                    }
                    else if (line.StartsWith("[Chart Properties]"))
                    {
                        currentSegment = SegmentInFile.ChartProperties;
                        isFirstLineOfSegment = true;
                    }
                    else if (line.StartsWith("[Chart Data]"))
                    {
                        currentSegment = SegmentInFile.DisplayData;
                        isFirstLineOfSegment = true;
                    }
                    else if (line.StartsWith("[Signal Names]"))
                    {
                        currentSegment = SegmentInFile.SignalNames;
                        _scope.SignalsNameList = new Dictionary<int, string>();

                    }
                    else if (line.StartsWith("[Signals Data Group"))
                    {
                        // The group number is the first run of digits in the header, so "[Signals
                        // Data Group 3]" gives 3.
                        loadDataGroup = System.Convert.ToInt32(Regex.Match(line, @"\d+").Value);
                        if (loadDataGroup > 1)
                        {
                            int valueslength = signalRecordingData.Count;
                        }

                        currentSegment = SegmentInFile.SignalsData;
                        isFirstLineOfSegment = true;
                    }
                    continue;
                }

                switch (currentSegment)
                {

                    case SegmentInFile.FileProperties:

                        // A line with no tab is split again on comma, and that comma choice sticks
                        // for the rest of the file.
                        string[] lineSplits = line.Split(delimiter);
                        if (lineSplits.Length == 1)
                        {
                            delimiter = ',';
                            lineSplits = line.Split(delimiter);
                        }
                        hasLoadedFileProperties = true;
                        ExtractFilePropertiesLine(lineSplits);

                        continue;

                    case SegmentInFile.ChartProperties:
                        // The first line of the section is the column title row. Titles are
                        // trimmed and mapped to their positions, so columns may come in any order
                        // and rows are read by title.
                        if (isFirstLineOfSegment)
                        {
                            string[] columnTitleNames = line.Split(delimiter);
                            if (!hasLoadedFileProperties && columnTitleNames.Length == 1)
                            {
                                delimiter = ',';
                                columnTitleNames = line.Split(delimiter);
                            }
                            hasLoadedFileProperties = true;
                            columnsName = new Dictionary<string, int>();
                            int arrayIdx = 0;
                            foreach (string columnTitleName in columnTitleNames)
                            {
                                columnsName[columnTitleName.Trim()] = arrayIdx;
                                arrayIdx++;
                            }

                            isFirstLineOfSegment = false;
                            continue;
                        }
                        this.ExtractChartPropertiesLine(columnsName, line, delimiter, chartsXNo);

                        break;
                    case SegmentInFile.DisplayData:
                        // Display rows are recognised by a digit as their first character. The
                        // display number used later comes from the "Display No." column, not from
                        // this test.
                        if (int.TryParse(line[0].ToString(), out dispNumber))
                        {
                            displaySignalBaseDataList.Add(this.ExtractDisplySignalLine(columnsName, line, delimiter));
                            continue;
                        }
                        else if (line[0] == 'D')
                        {
                            string[] columnTitleNames = line.Split(delimiter);
                            columnsName = new Dictionary<string, int>();
                            int arrayIdx = 0;
                            foreach (string columnTitleName in columnTitleNames)
                            {
                                columnsName[columnTitleName.Trim()] = arrayIdx;
                                arrayIdx++;
                            }
                            continue;
                        }

                        break;

                    case SegmentInFile.SignalNames:
                        if (string.IsNullOrEmpty(line))
                        {
                            continue;
                        }
                        // Each row is "ID<delimiter>name". A repeated ID makes Dictionary.Add
                        // throw.
                        string[] signalNameSplit = line.Split(delimiter);
                        _scope.SignalsNameList.Add(Convert.ToInt32(signalNameSplit[0]), signalNameSplit[1]);
                        break;
                    case SegmentInFile.SignalsData:
                        if (isFirstLineOfSegment)
                        {
                            // The first line of a data group lists signal IDs by column. The first
                            // positive ID creates a new SignalsDataCollection that shares its
                            // dictionary with the group, and every positive ID gets an empty value
                            // list.
                            string[] signalsID = line.Split(delimiter);
                            int i = 0;
                            bool isFirstSignal = true;
                            foreach (string signalID in signalsID)
                            {
                                // Empty fields are skipped without moving the column counter, and
                                // the value rows below skip them the same way, which keeps both
                                // aligned. For example, "1<tab><tab>5" maps position 0 to 1 and
                                // position 1 to 5.
                                if (string.IsNullOrEmpty(signalID)) continue;
                                int buffer = Convert.ToInt32(signalID);
                                if ((buffer > 0))
                                {
                                    if (isFirstSignal)
                                    {
                                        signalRecordingData = new Dictionary<int, SignalRecordingData>();
                                        _scope.SignalsDataCollections.Add(new SignalsDataCollection(buffer, signalRecordingData));
                                        isFirstSignal = false;
                                    }
                                    signalRecordingData.Add(buffer, new SignalRecordingData(buffer, new List<double>()));
                                }
                                signaldidx[i] = buffer;
                                i++;
                            }
                            isFirstLineOfSegment = false;
                            continue;
                        }
                        // Each non-empty field is appended to the list of its column's signal.
                        // With IDs "1 2 0" and the row "0.0 3.5 9", signal 1 gets 0.0, signal 2
                        // gets 3.5 and the third field is skipped.
                        string[] signalsValue = line.Split(delimiter);
                        int k = 0;
                        foreach (string signalValue in signalsValue)
                        {
                            if (string.IsNullOrEmpty(signalValue)) continue;
                            if (signaldidx[k] > 0)
                            {
                                double signalBufValue;
                                if (!StringHelper.TryParseDouble(signalValue, out signalBufValue))
                                {
                                    SetError(this.FileName);
                                }
                                signalRecordingData[signaldidx[k]].Values.Add(signalBufValue);
                            }
                            k++;
                        }
                        break;

                }
            }


            RcdReader.Close();

            // Runs after the whole file is read, so the X signal's values are complete. A chart
            // with a nonzero X No. takes that signal as its x axis, its name as the axis name and
            // the XBaseName_X base name.
            foreach (int chartNumber in chartsXNo.Keys)
            {
                if (chartsXNo[chartNumber] != 0)
                {
                    this.ChartDataList[chartNumber].ChartPersistent.XAxisSignal = GetSignalDataByID(chartsXNo[chartNumber]);
                    this.ChartDataList[chartNumber].ChartPersistent.XAxisName = this.ChartDataList[chartNumber].ChartPersistent.XAxisSignal.Name;
                    this.ChartDataList[chartNumber].ChartPersistent.XBaseName = Properties.Resources.XBaseName_X;
                }
            }
            // Each display row adds one line to its chart, built from the cached SignalData for
            // its Y No. and styled with the row's color, width and style.
            foreach (DisplaySignalBaseData displaySignalBaseData in displaySignalBaseDataList)
            {

                chartData = null;
                dispNumber = displaySignalBaseData.Display_No;
                // Display rows refer to charts by number. If no chart with that number was
                // declared in Chart Properties, a chart of that number is made.
                if (ChartDataList.ContainsKey(dispNumber - 1))
                {
                    if (ChartDataList[dispNumber - 1] != null)
                    {
                        chartData = ChartDataList[dispNumber - 1];
                    }
                    else
                    {
                        chartData = new ChartData(dispNumber - 1);
                        ChartDataList[chartData.Index] = chartData;
                    }
                }
                else
                {
                    chartData = new ChartData(dispNumber - 1);
                    ChartDataList.Add(chartData.Index, chartData);
                }

                displayData = new SignalDisplayDataEx();

                // The Y ID must appear in the Signal Names section; otherwise the dictionary
                // lookup throws.
                displayData.Name = _scope.SignalsNameList[displaySignalBaseData.Y_No];
                displayData.ShowSignalName = true;
                displayData.LineColor = displaySignalBaseData.Color;
                displayData.LineSize = displaySignalBaseData.Width;
                displayData.LineType = displaySignalBaseData.Style;

                displayData.SignalData = GetSignalDataByID(displaySignalBaseData.Y_No);
                displayData.SignalData.SignalMetaData.Name = text;


                // A chart marked non-linear in Chart Properties is treated as a frequency chart.
                if (chartData.ChartPersistent.XAxisScale == ScaleTypeGallerex.Logarithmic)
                {
                    chartData.ChartPersistent.IsFrequencyChart = true;
                }

                // The capacity follows the point count of the signal added last, so in a chart
                // with several rows the last row decides it.
                if (chartData.SignalCapacity != displayData.SignalData.DataCollection.Count)
                {
                    chartData.SignalCapacity = displayData.SignalData.DataCollection.Count;
                }

                chartData.SignalDisplayDataList.Add(displayData);
                // The display row's X No. names the axis only when Chart Properties set no X
                // signal. An ID missing from Signal Names falls back to the XAXIS_NAME_TIME text.
                if (chartData.ChartPersistent.XAxisSignal == null)
                {
                    chartData.ChartPersistent.XAxisName = (_scope.SignalsNameList.ContainsKey(displaySignalBaseData.X_No)) ? _scope.SignalsNameList[displaySignalBaseData.X_No] : Properties.Resources.XAXIS_NAME_TIME;
                }
                chartData.ChartPersistent.XAxisUnitName = displaySignalBaseData.X_Unit;
                chartData.ChartPersistent.YAxisUnitName = displaySignalBaseData.Y_Unit;
            }
            // Any group signal not yet in the ID cache is built now and listed as not shown.
            // GetSignalDataByID also adds it to LoadedSignals, so LoadedSignals ends up holding
            // every group signal.
            this.UnShownSignals = new SerializableList<SignalData>();
            foreach (var signalTestRecorder in _scope.SignalsDataCollections)
            {
                foreach (var signalEntry in signalTestRecorder.SignalDataList)
                {
                    if (!this._signalsDataID.ContainsKey(signalEntry.Key))
                    {
                        this.UnShownSignals.Add(this.GetSignalDataByID(signalEntry.Key, signalTestRecorder));
                    }
                }
            }
            return true;
        }



        private void ExtractFilePropertiesLine(string[] splitedLine)
        {
            if (splitedLine[0].StartsWith("Creation Time"))
            {
                DateTime creationTime;

                if (DateTime.TryParseExact(splitedLine[1], "yyyy-MM-dd hh:mm:ss", CultureInfo.InvariantCulture, DateTimeStyles.None, out creationTime))
                {

                    FileProperties.CreationTime = creationTime;
                }
                else if (DateTime.TryParseExact(splitedLine[1], "dd/MM/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out creationTime))
                {
                    FileProperties.CreationTime = creationTime;
                }
            }
            else if (splitedLine[0].StartsWith(StrResolution))
            {
                RecordingProperties.Resolution = Convert.ToDouble(splitedLine[1]);
            }
            else if (splitedLine[0].StartsWith("Sampling Time"))
            {
                RecordingProperties.SamplingTime = Convert.ToDouble(splitedLine[1]);
            }
            else if (splitedLine[0].StartsWith("Recording Time"))
            {
                RecordingProperties.RecordingTime = Convert.ToDouble(splitedLine[1]);
            }
        }


        /// <summary>
        /// Returns the cached SignalData when the ID was built before. Otherwise it searches the
        /// given group, or every group in file order when none is given, and pairs the group's
        /// XAxisSignalID values as x with the signal's values as y. The result is cached and added
        /// to LoadedSignals, or null is returned when no group holds the ID.
        /// </summary>
        private SignalData GetSignalDataByID(int signalID, SignalsDataCollection signalsDataCollection = null)
        {
            if (_signalsDataID.ContainsKey(signalID)) { return _signalsDataID[signalID]; }

            if (signalsDataCollection == null)
            {
                foreach (var signalTestRecorder in _scope.SignalsDataCollections)
                {
                    if (signalTestRecorder.SignalDataList.ContainsKey(signalID))
                    {
                        SignalData signalData = new SignalData();
                        signalData.DataCollection.SetData(signalTestRecorder.SignalDataList[signalTestRecorder.XAxisSignalID].Values, signalTestRecorder.SignalDataList[signalID].Values);
                        signalData.Name = _scope.SignalsNameList[signalID];

                        signalData.SignalMetaData = new SignalMetaData();
                        _signalsDataID[signalID] = signalData;
                        LoadedSignals.Add(signalData);
                        return signalData;
                    }
                }
            }
            else if (signalsDataCollection.SignalDataList.ContainsKey(signalID))
            {
                SignalData signalData = new SignalData();
                signalData.DataCollection.SetData(signalsDataCollection.SignalDataList[signalsDataCollection.XAxisSignalID].Values, signalsDataCollection.SignalDataList[signalID].Values);
                signalData.Name = _scope.SignalsNameList[signalID];

                signalData.SignalMetaData = new SignalMetaData();
                _signalsDataID[signalID] = signalData;
                LoadedSignals.Add(signalData);
                return signalData;
            }
            return null;
        }


        /// <summary>
        /// Reads one display row by column title, so every title used here must be present or the
        /// lookup throws. "X No." goes through a double first, so "3.0" becomes 3. Color is hex
        /// ARGB when it parses, so "FFFF0000" is opaque red, and otherwise a color name such as
        /// "Blue". A Style or Width that does not parse leaves the enum's zero value.
        /// </summary>
        private DisplaySignalBaseData ExtractDisplySignalLine(Dictionary<string, int> columnsName, string line, char delimiter)
        {
            DisplaySignalBaseData displaySignalBaseData = new DisplaySignalBaseData();
            string[] bufSplit = line.Split(delimiter);
            displaySignalBaseData.Display_No = Convert.ToInt32(bufSplit[columnsName["Display No."]]);
            displaySignalBaseData.X_No = Convert.ToInt32(Convert.ToDouble(bufSplit[columnsName["X No."]]));
            displaySignalBaseData.Y_No = Convert.ToInt32(bufSplit[columnsName["Y No."]]);
            displaySignalBaseData.X_Unit = bufSplit[columnsName["X Unit"]];
            displaySignalBaseData.Y_Unit = bufSplit[columnsName["Y Unit"]];

            string color = bufSplit[columnsName["Color"]];
            uint colorValue;
            if (uint.TryParse(color, NumberStyles.HexNumber, null, out colorValue))
            {
                displaySignalBaseData.Color = Color.FromArgb((int)colorValue);
            }
            else
            {
                displaySignalBaseData.Color = Color.FromName(color);
            }
            LineStyleGallerex lineType;
            Enum.TryParse<LineStyleGallerex>(bufSplit[columnsName["Style"]], out lineType);
            displaySignalBaseData.Style = lineType;
            LineWidth lineSize;
            Enum.TryParse<LineWidth>(bufSplit[columnsName["Width"]], out lineSize);
            displaySignalBaseData.Width = lineSize;
            return displaySignalBaseData;
        }

        /// <summary>
        /// Makes one chart per row, at index "No." minus one, so chart 1 becomes index 0. A number
        /// that does not parse gives 0 and index -1. A repeated number makes Add throw. "X Linear"
        /// must parse as a bool: true gives a linear x axis and false a logarithmic one. Without an
        /// "X No." column the chart is recorded with X ID 0.
        /// </summary>
        private void ExtractChartPropertiesLine(Dictionary<string, int> columnsName, string line, char delimiter, Dictionary<int, int> chartsXNo)
        {
            string[] lineSplits = line.Split(delimiter);

            int chartNo;
            int.TryParse(lineSplits[columnsName["No."]], out chartNo);

            ChartData chartData = new ChartData(chartNo - 1);
            ChartDataList.Add(chartData.Index, chartData);
            chartData.ChartPersistent.Name = lineSplits[columnsName["Name"]];
            chartData.ChartPersistent.XAxisScale = Convert.ToBoolean(lineSplits[columnsName["X Linear"]]) ? ScaleTypeGallerex.Linear : ScaleTypeGallerex.Logarithmic;
            if (columnsName.ContainsKey("X No."))
            {
                chartsXNo[chartData.Index] = Convert.ToInt32(lineSplits[columnsName["X No."]]);
            }
            else
            {
                chartsXNo[chartData.Index] = 0;
            }
        }


        /// <summary>
        /// Adds the x axis as a signal whose x and y are both the x values, once per name. Any
        /// loaded signal with the same name, including a y signal, counts as already present. The
        /// time axis is inserted first so it leads LoadedSignals, and an empty name adds nothing.
        /// </summary>
        private void SaveXAxisSignal(string xName, List<double> xValues)
        {
            if (!string.IsNullOrEmpty(xName))
            {
                bool found = false;
                SignalData signaldata = null;
                foreach (SignalData signalData in LoadedSignals)
                {
                    if (signalData.Name == xName)
                    {
                        signaldata = signalData;
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    signaldata = new SignalData();
                    signaldata.DataCollection.SetData(xValues, xValues);
                    signaldata.Name = xName;

                    signaldata.SignalMetaData = new SignalMetaData();
                    signaldata.SignalMetaData.Name = xName;
                    if (xName.Equals(Properties.Resources.XAXIS_NAME_TIME))
                    {
                        LoadedSignals.Insert(0, signaldata);
                    }
                    else
                    {
                        LoadedSignals.Add(signaldata);
                    }

                }


            }
        }

        #region Save Load Sdv Files fuctions

        public bool LoadSDVFile(ref double recordTime)
        {
            IntPtr zLen = new IntPtr(16);
            IntPtr zLongVecMax = new IntPtr(MaxVectorSize);
            IntPtr	zLastTMax = new IntPtr(100);
            IntPtr zFileFormat = new IntPtr(0);
            IntPtr zVersion = new IntPtr(0);

            // These are the starting buffer sizes for the first LoadSDV call: 16 signals of up to
            // 4096 points each, names of up to 100 characters, and a 6000-character source buffer.
            int sgnls = 16;
            int vectorMax = MaxVectorSize;
            int lengthNames = 100;
            int[] sizeVector = new int[1];
            double[] vector_array = new double[vectorMax * sgnls];
            int[] sizes = new int[sgnls];
            char[] nameList = new Char[sgnls * lengthNames];
            char[] Sorce = new Char[6000];//buf size of file
            char[] cfile = FileName.ToCharArray(0, FileName.Length);

            int lengthSource = 0;
            int errors = 0;


            ScopeWrapper.LoadSDV(cfile, FileName.Length, ref sgnls, ref vectorMax, ref lengthNames, sizeVector, vector_array, sizes,
                nameList, Sorce, ref lengthSource, ref errors);

            // After a nonzero errors value, GetSizeSDV is called with the same ref counts. The
            // buffers are then rebuilt from whatever counts it leaves and the load is retried
            // once. A signal count of 0 ends the load with a warning.
            if (errors != 0)
            {
                ScopeWrapper.GetSizeSDV(cfile, FileName.Length, ref sgnls, ref vectorMax, ref lengthNames);
                if (sgnls == 0) { SetError(FileName); return false; }
                sizeVector[0] = sgnls;
                vector_array = new double[vectorMax * sgnls];
                sizes = new int[sgnls];
                // The name buffer only grows. For example, 20 signals with 100-character names
                // need 20 × 102 = 2040 characters, which is more than the initial 1600.
                if (nameList.Length < (sgnls * (lengthNames + 2)))
                {
                    nameList = new Char[sgnls * (lengthNames + 2)];

                }

                ScopeWrapper.LoadSDV(cfile, FileName.Length, ref sgnls, ref vectorMax, ref lengthNames, sizeVector, vector_array, sizes,
                    nameList, Sorce, ref lengthSource, ref errors);

                // A second failure, or a source length of 0 or less, ends the load with a warning
                // and returns false.
                if (errors != 0 || lengthSource <= 0) { SetError(FileName); return false; }


            }
            List<double> time = new List<double>();
            // -1 means no chart exists yet. The first Title creates chart index 0, named from
            // Chart_txt with number 1.
            int countVw = -1;
            Color color = Color.Green;
            string name = string.Empty;
            string xAxisName = string.Empty;
            List<double> values = new List<double>();
            ChartData chartD = null;
            recordTime = 0;
            int indeeX = 0;
            String buf;
            bool foundViewWindow = false;
            // Nothing in the source is read as data until the first [VieWindow] header sets foundViewWindow.
            // Vector sections before it are ignored.
            WorkState currentState = WorkState.Vw;
            // The source holds "key = value" lines grouped under bracketed headers. A signal is
            // committed to the current chart when the next VectorName or Title arrives, or when
            // the text ends.
            while (indeeX < lengthSource)
            {
                buf = GetString(Sorce, ref indeeX, lengthSource);
                if (buf == null) break;
                if (buf[0] == '[')
                {
                    if (buf.Equals("[VieWindow]"))
                    {
                        foundViewWindow = true;
                        currentState = WorkState.Vw;
                    }
                    else if (buf.Equals("[Vector]"))
                    {
                        if (foundViewWindow != true) continue;
                        currentState = WorkState.Vector;
                    }
                    else if (buf.Equals("[Vector_X]"))
                    {
                        if (foundViewWindow != true) continue;
                        currentState = WorkState.VectorX;
                    }
                    else if (buf.Equals("[ Arrow ]"))
                    {
                        if (foundViewWindow != true) continue;
                        currentState = WorkState.Arrow;
                    }
                    else if (buf.Equals("[ Text ]"))
                    {
                        if (foundViewWindow)
                            currentState = WorkState.Text;
                    }

                    continue;
                }

                if (foundViewWindow)
                {
                    // The key before '=' selects the action. The value comes from
                    // GetStringAfterEqu, which keeps the one character just before the first
                    // non-space value character; for example, "Title = A" gives " A".
                    VWstrings ident = GetIdentifier(buf);
                    buf = GetStringAfterEqu(buf);


                    switch (currentState)
                    {
                        case WorkState.Vw:
                            switch (ident)
                            {
                                // A new Title starts a new chart. From the second Title on, the
                                // pending signal is first committed to the previous chart, so the
                                // last vector of each chart is saved here.
                                case VWstrings.Title:
                                    if (countVw >= 0)
                                    {
                                        var data = new SignalData();
                                        data.DataCollection.SetData(time, values);

                                        data.SignalMetaData = new SignalMetaData();
                                        SignalDisplayDataEx displayData = new SignalDisplayDataEx();

                                        displayData.LineColor = color;
                                        displayData.LineType = LineStyleGallerex.Solid;
                                        displayData.LineSize = LineWidth.Width_2;
                                        displayData.Name = name;
                                        displayData.ShowSignalName = true;
                                        data.Name = name;

                                        data.SignalMetaData.Name = name;
                                        displayData.SignalData = data;




                                        chartD.SignalDisplayDataList.Add(displayData);

                                        LoadedSignals.Add(data);

                                        chartD.ChartPersistent.XAxisName = "Time(sec)".Equals(xAxisName) ? Properties.Resources.XAXIS_NAME_TIME : xAxisName;
                                        chartD.ChartPersistent.XAxisScale = ScaleTypeGallerex.Linear;

                                        if (time.Count > 0)
                                        {

                                            // recordTime keeps the largest final x value seen. For
                                            // example, charts whose x vectors end at 2.5 and 4
                                            // give 4.
                                            recordTime = Math.Max(recordTime, time[time.Count - 1]);
                                        }
                                        // Only the values are cleared. The x vector carries over
                                        // until the next Vector_X_name line replaces it.
                                        values = new List<double>();
                                    }
                                    countVw++;
                                    chartD = new ChartData(countVw);
                                    chartD.ChartPersistent.Name = string.Format(Resources.Chart_txt, countVw + 1);
                                    ChartDataList.Add(chartD.Index, chartD);


                                    break;
                                // Sets the x axis of the current chart and loads its points.
                                // GetValues trims the name before matching, so the leading space
                                // does not affect the lookup.
                                case VWstrings.Vector_X_name:
                                    xAxisName = buf;
                                    if (xAxisName.Equals(" Time_sec"))
                                    {
                                        xAxisName = " Time(sec)";
                                    }
                                    time = GetValues(buf, vector_array, sizes, new string(nameList));
                                    break;
                            }
                            break;
                        case WorkState.Vector:
                            switch (ident)
                            {
                                // A new vector name first commits the previous vector of the same
                                // chart, if it has points, and then loads its own points.
                                case VWstrings.VectorName:
                                    if (values.Count > 0)
                                    {
                                        var data = new SignalData();
                                        data.DataCollection.SetData(time, values);

                                        data.SignalMetaData = new SignalMetaData();
                                        SignalDisplayDataEx displayData = new SignalDisplayDataEx();

                                        displayData.LineColor = color;
                                        displayData.LineType = LineStyleGallerex.Solid;
                                        displayData.LineSize = LineWidth.Width_2;
                                        displayData.Name = name;
                                        displayData.ShowSignalName = true;
                                        data.Name = name;

                                        data.SignalMetaData.Name = name;
                                        displayData.SignalData = data;




                                        chartD.SignalDisplayDataList.Add(displayData);

                                        LoadedSignals.Add(data);

                                        chartD.ChartPersistent.XAxisName = "Time(sec)".Equals(xAxisName) ? Properties.Resources.XAXIS_NAME_TIME : xAxisName;
                                        chartD.ChartPersistent.XAxisScale = ScaleTypeGallerex.Linear;

                                        values = new List<double>();
                                    }
                                    values = GetValues(buf, vector_array, sizes, new string(nameList));
                                    name = buf;
                                    break;
                                // The color applies when the current vector is committed, and it
                                // stays in effect for later vectors until another Color line
                                // appears.
                                case VWstrings.Color:
                                    color = GetColor(buf.Trim());
                                    break;
                            }

                            break;
                    }

                }
            }


            {
                // Commits the vector still pending when the source ends, whether or not it has
                // points, and counts its chart's last x value in recordTime.
                var data = new SignalData();
                data.DataCollection.SetData(time, values);
                data.SignalMetaData = new SignalMetaData();
                SignalDisplayDataEx displayData = new SignalDisplayDataEx();

                displayData.LineColor = color;
                displayData.LineType = LineStyleGallerex.Solid;
                displayData.LineSize = LineWidth.Width_2;
                displayData.Name = name;
                data.SignalMetaData.Name = name;
                displayData.ShowSignalName = true;




                data.Name = name;
                displayData.SignalData = data;
                chartD.SignalDisplayDataList.Add(displayData);

                LoadedSignals.Add(data);

                chartD.ChartPersistent.XAxisName = "Time(sec)".Equals(xAxisName) ? Properties.Resources.XAXIS_NAME_TIME : xAxisName;
                chartD.ChartPersistent.XAxisScale = ScaleTypeGallerex.Linear;

                if (time.Count > 0)
                {

                    recordTime = Math.Max(recordTime, time[time.Count - 1]);
                }
            }
            return true;
        }

        /// <summary>
        /// Hex text is read as ARGB, so "FF00FF00" is opaque green. Any other text is looked up as
        /// a color name.
        /// </summary>
        private static Color GetColor(string buffer)
        {
            Color color;
            uint colorValue;
            if (uint.TryParse(buffer, NumberStyles.HexNumber, null, out colorValue))
            {
                color = Color.FromArgb((int)colorValue);
            }
            else
            {
                color = Color.FromName(buffer);
            }
            return color;
        }

        /// <summary>
        /// The name list is ';'-separated, and each name's points sit in data right after the
        /// points of all earlier names. With names "t;v1" and sizes {3, 2}, "v1" returns data[3]
        /// and data[4]. An unknown name returns an empty list.
        /// </summary>
        private static List<double> GetValues(string buffer, double[] data, int[] sizes, string nameList)
        {
            List<double> values = new List<double>();
            buffer = buffer.Trim();
            char[] charSplit = { ';' };
            string[] nameSplit = nameList.Split(charSplit);
            int pointIndex = 0;
            for (int i = 0; i < nameSplit.Length; i++)
            {
                if (buffer.Equals(nameSplit[i]))
                {
                    for (int j = 0; j < sizes[i]; j++)
                    {
                        values.Add(data[pointIndex + j]);
                    }
                    return values;
                }
                pointIndex += sizes[i];

            }
            return values;
        }

        /// <summary>
        /// The trimmed text before '=' is parsed into VWstrings with a case-sensitive match. Text
        /// shorter than three characters, or a name that is not in the enum, gives None, which no
        /// case handles.
        /// </summary>
        private static VWstrings GetIdentifier(string sourceText)
        {
            int startSource = sourceText.Length;
            int trueLength = 0;
            if (startSource < 3) return VWstrings.None;
            while (sourceText[trueLength] != '=')
            {
                trueLength++;
            }
            string name = sourceText.Substring(0, trueLength).Trim();
            VWstrings identifier = VWstrings.None;
            try
            {
                identifier = (VWstrings)Enum.Parse(typeof(VWstrings), name.Trim());
            }
            catch (Exception)
            {
            }
            return identifier;
        }


        //Get a string from the source text.
        private static String GetString(char[] source, ref int place, int lengthSource)
        {
            // Skips characters below code 21, which include tab, carriage return and line feed,
            // and then reads up to the next '\n', '\r' or '\0'. The place index moves past the
            // line. It returns null when no '\n' is found before the last character of the source,
            // which ends the read loop.
            char[] buf = new char[100];
            if (place >= lengthSource) return null;
            while (source[place] < 21 && place <= lengthSource - 1)
            {
                place = place + 1;
            }
            if (place >= lengthSource - 1) return null;
            int kx;
            for (kx = 0; source[place + kx] != '\n' && kx + place <= lengthSource; kx++) ;
            if (kx + place >= lengthSource - 1) return null;
            for (kx = 0; source[place + kx] != '\n' && source[place + kx] != '\r' && source[place + kx] != '\0'; kx++)
                buf[kx] = source[place + kx];
            buf[kx] = '\0';
            string buffer = new string(buf);
            buffer = buffer.Substring(0, kx);
            place += kx;
            return buffer;
        }

        /// <summary>
        /// The value starts one character before the first non-space character after '='. For
        /// "Color = Red" the result is " Red". Text shorter than three characters gives null.
        /// </summary>
        private static string GetStringAfterEqu(string sourceText)
        {
            int startSource = sourceText.Length;
            int trueLength = 0;
            if (startSource < 3) return null;
            while (sourceText[trueLength] != '=')
            {
                trueLength++;

            }
            trueLength++;
            while (sourceText[trueLength].Equals(' ') && trueLength <= startSource)
            {
                trueLength++;

            }
            if (trueLength < startSource)
                return sourceText.Substring(trueLength - 1, startSource - trueLength + 1);

            return null;
        }

        #endregion


        /// <summary>
        /// Splits a display line on ',' and '='. For
        /// "Display=2,Time(sec),V1,Color=FF0000FF,0,False,s,X" this gives [1]=2, [2]=x name, [3]=y
        /// name, [5]=color, [6]=scale, [7]=frequency flag, [8]=x unit and [9]=x base name. Optional
        /// fields that are missing reset their ref values to 0, false or empty.
        /// </summary>
        private int LoadDisplay(string line, int dispNumber, ref Color color, ref string xName, ref string yName, ref int xAxisScale, ref bool isFrequency, ref string xUnitName, ref string xBaseName, ref LineStyleGallerex lineType, ref LineWidth lineSize)
        {
            char[] splitSign = { ',', '=' };
            string[] bufSplit = line.Split(splitSign);
            xName = bufSplit[2].Trim().Replace(",", ",");
            yName = bufSplit[3].Trim().Replace(",", ",");
            string strColor = bufSplit[5].Trim();
            uint colorValue;

            int shift = 0;

            // A color field of exactly "A" means alpha, red, green and blue follow at fields 6, 8,
            // 10 and 12. Every later optional field then moves 7 places along.
            if (strColor == "A")
            {
                color = Color.FromArgb(int.Parse(bufSplit[6]), int.Parse(bufSplit[8]), int.Parse(bufSplit[10]), int.Parse(bufSplit[12]));
                shift += 7;
            }
            else if (uint.TryParse(strColor, NumberStyles.HexNumber, null, out colorValue))
            {
                color = Color.FromArgb((int)colorValue);
            }
            else
            {
                color = Color.FromName(strColor);
            }
            if (bufSplit.Length > (6 + shift))
            {
                int.TryParse(bufSplit[6 + shift].Trim(), out xAxisScale);
            }
            else
            {
                xAxisScale = 0;
            }
            if (bufSplit.Length > (7 + shift))
            {
                bool.TryParse(bufSplit[7 + shift].Trim(), out isFrequency);
            }
            else
            {
                isFrequency = false;
            }
            if (bufSplit.Length > (8 + shift))
            {
                xUnitName = bufSplit[8 + shift].Trim().Replace(",", ",");
            }
            else
            {
                xUnitName = string.Empty;
            }
            if (bufSplit.Length > (9 + shift))
            {
                xBaseName = bufSplit[9 + shift].Trim().Replace(",", ",");
            }
            else
            {
                xBaseName = string.Empty;
            }

            // From version 1.2 a "Zoom Number=" line and that many "Zoom=" lines follow the
            // display line. They are consumed here and their values are not kept.
            dispNumber = StringHelper.ParseInt32(bufSplit[1]);
            if (Version < 12)
            {
                return dispNumber;
            }
            string value = GetValue(StrZoomNumber);
            if (value.Equals(string.Empty))
            {
                return dispNumber;
            }

            int zoomCount;
            StringHelper.TryParseInt32(value, out zoomCount);
            for (int i = 0; i < zoomCount; i++)
            {
                string otherValue = GetValue(StrZoom);
                if (otherValue.Equals(string.Empty))
                {
                    return dispNumber;
                }
            }
            // Line style and width are read only from version 1.2, after the zoom lines are read,
            // and only when the line is long enough. Otherwise the ref values keep those of the
            // previous block.
            if (bufSplit.Length > (11 + shift))
            {
                Enum.TryParse<LineStyleGallerex>(bufSplit[10 + shift], out lineType);
                Enum.TryParse<LineWidth>(bufSplit[11 + shift], out lineSize);
            }
            return dispNumber;
        }




        #region File Dialog Method
        //asks for the file to load, stores its name and directory
        private OpenFileDialog LoadValueOpenFileDialog()
        {
            // FileName is cleared first, so a cancelled dialog leaves it empty and returns null.
            // After a confirmed choice the file name, filter index and folder are stored, the
            // folder being the path up to its last '\\'.
            FileName = string.Empty;
            OpenFileDialog opendialog = new OpenFileDialog();
            opendialog.Title = "Open";
            opendialog.InitialDirectory = DlgInitialDirectory;
            opendialog.Filter = DlgFilterOpen;
            opendialog.FilterIndex = DlgFilterIndexLoad;
            opendialog.FileName = "RecordValue";

            if (opendialog.ShowDialog() != DialogResult.OK)
            {
                return null;
            }

            DlgFilterIndexLoad = opendialog.FilterIndex;
            FileName = opendialog.FileName;
            string[] names = opendialog.FileName.Split('\\');
            DlgInitialDirectory = string.Join("\\", names, 0, names.Length - 1);
            return opendialog;
        }




        #endregion  File Dialog Method

        #region file function

        private string GetValue(string nameValue)
        {
            char[] filtersEQ = { '=' };
            return this.GetValue(nameValue, filtersEQ);
        }

        /// <summary>
        /// Reads exactly one line and expects its key before the first '='. It returns the text
        /// between the first and second '=' untrimmed, so "Resolution= 0.001" yields " 0.001". End
        /// of file or another key shows a warning and returns an empty string, and the line is
        /// consumed either way.
        /// </summary>
        private string GetValue(string nameValue, char[] filtersEQ)
        {
            string line = RcdReader.ReadLine();


            if (line == null)
            {
                SetError(FileName);
                return string.Empty;
            }
            string[] lineSplits = line.Split(filtersEQ);
            if (!lineSplits[0].Trim().Equals(nameValue, StringComparison.InvariantCultureIgnoreCase))
            {
                SetError(FileName);
                return string.Empty;
            }

            return lineSplits[1];
        }

        private string GetAllValues(string nameValue, char[] filtersEQ)
        {
            string line = RcdReader.ReadLine();


            if (line == null)
            {
                SetError(FileName);
                return string.Empty;
            }
            // Splitting into at most two parts keeps any further '=' inside the returned value,
            // unlike GetValue.
            string[] lineSplits = line.Split(filtersEQ, 2);
            if (!lineSplits[0].Trim().Equals(nameValue, StringComparison.InvariantCultureIgnoreCase))
            {
                SetError(FileName);
                return string.Empty;
            }

            return lineSplits[1];
        }

        /// <summary>
        /// Returns the version number for a known header line. A missing first line shows the file
        /// warning, and an unknown header shows the version warning; both return 0.
        /// </summary>
        private int IdentificationFile()
        {
            string line = RcdReader.ReadLine();
            if (line == null)
            {
                SetError(FileName);
                return 0;
            }
            else if (line.Equals(StrGallerexTxtChart10))
            {
                return 10;
            }
            else if (line.Equals(StrGallerexTxtChart11))
            {
                return 11;
            }
            else if (line.Equals(StrGallerexTxtChart12))
            {
                return 12;
            }
            else if (line.Equals(StrGallerexTxtChart13))
            {
                return 13;
            }
            else if (line.Equals(StrGallerexTxtChart14))
            {
                return 14;
            }
            else if (line.Equals(StrGallerexTxtChart15))
            {
                return 15;
            }
            else if (line.TrimEnd('\t', ',').Equals(StrGallerexTxtChart20))
            {
                return 20;
            }
            else
            {
                ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning,
                    true, "recorderLoadingFileVersion");

                return 0;
            }

        }

        /// <summary>
        /// Shows a warning naming the file through ErrorDispatchingService and then returns
        /// normally, so each caller decides whether to stop or keep parsing.
        /// </summary>
        private void SetError(string name)
        {
            string exceptionMessage = Resources.Error_in_file_txt + name;
            ErrorDispatchingService.Instance.ShowErrorMessage(MessageCategoryEnum.Warning, true,
                                                                  "recorderLoadingScope", name);
        }

        #endregion
    }

}
