/*
 * Enumerations for drive feedback configuration: sensor identities and types, sockets and ports,
 * control functions, input and socket filters, serial encoder settings, clock rates, drive
 * designations and PWM options. Most are decorated with EnumTypeConverter and EnumItem for
 * display. Many carry explicit, non-contiguous values, so reordering or renumbering members
 * changes which member a given integer casts to.
 */
using System;
using System.ComponentModel;
using SyreLio.Core.Base.Enums;

namespace SyreLio.Tuner.Model.Feedback
{
    /// <summary>
    /// Values up to MaxSensorID are explicit and not in ascending order (EncoderQuadPortARestricted
    /// is 36 but sits after 2), 27 has no member, and default(SensorID) is Undefined.
    /// </summary>
    public enum SensorID
    {
        Undefined = 0,

        EncoderQuadPortB = 1,

        EncoderQuadPortA = 2,

        EncoderQuadPortARestricted = 36,

        AnalogSinCosPortB = 3,

        HallsOnlyPortA = 4,

        SerialAbsoluteBiSSPortA = 5,

        SerialAbsoluteLorvolinPortA = 6,

        SerialAbsoluteMitutoyoPortA = 7,

        SineSweep = 8,

        SerialAbsoluteEnDatPortA = 9,

        SerialAbsoluteTamagawaPortA = 10,

        PulseAndDirectionPortB = 11,

        PulseAndDirectionPortA = 12,

        EmulationFeedbackQuadPortB = 13,

        EmulationFeedbackQuadPortA = 14,

        CopyMainProfile = 15,

        AnalogInputNumber1 = 16,

        VirtualAbsoluteGurleyPortB = 17,

        SerialAbsoluteSSIPortA = 18,

        SerialAbsoluteYaskawaPortA = 19,

        GantryMaster = 20,

        // Old definition of this enum at the Target: SerialLorvolin.
        // However Lorvolin was aggregated with Sanyo and Hiden. See SensorCategories.
        SerialExclusive = 21,

        ResolverPortB = 22,

        SerialAbsoluteSolneraPortA = 23,

        SerialAbsoluteBiSSGeneralPortA = 24,

        SerialAbsoluteSanyoPortA = 25,

        SocketProfiler = 26,

        SerialAbsoluteHiperface = 28,

        FastReference = 29,

        SerialAbsoluteEnDat22 = 30,

        SerialPanasoniIncremental = 31,

        SerialExclusive2 = 32,

        SerialExclusive3 = 33,

        StepperClosedLoop = 34,

        PWMDutyCyclePortA = 35,

        /// <summary>
        /// Members after MaxSensorID have no explicit value and take 38, 39 and so on in
        /// declaration order (ABZ_Default 38, AbsoluteAdtlAnalog 39), so inserting or removing one
        /// in this tail renumbers every member below it.
        /// </summary>
        MaxSensorID = 37,
        ABZ_Default,
        AbsoluteAdtlAnalog,
        AbsoluteAnalogEncoder,
        AbsoluteBiss,
        AbsoluteBissBidir,
        AbsoluteEnDat,
        AbsoluteEnDatBidir,
        AbsoluteEnDatHiper,
        AbsoluteSerialYaskawa,
        AdtlAnalog,
        AdtlHalls,
        Aeroservo4000Res,
        AeroservoSSI,
        AnalogAsMotorTemp,
        AnalogEncoder,
        AnalogHall,
        AnalogHalls,
        AnalogSinCos,
        AnalogUI,
        AnalogUICommutationEncoder,
        BiSS,
        Biss_C_Unidirectional,
        CommutationEncoder,
        DigitalSinCos,
        Disabled,
        ENDAT_2_1_M,
        ENDAT_2_2_M,
        EncoderDigitalRS422,
        EncoderDigitalTTL,
        FBK_18Bit_NoPulsar_NON_ROHS_M,
        FORCRaw,
        GallerexGantryMaster,
        GallerexInc10000Res,
        GallerexInc4000Res,
        HEI_M,
        Hall_using_single_channel_encoder_Gallerex,
        Halls,
        HartMetrology,
        Incremental_AB,
        Incremental_ABI,
        InfraRedAM,
        InfraRedWithExtendedIO,
        InterpolationSensor,
        LinearAbsolute,
        LinearIncremental,
        LinearSigma,
        MS10000ABS,
        PWMDutyCycle,
        QuadratureEncoder,
        QuadratureEncoderLorvolin,
        QuadratureEncoderYaskawa,
        QuadratureIndexEncoderLorvolin,
        QuadratureIndexEncoderYaskawa,
        RaySafe375,
        Resolver,
        ResolverAAG25,
        Resolver_based_DC_Brush_Encoder_Gallerex,
        Sigma,
        SinCosAAG25,
        Sinus_Cosine,
        SwitchedReluctance,
        UVW,
        X4Quad,
        Zeroc,
        NikonABoost,
        NikonASerial,
        RenishawSSI,
        OnGoingSerialType6,
        OnGoingSerialType7,
        NikonMSerial,
        SpecialB,
        AsynchronousSerial,
        HeidehainFanucSerialInterface,
        MitsubishiSerialInterface,
        GallerexThirdPartyFeedbackEncoder,
        EncoderWith2Halls,
        TyFiveBitEncoder,
        FffEncoder,
        BISSC0,
        DIGITAL,
        SFDSP,
        EmbeddedMiniCurrent,
        ExternalMiniCurrent,
        ExternalMiniCurrentOffsetSubtraction,
        ExternalMiniCurrentSlitOffsetSubtraction
    }

    public enum SensorTypeEnum
    {
        Unknown = 0,
        Rotary = 1,
        Linear = 2,
        /// <summary>
        /// Has no explicit value and becomes 3, one past Linear.
        /// </summary>
        NotifyToDelete
    }

    /// <summary>
    /// SocketEnumEx is an Enum for internal use exclusively,
    /// since socket description is used throughout the application we avoid defaults with actual values from CLmtioHal
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SocketEnumEx
    {
        /// <summary>
        /// Unlike SocketEnum, this enum names a Socket0 at value 0; Socket1 to Socket4 have the
        /// same values as in SocketEnum.
        /// </summary>
        [EnumItem]
        Socket0 = 0,
        [EnumItem]
        Socket1 = 1,
        [EnumItem]
        Socket2 = 2,
        [EnumItem]
        Socket3 = 3,
        [EnumItem]
        Socket4 = 4,
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SocketEnum
    {
        /// <summary>
        /// The zero value is NoSocket, so an unset SocketEnum field reads as NoSocket; it is marked
        /// EnumItem(false), unlike the other members.
        /// </summary>
        [EnumItem(false)]
        NoSocket = 0,
        [EnumItem]
        Socket1 = 1,
        [EnumItem]
        Socket2 = 2,
        [EnumItem]
        Socket3 = 3,
        [EnumItem]
        Socket4 = 4,
    }

    /// <summary>
    /// Each function is its own bit, so values combine, e.g. Position | Commutation = 0x01 | 0x04 =
    /// 0x05; None (0) is the empty set, and HasFlag(None) is true for any value.
    /// </summary>
    [Flags]
    public enum ControlFunctionEnum
    {
        None = 0x00,

        Position = 0x01,

        Velocity = 0x02,

        Commutation = 0x04
    };


    /// <summary>
    /// Selecting the cause of an error will define which pin is used as the error trigger in the drive.
    /// This not only defines the pin but uses the another function-enum which controls pin & drive behaviour (LogicalState)
    /// </summary>
    /// <remarks>
    /// The type of boolean & meaning depends on the OutputFunctionalBehavior property
    /// </remarks>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ErrorBitLogicEnum
    {
        /// <summary>
        /// High is 0, so an unset field defaults to High.
        /// </summary>
        [EnumItem]
        High = 0x00,

        [EnumItem]
        Low = 0x01
    }


    [TypeConverter(typeof(EnumTypeConverter))]
    public enum InputFilterType
    {
        [EnumItem]
        Disabled = 0,
        [EnumItem]
        LowPassFilter = 1,
        /// <summary>
        /// NotchFilter is 4, leaving 2 and 3 unnamed; casting either raw value gives a member for
        /// which Enum.IsDefined is false.
        /// </summary>
        [EnumItem]
        NotchFilter = 4
    }

    // Source SocketFilterType
    // The source of the data at input of this filter
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SocketFilterType
    {
        [EnumItem]
        Disabled = 0,
        [EnumItem]
        FIR = 1
    }

    // Source SocketFilterWindow
    // The Window size list at input of this filter
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SocketFilterWindowSize
    {
        /// <summary>
        /// Members run from the largest window down; each value equals the number in its name, 1
        /// has no member, and Disabled is 0.
        /// </summary>
        [EnumItem]
        F8 = 8,
        [EnumItem]
        F7 = 7,
        [EnumItem]
        F6 = 6,
        [EnumItem]
        F5 = 5,
        [EnumItem]
        F4 = 4,
        [EnumItem]
        F3 = 3,
        [EnumItem]
        F2 = 2,
        [EnumItem]
        Disabled = 0
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum HighBitsMask
    {
        /// <summary>
        /// Each member's value equals its suffix, covering 0 to 8.
        /// </summary>
        [EnumItem]
        F8 = 8,
        [EnumItem]
        F7 = 7,
        [EnumItem]
        F6 = 6,
        [EnumItem]
        F5 = 5,
        [EnumItem]
        F4 = 4,
        [EnumItem]
        F3 = 3,
        [EnumItem]
        F2 = 2,
        [EnumItem]
        F1 = 1,
        [EnumItem]
        F0 = 0
    }

    /// <summary>
    ///     Enum for representing the Clock Frequency used of the Feedbacks.
    /// </summary>
    /// <remarks>Copied from CIOHalAdapter.cs</remarks>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum ClockFrequency
    {
        /// <summary>
        /// The value is the number in the name without its leading zero, e.g. F0312 is 312.
        /// </summary>
        [EnumItem]
        F0312 = 312,
        [EnumItem]
        F0625 = 625,
        [EnumItem]
        F1250 = 1250,
        [EnumItem]
        F2500 = 2500,
        [EnumItem]
        F4000 = 4000,
        [EnumItem]
        F5000 = 5000
    }

    /// <summary>
    /// The non-zero members of DataPresentation, SerialDataPolling, GenBissMode and
    /// GenBissResolutionType (0x02, 0x08, 0x10, 0x20) each sit on separate bits, so one member of
    /// each can be OR-ed into a byte without overlap: GrayCode | EveryTS | BMode | NonBinary =
    /// 0x3A.
    /// </summary>
    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DataPresentation
    {
        [EnumItem]
        Binary = 0x00,
        [EnumItem]
        GrayCode = 0x02
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum GenBissMode
    {
        [EnumItem]
        CMode   = 0x00,
        [EnumItem]
        BMode   = 0x10
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum GenBissResolutionType
    {
        [EnumItem]
        Binary      = 0x00,
        [EnumItem]
        NonBinary   = 0x20
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SerialDataPolling
    {
        [EnumItem]
        EveryTwoTS  = 0x00,
        [EnumItem]
        EveryTS     = 0x08
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum SerialCommunicationFrequency
    {
        /// <summary>
        /// Values 0 to 2 are codes, not the frequencies in the names; F500 is 2.
        /// </summary>
        [EnumItem]
        F250 = 0x00,

        [EnumItem]
        F375 = 0x01,

        [EnumItem]
        F500 = 0x02
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum YaskawaEncoderType
    {
        [EnumItem]
        Incremental  = 0x00, // YaskawaExternalEncoderType.Incremental
        [EnumItem]
        Incremental3 = 0x01, // YaskawaExternalEncoderType.Incremental = (1 << 0) | (1 << 1),
        [EnumItem]
        Absolute     = 0x04, // Absolute = 1 << 2;
        /// <summary>
        /// Seventeen and SeventeenMulti have no EnumItem and no explicit value, so they follow
        /// Absolute as 5 and 6.
        /// </summary>
        Seventeen,
        SeventeenMulti
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum AnalogInputSignalType
    {
        /// <summary>
        /// Starts at 1, so zero, such as default(AnalogInputSignalType), names no member.
        /// </summary>
        [EnumItem]
        Current = 1,
        [EnumItem]
        Velocity = 2,
        [EnumItem]
        Position = 3
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DirectionEnum
    {
        [EnumItem]
        F0 = 0,
        [EnumItem]
        F1 = 1
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DriveDesignationType
    {
        [EnumItem]
        StandAlone = 0,
        [EnumItem]
        XMaster = 1,
        [EnumItem]
        XSlave = 2,
        [EnumItem]
        YMaster = 3,
        [EnumItem]
        YSlave = 4,
        /// <summary>
        /// Values 5 and 6 are skipped; the synchronized current pair takes 7 and 8.
        /// </summary>
        [EnumItem]
        SynchronizedCurrentMaster = 7,
        [EnumItem]
        SynchronizedCurrentSlave = 8
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum DrivePort
    {
        /// <summary>
        /// Undefined (-1) and C (3) are marked EnumItem(false), unlike A and B; 2 has no member,
        /// and default(DrivePort) is A, not Undefined.
        /// </summary>
        [EnumItem(false)]
        Undefined = -1,
        [EnumItem]
        A = 0,
        [EnumItem]
        B = 1,
        [EnumItem(false)]
        C = 3
    }

    public enum PWMReferenceUnits
    {
        /// <summary>
        /// Starts at 1, so zero names no member.
        /// </summary>
        Current = 1,
        Velocity = 2
    }

    public enum PWMSignals
    {
        PWM_Only = 0,
        PWM_WithDirection = 1
    }

    [TypeConverter(typeof(EnumTypeConverter))]
    public enum PWMSynchronization
    {
        [EnumItem]
        NoSync = 0,
        [EnumItem]
        Master = 1,
        [EnumItem]
        Slave = 2
    }

    public enum PinSelection
    {
        /// <summary>
        /// NC is 0 and so is the default value.
        /// </summary>
        NC = 0,
        APin = 1,
        BPin = 2,
        IPin = 3
    }
}
