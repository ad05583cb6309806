/*
 * Holds the recorder's data model, with chart display settings annotated for a property grid,
 * change-notifying per-signal display options, a zoom-step validity check, XML-serialized recorder
 * settings, and the recorded signal and unit-factor containers. SignalDisplayDataEx wraps a
 * SignalData and listens to that signal's data collection, turning type changes into a SignalData
 * property change for bound views. RecorderConfiguraton and RecordingData set their defaults in
 * their constructors. RecordingData.Initialise can be called again later to reset a recording.
 * RecorderConfiguraton.ClearXMLFile edits a saved configuration through RecorderXmlWrapper,
 * keeping only the drive entries for the devices it is given.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using SyreLio.Core.UI.DynamicProperty;
using System.ComponentModel;
using SyreLio.Core.UI;
using SyreLio.Core.Base.Collections;
using SyreLio.Target.Model;
using System.Collections.ObjectModel;
using DraleLix.Common.EASComponents.Recording;
using NationalInstruments.Controls;
using DraleLix.Common.EASComponents.Personality;
using System.Windows.Media.Media3D;
using System.Windows.Media;
using SyreLio.Target.Model.UserUnits;
using SyreLio.Core.Base.Strings;
namespace SyreLio.Recorder.Model
{
    /// <summary>
    /// Settings for one chart display; the Category, DisplayName, Description, ReadOnly, Browsable
    /// and SortOrder attributes control how the attributed properties are grouped and labelled when
    /// the object is shown in a property grid.
    /// </summary>
    [Serializable]
    public class DisplayMetaData
    {
        [SortOrder(1)]
        [Category("1. General")]
        [DisplayName("1.1 Axis Scale Joint")]
        [Description("Axis Scale Joint")]
        [ReadOnly(false)]
        [Browsable(true)]
        public bool AxisScaleJoint { get; set; }

        [SortOrder(1)]
        [Description("Axis Scale Size")]
        [ReadOnly(false)]
        [Browsable(true)]
        [Category("1. General")]
        [DisplayName("1.1 Axis Scale Size")]
        public AxisScaleSize AxisScaleSize { get; set; }

        [SortOrder(1)]
        [Browsable(true)]
        [Category("1. General")]
        [ReadOnly(false)]
        [DisplayName("1.1 Display Name")]
        [Description("The Display's name.")]
        public string DisplayName { get; set; }

        [DisplayName("1.2 Authory Name")]
        [SortOrderAttribute(2)]
        [Browsable(true)]
        [Category("1. General")]
        [Description("The Authory's name.")]
        [ReadOnly(false)]
        public string AuthoryName { get; set; }

        [DisplayName("1.3 Date Created")]
        [SortOrderAttribute(2)]
        [ReadOnly(false)]
        [Description("Date Created.")]
        [Browsable(true)]
        [Category("1. General")]
        public DateTime DateCreated { get; set; }

        [Category("1. General")]
        [ReadOnly(false)]
        [DisplayName("1.4 Date Last Modified")]
        [Browsable(true)]
        [SortOrderAttribute(2)]
        [Description("The Date Last Modified.")]
        public DateTime DateLastModified { get; set; }

        [DisplayName("1.5 User Comment")]
        [ReadOnly(false)]
        [SortOrderAttribute(2)]
        [Category("1. General")]
        [Browsable(true)]
        [Description("The User's Comment.")]
        public string UserComment { get; set; }

        [SortOrderAttribute(2)]
        [Category("1. General")]
        [DisplayName("1.6 Fit To Size")]
        [Description("Fit To Size.")]
        [ReadOnly(false)]
        [Browsable(true)]
        public int FitToSize { get; set; }

        [DisplayName("1.7 Display Spacing After Max %")]
        [Category("1. General")]
        [Browsable(true)]
        [Description("Display Spacing After Max %.")]
        [ReadOnly(false)]
        [SortOrderAttribute(2)]
        public int DisplaySpacingAfterMax { get; set; }

        [Description("DisplaySpacingBeforeMin %.")]
        [DisplayName("1.8 DisplaySpacingBeforeMin %")]
        [SortOrderAttribute(2)]
        [Browsable(true)]
        [ReadOnly(false)]
        [Category("1. General")]
        public int DisplaySpacingBeforeMin { get; set; }

        /// <summary>
        /// These three carry no grid attributes; their starting values come from the constructor.
        /// </summary>
        public bool IsSolidLine { get; set; }
        public GridDensityEnum GridDensity { get; set; }
        public bool IsSmallFont { get; set; }

        /// <summary>
        /// Defaults are joined axis scaling sized to fit the range, solid lines, high grid density
        /// and a small font; the strings stay null and the dates DateTime.MinValue until assigned.
        /// </summary>
        public DisplayMetaData()
        {
            AxisScaleJoint = true;
            AxisScaleSize = AxisScaleSize.FitOfRange;
            IsSolidLine = true;
            GridDensity = GridDensityEnum.High;
            IsSmallFont = true;
        }
        /// <summary>
        /// Returns a new instance with the listed values copied from this one, so later edits to
        /// the copy do not reach the original; the string references are shared, which is harmless
        /// because strings are immutable.
        /// </summary>
        public DisplayMetaData Clone()
        {
            DisplayMetaData displayMetaData = new DisplayMetaData() 
            { 
                AxisScaleJoint = this.AxisScaleJoint, 
                DisplayName = this.DisplayName, 
                AuthoryName = this.AuthoryName, 
                DateCreated = this.DateCreated, 
                DateLastModified = this.DateLastModified, 
                UserComment = this.UserComment, 
                FitToSize = this.FitToSize, 
                DisplaySpacingAfterMax = this.DisplaySpacingAfterMax, 
                DisplaySpacingBeforeMin = this.DisplaySpacingBeforeMin, 
                IsSolidLine = this.IsSolidLine, 
                GridDensity = this.GridDensity, 
                IsSmallFont = this.IsSmallFont 
            };
            return displayMetaData;
        }
    }
    /// <summary>
    /// Display options for one plotted signal on top of SignalDisplayData; the field-backed setters
    /// other than SignalData raise NotifyPropertyChanged only when the new value differs, so
    /// assigning an equal value sends no notification to bound views.
    /// </summary>
    public class SignalDisplayDataEx : SignalDisplayData
    {
        private System.Drawing.Size _pointSize;
        private PointStyleGallerex _pointStyle;
        private bool _virtualSignal;
        private bool _showSignalName;
        private SignalData _signalData;
        private Range<double> _signalRange;
        private int _statisticIndexMin;
        private int _statisticIndexMax;
        public System.Drawing.Size PointSize
        {
            get { return _pointSize; }
            set
            {
                if (_pointSize != value)
                {
                    _pointSize = value;
                    NotifyPropertyChanged("PointSize");
                }
            }
        }

        public PointStyleGallerex PointStyle
        {
            get { return _pointStyle; }
            set
            {
                if (_pointStyle != value)
                {
                    _pointStyle = value;
                    NotifyPropertyChanged("PointStyle");
                }
            }
        }

        public bool VirtualSignal
        {
            get { return _virtualSignal; }
            set
            {
                if (_virtualSignal != value)
                {
                    _virtualSignal = value;
                    NotifyPropertyChanged("VirtualSignal");
                }
            }
        }

        public bool ShowSignalName
        {
            get { return _showSignalName; }
            set
            {
                if (_showSignalName != value)
                {
                    _showSignalName = value;
                    NotifyPropertyChanged("ShowSignalName");
                }
            }
        }

        /// <summary>
        /// Detaches the DataTypeChanged handler from the old SignalData's collection before
        /// attaching it to the new one, so a replaced SignalData no longer raises notifications on
        /// this object; unlike the other setters it notifies even when the same instance is
        /// assigned again.
        /// </summary>
        public SignalData SignalData
        {
            get { return _signalData; }
            set
            {
                if (_signalData != null)
                {
                    _signalData.DataCollection.DataTypeChanged -= DataCollection_DataTypeChanged;
                }
                _signalData = value;
                if (_signalData != null)
                {
                    _signalData.DataCollection.DataTypeChanged += DataCollection_DataTypeChanged;
                }
                this.NotifyPropertyChanged("SignalData");
            }
        }
        /// <summary>
        /// Re-raises a change of the collection's data type as a SignalData property change, so
        /// bindings on SignalData read it again.
        /// </summary>
        private void DataCollection_DataTypeChanged(object sender, EventArgs e)
        {
            this.NotifyPropertyChanged("SignalData");
        }

        public AnalysisModel AnalysisModel { get; set; }

        public Range<double> SignalRange
        {
            get
            {
                return _signalRange;
            }
            set
            {
                if (_signalRange != value)
                {
                    _signalRange = value;
                    NotifyPropertyChanged("SignalRange");
                }
            }
        }
        public int StatisticIndexMin
        {
            get { return _statisticIndexMin; }
            set
            {
                if (_statisticIndexMin != value)
                {
                    _statisticIndexMin = value;
                    NotifyPropertyChanged("StatisticIndexMin");
                }
            }
        }
        public int StatisticIndexMax
        {
            get { return _statisticIndexMax; }
            set
            {
                if (_statisticIndexMax != value)
                {
                    _statisticIndexMax = value;
                    NotifyPropertyChanged("StatisticIndexMax");
                }
            }
        }

        /// <summary>
        /// The getter returns Color.Name, which is the hex ARGB text for a color built from a code
        /// and the name for a known color, so the value can be fed back into the setter.
        /// </summary>
        public string LineColorString
        {
            get
            {
                return this.LineColor.Name;
            }
            set
            {
                // Any exception, including a null value failing at ToString, is swallowed and
                // LineColor keeps its previous value; an unknown name does not throw but gives an
                // all-zero, transparent color.
                try
                {
                    uint colorCode;
                    string s = value.ToString();
                    // Text that parses as hex is a packed ARGB value: "FF00FF00" becomes
                    // 0xFF00FF00, the unchecked cast to int keeps the bits, and FromArgb gives
                    // opaque green; a six-digit code such as "00FF00" has alpha 0 and is
                    // transparent. Text such as "Red" fails the hex parse and is looked up by
                    // name.
                    if (uint.TryParse(s, NumberStyles.HexNumber, null, out colorCode))
                    {
                        LineColor = System.Drawing.Color.FromArgb((int)colorCode);
                    }
                    else
                    {
                        LineColor = System.Drawing.Color.FromName(value);
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// New signals start with a solid, width-2 line and an empty rather than null name.
        /// </summary>
        public SignalDisplayDataEx()
            : base()
        {
            LineType = LineStyleGallerex.Solid;
            LineSize = LineWidth.Width2;
            Name = string.Empty;
        }


        /// <summary>
        /// Passes the current range and the optional bounds to ChartPersistentData.SetRange; only
        /// when that returns a range is SignalRange replaced, and the assignment runs through
        /// DispatchService at Render priority so its change notification is raised through the
        /// dispatcher.
        /// </summary>
        public void SetSignalRange(double? min, double? max)
        {
            var newRange = ChartPersistentData.SetRange(SignalRange, min, max);
            if (newRange.HasValue)
            {
                SyreLio.Core.Base.Threading.DispatchService.Invoke((Action)(() =>
                {
                    this.SignalRange = newRange.Value;
                }), System.Windows.Threading.DispatcherPriority.Render);
            }
        }
    }

    /// <summary>
    /// One zoom step; Width and Height act as scale factors that multiply through a stack of steps,
    /// as IsValid shows, and the static defaults 0 and 1 describe an unmoved, unscaled rectangle.
    /// </summary>
    public class ZoomRect
    {
        public static readonly double Default_X_Y = 0;
        public static readonly double Default_Width_Height = 1;
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public ZoomType Type { get; set; }
        public ZoomRect(double x, double y, double width, double height, ZoomType type)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Type = type;
        }
        /// <summary>
        /// Multiplies the widths and heights of the steps in zoomList and then this step's, giving
        /// the total scale after this step, and rejects it when that scale falls below 0.0001 on a
        /// zoomed axis. Example: steps of width 0.1 and 0.1 followed by this width 0.01 give
        /// 0.0001, which passes; 0.005 would give 0.00005 and fail. An empty list tests this
        /// rectangle alone.
        /// </summary>
        public bool IsValid(ObservableCollection<ZoomRect> zoomList)
        {
            var minWidth = 1.0;
            var minHeight = 1.0;
            foreach (ZoomRect zoom in zoomList)
            {
                minWidth = (minWidth * zoom.Width);
                minHeight = (minHeight * zoom.Height);
            }
            minWidth = minWidth * Width;
            minHeight = minHeight * Height;

            // InX checks only width and InY only height; InXY and any other type check both.
            switch (Type)
            {
                case ZoomType.InXY:
                    return (minWidth >= 0.0001) && (minHeight >= 0.0001);
                case ZoomType.InX:
                    return (minWidth >= 0.0001);
                case ZoomType.InY:
                    return (minHeight >= 0.0001);
                default:
                    return (minWidth >= 0.0001) && (minHeight >= 0.0001);
            }
        }
    }
    /// <summary>
    /// Recorder settings persisted with XmlSerializer; members marked XmlAttribute or XmlElement
    /// are written, and the XmlIgnore flags exist only in memory.
    /// </summary>
    [Serializable]
    public class RecorderConfiguraton
    {

        private static readonly Common.Logging.ILog Log = Common.Logging.LogManager.GetLogger(typeof(SyreLio.Tools.Model.ToolModel));

        [XmlAttribute]
        public string TargetName { get; set; }
        [XmlAttribute]
        public bool IsGmas { get; set; }
        [XmlAttribute]
        public int DlgFilterIndexLoad { get; set; }
        [XmlAttribute]
        public int DlgFilterIndexSave { get; set; }
        [XmlElement]
        public DisplayData DispData { get; set; }
        [XmlAttribute]
        public string Resolution { get; set; }
        [XmlAttribute]
        public string RecordTime { get; set; }
        [XmlElement]
        public Setup.TriggerSetup TrigSetup { get; set; }
        [XmlAttribute]
        public bool FitOfRange { get; set; }
        [XmlAttribute]
        public string AxisScaleJoint { get; set; }
        [XmlAttribute]
        public double DeltaMin { get; set; }
        [XmlAttribute]
        public double DeltaMax { get; set; }
        [XmlElement]
        public bool NewConfiguraton { get; set; }
        [XmlElement]
        public string DeviceVersion { get; set; }
        [XmlIgnore]
        public bool UseDeviceVersion { get; set; }
        [XmlIgnore]
        public bool OldConfigXML { get; set; }

        /// <summary>
        /// Creates the nested objects up front, so DispData and TrigSetup are not null after
        /// construction; string settings start as "0" or empty rather than null.
        /// </summary>
        public RecorderConfiguraton()
        {
            NewConfiguraton = false;
            DispData = new DisplayData();
            TrigSetup = new Setup.TriggerSetup();
            Resolution = "0";
            RecordTime = "0";
            AxisScaleJoint = string.Empty;
            FitOfRange = true;
            DeltaMin = 0.2;
            DeltaMax = 0.2;
            UseDeviceVersion = false;
            DeviceVersion = string.Empty;
            OldConfigXML = false;
        }

        public bool LoadXMLFile(string recorderPath, bool iGmas, bool useDriveName = true)
        {
            return true;
        }

        /// <summary>
        /// Resets only the recording settings; TargetName, IsGmas, the dialog filter indexes,
        /// DispData and the version fields keep their values.
        /// </summary>
        public void ClearParameters()
        {
            Resolution = "1";
            RecordTime = "0";
            TrigSetup = new Setup.TriggerSetup();
            AxisScaleJoint = "";
            FitOfRange = true;
            DeltaMin = 0.2;
            DeltaMax = 0.2;
        }

        /// <summary>
        /// Removes Drive elements whose Name attribute is not in devices, using the exact,
        /// case-sensitive List.Contains. A missing file is a no-op. Any exception while loading or
        /// editing returns before Save, so the file on disk is left unchanged on failure.
        /// </summary>
        public void ClearXMLFile(string recorderPath, List<string> devices)
        {
            if (!File.Exists(recorderPath))
            {
                return;
            }

            RecorderXmlWrapper xmlDoc = new RecorderXmlWrapper(recorderPath);

            try
            {
                xmlDoc.Load(recorderPath);
                XmlNode root = xmlDoc.GetRoot(xmlDoc.RootString);
                XmlNodeList list = xmlDoc.GetNodeDriveList();
                foreach (XmlNode item in list)
                {
                    string name = xmlDoc.GetNodeAttribute(item, "Name");
                    if (!devices.Contains(name))
                    {
                        root.RemoveChild(item);
                    }
                }
            }
            catch (Exception)
            {
                return;
            }

            xmlDoc.Save();
        }

        /// <summary>
        /// return a .NET Storage recording folder in the main installation folder
        /// </summary>
        /// <returns></returns>
        public static string GetRecordingFolder()
        {
            // Location is empty for an assembly loaded without a file, and then no folder is
            // reported.
            string fullName = System.Reflection.Assembly.GetExecutingAssembly().Location;
            if (string.IsNullOrEmpty(fullName)) return "";

            // DirectoryInfo on the assembly's file path followed by Parent gives the folder
            // holding the assembly: for Bin\Model.dll that is Bin, so the result is Bin\Recording.
            DirectoryInfo toolModelDirectoryInfo = new DirectoryInfo(fullName);
            var directoryInfo = toolModelDirectoryInfo.Parent;
            if (directoryInfo == null) return "";

            var assemblyPath = directoryInfo.FullName;

            var recordingFolderPath = Path.Combine(assemblyPath, @"Recording");
            var di = new DirectoryInfo(recordingFolderPath);
            if (di.Exists) return di.FullName;

            // Try to create the directory.
            Directory.CreateDirectory(di.FullName);
            return di.FullName;
        }


    }

    /// <summary>
    /// One recorded signal, described by either SignalMetaData or PIData depending on the
    /// constructor used, with the other left null; OldName and FrequencyValues are runtime-only and
    /// not serialized.
    /// </summary>
    [Serializable]
    public class SignalData
    {
        private string name;
        [XmlElement]
        public SignalMetaData SignalMetaData { get; set; }
        [XmlElement]
        public VariableGallerexPIEx PIData { get; set; }
        [XmlAttribute]
        public int AxisRef { get; set; }
        [XmlElement]
        public string Name
        {
            get
            {
                return name;
            }
            set 
            {
                name = value; 
            }
        }
        [XmlIgnore]
        public string OldName { get; set; }
        /// <summary>
        /// Created with the object, so a new SignalData has a collection that SignalDisplayDataEx
        /// can subscribe to without a null check.
        /// </summary>
        private RecorderDataCollection _dataCollection = new RecorderDataCollection();
        public RecorderDataCollection DataCollection
        {
            get
            {
                return _dataCollection;
            }
            set
            {
                _dataCollection = value;
            }
        }

        [XmlIgnore]
        public List<double> FrequencyValues { get; set; }
        [XmlElement]
        public int DeveloperID { get; set; }

        /// <summary>
        /// Chains to the metadata constructor with a new SignalMetaData, so Name is taken from that
        /// object.
        /// </summary>
        public SignalData()
            : this(new SignalMetaData())
        { }

        /// <summary>
        /// Prefers piData.Name and falls back to Alias when Name is null or empty. The (object)
        /// cast makes the null test a plain reference comparison that bypasses any == operator on
        /// the PIData type. With a null piData, Name stays null.
        /// </summary>
        public SignalData(VariableGallerexPIEx piData)
        {
            SignalMetaData = null;
            this.PIData = piData;
            AxisRef = 0;
            if ((object)piData != null)
            {
                if (string.IsNullOrEmpty(piData.Name))
                {
                    Name = piData.Alias;
                }
                else
                {
                    Name = piData.Name;
                }
            }
        }
        /// <summary>
        /// metaData must not be null, because its Name is read without a check.
        /// </summary>
        public SignalData(SignalMetaData metaData)
        {
            this.SignalMetaData = metaData;
            PIData = null;
            AxisRef = 0;
            Name = metaData.Name;
        }
    }

    /// <summary>
    /// A SignalData that also carries its own record time and time-line values.
    /// </summary>
    public class ReferencedSignalData: SignalData
    {
        public StringDouble RecordTime { get; set; }
        public List<double> TimeLine { get; set; }
    }

    /// <summary>
    /// Serializable container for one recording, holding the signal lists together with the display
    /// units and the scale factors for position, velocity and voltage.
    /// </summary>
    [Serializable]
    public class RecordingData
    {
        [XmlElement]
        public SerializableList<SignalData> SignalDataList { get; set; }

        [XmlElement]
        public SerializableList<AnalysisModel> AnalysisSignalChartDataList { get; set; }

        [XmlElement]
        public SerializableList<SignalData> ReferenceSignalChartDatList { get; set; }

        public PositionDisplayUnits PositionDisplayUnits { get; set; }
        public double PositionUnitFactor { get; set; }
        public VelocityDisplayUnits VelocityDisplayUnits { get; set; }
        public double VelocityUnitFactor { get; set; }
        public double VoltUnitFactor { get; set; }
        public double FilteredRMS_CurrentFactor { get; set; }

        public RecordingData()
        {
            Initialise();
        }

        /// <summary>
        /// Sets both unit kinds to Counts and the three factors to 1.0, and replaces the lists with
        /// new empty ones, so calling it on a used instance discards its signals;
        /// FilteredRMS_CurrentFactor is not changed here.
        /// </summary>
        public void Initialise()
        {
            PositionDisplayUnits = PositionDisplayUnits.Counts;
            VelocityDisplayUnits = VelocityDisplayUnits.Counts;
            PositionUnitFactor = 1.0;
            VelocityUnitFactor = 1.0;
            VoltUnitFactor = 1.0;
            SignalDataList = new SerializableList<SignalData>();
            AnalysisSignalChartDataList = new SerializableList<AnalysisModel>();
            ReferenceSignalChartDatList = new SerializableList<SignalData>();
        }
    }
}
