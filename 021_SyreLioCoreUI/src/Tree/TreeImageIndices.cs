/*
 * Numbers the tree's node images, grouped by the kind of node or status they show. Members take
 * consecutive values from zero, except for one explicit jump. The trailing comments give each
 * member's resulting integer. Those comments must be kept in step by hand whenever members are
 * added, removed or moved. The enum has seventy members with values from 0 to 70, and 12 is left
 * unused.
 */
namespace SyreLio.Core.UI.Tree
{
    public enum TreeImageIndices
    {
        // Workspace
        Workspace,                  // 0

        // Device Offline          
        DriveOffline,               // 1
        DriveOnlineMotorOff,        // 2
        DriveOnlineMotorOn,         // 3
        MaestroGoldOffline,         // 4

        // GMAS Device
        MaestroGoldOnlineOpMode,    // 5
        MaestroGoldOnlinePreopMode, // 6
        DriveEtherCATConfig,        // 7
        MaestroGoldEtherCATConfig,  // 8

        // IO Network
        NodeInput,                  // 9
        NodeOutput,                 // 10

        // IEC61131 Project Images
        IEC61131Project,            // 11
        /// <summary>
        /// The explicit 13 skips 12, and every later member counts on from here. Inserting one
        /// member before this line takes the free 12 and leaves later values as they are. Inserting
        /// two gives a second member the value 13, which the compiler accepts without error. Any
        /// insertion after this line shifts every following value and its comment by one.
        /// </summary>
        IEC61131Folder = 13,        // 13
        IEC61131Defines,            // 14
        IEC61131GlobalVariables,    // 15
        IEC61131Profiles,           // 16
        IEC61131Types,              // 17
        IEC61131Graphic,            // 18
        IEC61131StPrg,              // 19
        IEC61131IlPrg,              // 20
        IEC61131LdPrg,              // 21
        IEC61131FbdPrg,             // 22
        IEC61131SfcPrg,             // 23
        IEC61131Prg,                // 24
        IEC61131ProjectLib,         // 25

        //Network Image
        network,                    // 26

        // Program Images
        ProgramRunning,             // 27
        ProgramHalted,              // 28
        ProgramStoped,              // 29

        // Device Offline Selection
        DriveOffline_Selected,      // 30
        DriveOnlineMotorOff_Selected, // 31
        DriveOnlineMotorOn_Selected,  // 32
        GmasOffline_Selected,         // 33

        // GMAS Device Selection
        GmasOnlineOpMode_Selected,  // 34
        GmasOnlinePreopMode_Selected, // 35
        network_Selected,           // 36

        // Connected in Error Images
        DriveConnectedInError,      // 37
        MaestroGoldDissconnectedDueToCommError, // 38
        DriveDissconnectedDueToCommError,       // 39

        // Device group key images
        GeneralCanDevice,           // 40
        GeneralEtherCatDevice,      // 41

        IEC61131DisabledPrg,        // 42
        MaestroGoldOnlineError,     // 43
        MaestroPlatOffline,         // 44
        MaestroPlatOnlineOpMode,    // 45
        MaestroPlatOnlinePreopMode, // 46
        MaestroPlatOnlineError,     // 47
        MaestroPlatDissconnectedDueToCommError, // 48
        MaestroPlatEtherCATConfig,  // 49

        // EtherCAT configuration tree: masters and slaves
        ConnectMaster,              // 50
        ConnectPMAS,                // 51
        DisconnectMaster,           // 52
        DisconnectPMAS,             // 53
        OtherMasterOnline,          // 54
        OtherPMASOnline,            // 55
        DefaultSlave,               // 56
        SlaveConnect,               // 57
        SlaveMixConnect,            // 58
        SlaveDisconnect,            // 59

        // EtherCAT diagnostics tree
        iGMAS_Connected_ethercat,   // 60
        iPMAS_Connected_ethercat,   // 61
        iGMAS_Disconnected_ethercat, // 62
        iPMAS_Disconnected_ethercat, // 63
        iSlave,                     // 64
        iGMAS_Good,                 // 65
        iGMAS_Bad_Param,            // 66

        // Controller network axis status (group axes dialog)
        StatusError,                // 67
        StatusIdle,                 // 68
        StatusErrorWarning,         // 69
        /// <summary>
        /// The last member is 70, so the highest value this enum holds is 70.
        /// </summary>
        StatusActive                // 70
    }
}
