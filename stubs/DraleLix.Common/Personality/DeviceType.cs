// Stand-in for the maker's DraleLix.Common.EASComponents library (Personality): kinds of device a
// personality file describes. Callers name one kind in several spellings; those share a value.
namespace DraleLix.Common.EASComponents.Personality
{
    public enum DeviceType
    {
        Undefined = 0,
        None = Undefined,
        Unknown = Undefined,

        /// <summary>
        /// A single axis drive: the callers that ask the personalities repository for a drive's
        /// personality by this kind (or its other spellings) get the Gold drive's, so it is one
        /// kind with Gold.
        /// </summary>
        Drive = Gold,
        DRIVE = Drive,
        SingleAxis = Drive,
        SINGLE_AXIS_DRIVE = Drive,
        AXIS = Drive,
        DotNet_Drive = Drive,

        Gold = 2,
        GOLD = Gold,
        DriveGold = Gold,
        DG = Gold,

        Platinum = 3,
        Plat = Platinum,
        Titan = Platinum,
        TitanDrive = Platinum,
        DotNet_PlatinumMaestro = Platinum,

        SimpleIQ = 4,
        SimplIQ = SimpleIQ,
        SimpliQ = SimpleIQ,
        DRIVE_SIMPLIQ = SimpleIQ,
        ST = SimpleIQ,

        SimpleIqAppSw = 5,
        gallerexDrive = 6,
        ECONOMIC_DRIVE = 7,
        AccuNetDrive = 8,

        /// <summary>The multi-axis motion controller.</summary>
        GMAS = 20,
        Gmas = GMAS,
        Maestro = GMAS,
        MAESTRO = GMAS,
        MMC_DEVICE_TYPE_MAESTRO = GMAS,
        DotNet_GMAS_Maestro = GMAS,
        /// <summary>
        /// The controller too: the script manager asks the personalities repository for its
        /// controller's personality by this kind and takes it as the controller's.
        /// </summary>
        EAS = GMAS,

        CONTROLLER = 21,
        Controller = 22,
        MACHINE_CONTROLLER = 23,
        SYSTEM_MANAGER = 24,
        MOTION_DEVICE = 25,
        Motion = 26,
        Recorder = 27,
        MasterEthercatLegacy = GMAS,
        MasterPegasus = 29,
        Ecat = 30,
        Emsk = 31,
        FLT = 32,
        Guide = 34,
        Touch = 35,
        TocoloPC = 36,
        DriveSuite = 37,

        USB = 40,
        CAN = 41,
        Ethernet = 42,
        EthernetCANopen = 43,
    }
}
