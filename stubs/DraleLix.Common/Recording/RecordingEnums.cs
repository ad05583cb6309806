// Stand-in for the maker's DraleLix.Common.EASComponents library (Recording): the enums that the
// recorder, its charts and the drive's recorder share. Members are the ones callers use.
namespace DraleLix.Common.EASComponents.Recording
{
    /// <summary>
    /// What starts a recording. The drive receives the number itself (RP[3]), so the names the
    /// recorder views use for a drive trigger share its value.
    /// </summary>
    public enum TriggerSetupType
    {
        NONE = 0,
        NoTrigger = NONE,
        NO_TRIGGER = NONE,
        None = NONE,
        NOSELECT = NONE,
        RECTRG_IMMEDIATELY = 1,
        IMMEDIATE = RECTRG_IMMEDIATELY,
        tstImmediateRecording = RECTRG_IMMEDIATELY,
        RECTRG_HIGH = 2,
        RECTRG_LOW = 3,
        CUSTOM_TRIGGER = 4,
        SIGNAL = CUSTOM_TRIGGER,
        Signal = CUSTOM_TRIGGER,
        GLOBDONE = 5,
        DELAY = 6,
        LEVEL = 7,
        DIGITAL = 8,
        DigitalInput = DIGITAL,
        BUILT_IN = 9,
        BeginMotion = 10,
        Event = 11,
        TargetMemory = 12,
    }

    /// <summary>
    /// Trigger edge; values match the recorder setup's own slope enum (Positive = 2). The trigger
    /// dialog's names are the same slopes: HIGH a level the signal rises to (saved as High, which
    /// the drive's recorder sends for Positive), LOW one it falls to (Low, for Negative), UNION
    /// both levels (for Window).
    /// </summary>
    public enum TriggerSlope
    {
        NONE = 0,
        Positive = 2,
        HIGH = Positive,
        Negative = 3,
        LOW = Negative,
        Window = 4,
        UNION = Window,
    }

    /// <summary>Steps a recording goes through, reported to the recorder views.</summary>
    public enum RecordStep
    {
        RecordStart,
        Recording_Start = RecordStart,
        Recording_PreProcess,
        GettingMeasureData,
        Recording_UploadCompleted,
        RecordingFinished,
        Recording_Cleanup,
        Recording_Failed,
        Recording_UploadFailed,
        Recording_Cancelled,
        Recording_CancelledSaveCompleted,
    }

    /// <summary>Line style of a plotted signal.</summary>
    public enum LineStyleGallerex
    {
        None,
        Solid,
        SolidLine = Solid,
        Continues = Solid,
        Actual = Solid,
        Dash,
        Dashed = Dash,
        STYLE_DASH = Dash,
        OverviewCurve = Dash,
        Dot,
        Dotted = Dot,
        DashDot,
        DashDotDot,
    }

    /// <summary>Line width of a plotted signal, in points.</summary>
    public enum LineWidth
    {
        Width1 = 1,
        One = Width1,
        _1 = Width1,
        Width2 = 2,
        Two = Width2,
        Width_2 = Width2,
        Thin_2 = Width2,
        Medium = Width2,
        Wide = Width2,
        Width3 = 3,
        Width4 = 4,
        FourPoints = Width4,
        Medium2x = Width4,
        Width5 = 5,
        SuperThick = Width5,
    }

    /// <summary>Axis scale of a chart.</summary>
    public enum ScaleTypeGallerex
    {
        Linear,
        linear = Linear,
        eScaleLinear = Linear,
        TimeScale = Linear,
        MIN_MAX = Linear,
        Log,
        Logarithmic = Log,
        Logarithmic10 = Log,
        eScaleLog = Log,
    }

    /// <summary>Marker drawn at each sample of a plotted signal.</summary>
    public enum PointStyleGallerex
    {
        None,
    }
}

namespace DraleLix.Common.EASComponents.Recording
{
    /// <summary>Value of the drive's motor-on parameter (MO).</summary>
    public enum MotorTurnOffEnumGallerex
    {
        Off = 0,
        On = 1,
    }
}
