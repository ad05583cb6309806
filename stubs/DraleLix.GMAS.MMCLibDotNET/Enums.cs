// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): the enumerations the
// program's parts use, with the members they name. Names that callers use for the same meaning
// share one value.
namespace DraleLix.GMAS.MMCLibDotNET
{
    public enum LibraryErrors
    {
        Errors_OK = 0,
        NoError = 0,
        None = 0,
        Success = 0,
        InvalidConnection = 1,
        InvalidArguments = 2,
        InvalidData = 3,
        InputDataError = 4,
        InvalidFilename = 5,
        InvalidPath = 6,
        InvalidPathToTable = 7,
        InvalidIpAddress = 8,
        InvalidVersion = 9,
        InvalidRuntimeSwitches = 10,
        AxisReferenceIsInvalid = 11,
        SendDataFailed = 12,
        WaitForResponseFailed = 13,
        ResponseReceivingFailed = 14,
        ReceiveResponseDataTimeout = 15,
        CANResponseDataTimeout = 16,
        WrongResponseDataSize = 17,
        TFTPSocketFailure = 18,
        NA = 255,
    }

    public enum MMCErrors
    {
        MMC_SUCCESS = 0,
        MMC_ERR_OK = 0,
        EAS_NC_SUCCESS = 0,
        SUCCESS = 0,
        MMC_LIBRARY_ERROR = -1,
        EAS_NC_COMM_WITH_GEM_NOT_CONFIGURED_ERROR = -2,
        /// <summary>The controller refused a motion: the axis is not powered on (or the group not enabled).</summary>
        NC_WRONG_NODE_STATE = -3,
    }

    /// <summary>Kind of transfer reported to the start, progress and finish callbacks.</summary>
    public enum LoadType
    {
        FIRMWARE = 0,
        RESOURCE = 1,
        CONFIGURATION = 2,
        PARAMETERS = 3,
        USER_FILE = 4,
        PERSONALITY = 5,
        ECAT_CONFIG = 6,
        PARAMETERS_SNAPSHOT = 7,
        LDT_FOE = 8,
    }

    /// <summary>Step of a transfer reported to the progress callback.</summary>
    public enum Stage
    {
        Finish = 2,
    }

    /// <summary>Result of a transfer reported to the finish callback.</summary>
    public enum Error
    {
        NoError = 0,
        SUCCESS = 0,
        Success = 0,
        E_SUCCESS = 0,
        ERR_SUCCESS = 0,
        SucceedsFinish = 0,
        E_COM_ERROR = 1,
        E_FLASH_ERASE_FAILED = 2,
        E_FLASH_WRITE_FAILED = 3,
        TFTPTimeout = 4,
        ProductCodeNotUnique = 5,
        INVALID_MODULES_FILE = 6,
        SYSTEM_ErrorWritingToFile = 7,
        FileNotFound = 8,
    }

    public enum MC_FUNC_IDS
    {
        MC_ASYNC_REPLY_FUNC_ID = 0,
        MC_ASYNC_REPLY = 0,
        MC_AXIS_REF_FUNC_ID = 1,
        MC_MOVE_BUFFERED_FUNC_ID = 2,
        MC_MOVE_VELOCITY_FUNC_ID = 3,
        MC_MOVE_RELATIVE_FUNC_ID = 4,
        MC_EMERGENCY_FUNC_ID = 5,
        MC_MOTION_ENDED_FUNC_ID = 6,
        MC_HEARTBEAT_FUNC_ID = 7,
        MC_PDORECEIVE_FUNC_ID = 8,
        MC_NODE_FAULT_RESET_FUNC_ID = 9,
        MC_NODE_HALT_FUNC_ID = 10,
        MC_HOME_ENDED_FUNC_ID = 11,
        MC_NODE_STOP_FUNC_ID = 12,
        MC_TOUCH_PROBE_ENDED_FUNC_ID = 13,
        MC_RESERVED_FOR_NODE_SPECIFIC = 14,
        MC_NODE_ERROR_FUNC_ID = 15,
        MC_NODE_ERROR_INFO = 15,
        MC_STOP_ON_LIMIT_FUNC_ID = 16,
        MC_TABLE_UNDERFLOW_FUNC_ID = 17,
        MC_NODE_CONNECTED_FUNC_ID = 18,
        MC_GLOBAL_ASYNC_REPLY_FUNC_ID = 19,
        MC_GLOBAL_ASYNC_REPLY = 19,
        MC_NODE_INIT_FINISHED_FUNC_ID = 20,
        MC_FBNOTIFICATION_FUNC_ID = 21,
        MC_POLICY_ENDED_FUNC_ID = 22,
        GMAS_MC_CFG_SYSTEM_ERRORS_RESET = 23,
        MC_UNKNOWN_FUNC_ID = 0xFFFF,
    }

    public enum eASYNC_EVENT
    {
        ASYNC_EVENT_SDO_DOWNLOAD = 1,
        ASYNC_EVENT_SDO_UPLOAD = 2,
        ASYNC_EVENT_SET_MOTION_MODE = 3,
        ASYNC_EVENT_INTERP_CMD_GET_T = 4,
        ASYNC_EVENT_READ_DI_GROUP = 5,
        ASYNC_EVENT_WRITE_DO_GROUP = 6,
        ASYNC_EVENT_CONFIG_REG_PARAM_EVENT_PDO3 = 7,
        ASYNC_EVENT_CONFIG_REG_PARAM_EVENT_PDO4 = 8,
        ASYNC_EVENT_CONFIG_USER_PARAM_EVENT_PDO3 = 9,
        ASYNC_EVENT_CONFIG_USER_PARAM_EVENT_PDO4 = 10,
        ASYNC_EVENT_CANCEL_PARAM_EVENT_PDO3 = 11,
        ASYNC_EVENT_CANCEL_PARAM_EVENT_PDO4 = 12,
        ASYNC_EVENT_RESET = 13,
        ASYNC_EVENT_INTERP_CMD_SET = 14,
        ASYNC_EVENT_SEND_RAW_DATA = 15,
        ASYNC_EVENT_EXECUTE_LABEL = 16,
        ASYNC_EVENT_CONFIG_PDO_COMM_PARAM = 17,
        ASYNC_EVENT_CONFIG_VIRTUAL_ENC = 18,
        ASYNC_EVENT_BULK_UPLOAD = 19,
        ASYNC_EVENT_SDO_DOWNLOAD_MOTION_PROCESS = 20,
        ASYNC_EVENT_SDO_UPLOAD_MOTION_PROCESS = 21,
        ASYNC_EVENT_NODE_RESET = 22,
        ASYNC_EVENT_OP_MODE_SET = 23,
    }

    public enum eGLOBAL_ASYNC_EVENT
    {
        GLOBAL_ASYNC_EVENT_SEND_HEARTBEAT = 1,
        GLOBAL_ASYNC_EVENT_SEND_SYNC_MESSAGE = 2,
        GLOBAL_ASYNC_EVENT_CHANGE_SYNC_STATE = 3,
        GLOBAL_ASYNC_EVENT_SYSTEM_RESET = 4,
        GLOBAL_ASYNC_EVENT_SWITCH_OPERATIONAL = 5,
        GLOBAL_ASYNC_EVENT_ALL_NODES_RESET = 6,
    }

    /// <summary>CiA 402 modes of operation.</summary>
    public enum OPM402
    {
        UNDEF = -1,
        NA = -1,
        NoModeOfOperation = 0,
        allocated_mode = 0,
        PROFILE_POSITION = 1,
        PROFILE_POSITION_MODE = 1,
        OPM402_PROFILE_POSITION_MODE = 1,
        OPM402_VELOCITY = 2,
        PROFILE_VELOCITY = 3,
        OPM402_PROFILE_VELOCITY_MODE = 3,
        PROFILE_TORQUE = 4,
        HOMING = 6,
        OPM402_HOMING = 6,
        OPM402_HOMING_MODE = 6,
        INTERPOLATED_POSITION = 7,
        INTERPOLATED_POSITION_MODE = 7,
        OPM402_INTERPOLATED_POSITION_MODE = 7,
        CSP = 8,
        CYCLIC_POSITION = 8,
        OPM402_CYCLIC_SYNC_POSITION_MODE = 8,
        CSV = 9,
        CYCLIC_VELOCITY = 9,
        OPM402_CYCLIC_SYNC_VELOCITY_MODE = 9,
        CST = 10,
        CYCLIC_TORQUE = 10,
        OPM402_CYCLIC_SYNC_TORQUE_MODE = 10,
        OPM402_CYCTORQUE = 10,
        OPM402_BOTH_POS_VEL_MOTION_MODE = 11,
        OPM402_BOTH_VELTRQ_MOTION_MODE = 12,
        OPM402_BOTH_POS_VELTRQ_MOTION_MODE = 13,
        OPM402_MOTION_MODE_BLOCKED = 14,
    }

    public enum MC_EXECUTION_MODE
    {
        mcImmediately = 0,
        mcBlocking = 1,
        WHILE_PARAM_TRANSFER = 2,
    }

    public enum MC_BUFFERED_MODE_ENUM
    {
        MC_NULL_BUF_MODE = 0,
        MC_ABORTING_MODE = 1,
        MC_ABORTING = 1,
        MC_BUFFERED_MODE_ENUM_ABORTING = 1,
        mcAborting = 1,
        Aborting = 1,
        MC_BUFFERED_MODE = 2,
        MC_BUFFERED = 2,
        mcBuffered = 2,
        Buffered = 2,
        MC_BLENDING_LOW_MODE = 3,
        MC_BLENDING_LOW = 3,
        MC_BLENDING_PREVIOUS_MODE = 4,
        mcBlendingPrevious = 4,
        MC_BLENDING_NEXT_MODE = 5,
        mcBlendingNext = 5,
        MC_BLENDING_HIGH_MODE = 6,
        MC_BUFFERED_MODE_ENUM_AFTER_ALL = 7,
        Unbuffered = 8,
        Overlap = 9,
    }

    public enum MC_DIRECTION_ENUM
    {
        mcDirectionShortestWay = 1,
        MC_DEFAULT_DIRECTION = 3,
    }

    public static class MCLibHelper
    {
        /// <summary>Direction a motion takes when the caller names none.</summary>
        public static MC_DIRECTION_ENUM MCDefaultDirection { get { return MC_DIRECTION_ENUM.MC_DEFAULT_DIRECTION; } }
    }

    public enum MC_COORD_SYSTEM_ENUM
    {
        ACS = 0,
        MC_ACS_COORD = 0,
        MC_COORD_SYSTEM_JOINT = 0,
        mcCOORD_SYSTEM_ACS = 0,
        MCS = 1,
        MC_MCS_COORD = 1,
        MC_COORD_SYSTEM_MCS = 1,
        mcCOORD_SYSTEM_MCS = 1,
        mcCoordSystemMCS = 1,
        MC_PCS_COORD = 2,
        mcCOORD_SYSTEM_PCS = 2,
        mcCoordSystemPCS = 2,
        mcCOORD_SYSTEM_TCS = 3,
    }

    public enum NC_TRANSITION_MODE_ENUM
    {
        NC_TM_NONE = 0,
        NC_TM_NONE_MODE = 0,
        MC_TM_NONE_MODE = 0,
        TM_NONE_MODE = 0,
        ncTMNone = 0,
        mcTmNone = 0,
        ncTMBlendPercentMaxCut = 1,
        ncTMBlendPercentMinCut = 2,
        MC_TM_DIST1_DIST2_DEVIATION_PLN6 = 3,
        MC_TM_DIST1_DIST2_DEVIATION_PLN8 = 4,
        NC_TRANSITION_CNA = 5,
        NC_TRANSITION_COD = 6,
        NC_TRANSITION_PTP = 7,
    }

    public enum MC_SWITCH_MODE_ENUM
    {
        MC_SWITCH_CURRENT = 0,
    }

    public enum MMC_HOME_MODE_ENUM
    {
        MMC_ABSOLUTE_SWITCH_ENC_INDEX = 1,
    }

    public enum MC_HOME_DIRECTION_ENUM
    {
        MC_HOME_DIRECTION_POSITIVE = 0,
    }

    public enum NC_ERROR_TABLE_NUMBER
    {
    }

    public enum VAR_TYPE
    {
        VAR_TYPE_NONE = -1,
        EMC_VAR_TYPE_NONE = -1,
        VAR_TYPE_NOT_MAP = -2,
        VAR_TYPE_DISABLED = 0,
        VAR_TYPE_BYTE = 1,
        VAR_TYPE_UINT8 = 1,
        UINT8 = 1,
        EMC_VAR_TYPE_UNSIGNED = 1,
        VAR_TYPE_SBYTE = 2,
        VAR_TYPE_INT8 = 2,
        INT8 = 2,
        EMC_VAR_TYPE_INTEGER = 2,
        VAR_TYPE_INT16 = 3,
        INT16 = 3,
        EMC_VAR_TYPE_INTEGER16 = 3,
        VAR_TYPE_UINT16 = 4,
        UINT16 = 4,
        EMC_VAR_TYPE_UNSIGNED16 = 4,
        VAR_TYPE_INT32 = 5,
        INT32 = 5,
        EMC_VAR_TYPE_INTEGER32 = 5,
        VAR_TYPE_UINT32 = 6,
        UINT32 = 6,
        EMC_VAR_TYPE_UNSIGNED32 = 6,
        VAR_TYPE_SINGLE = 7,
        VAR_TYPE_FLOAT = 7,
        REAL32 = 7,
        EMC_VAR_TYPE_REAL32 = 7,
        VAR_TYPE_RAW_DATA = 8,
    }

    public enum LARGE_VAR_TYPE
    {
        LARGE_VAR_TYPE_NONE = -1,
        LARGE_VAR_TYPE_NOT_MAP = -2,
        LARGE_VAR_TYPE_DOUBLE = 0,
        FLOAT64 = 0,
        EMC_LVAR_TYPE_REAL64 = 0,
        LARGE_VAR_TYPE_INT64 = 1,
        INT64 = 1,
        EMC_LVAR_TYPE_INTEGER64 = 1,
        LARGE_VAR_TYPE_UINT64 = 2,
        UINT64 = 2,
        EMC_LVAR_TYPE_UNSIGNED64 = 2,
        LARGE_VAR_TYPE_RAW_DATA = 3,
        STRING = 4,
    }

    public enum PIVarDirection
    {
        PROC_VAR_DIRECTION_INPUT = 0,
        IN = 0,
        PROC_VAR_DIRECTION_OUTPUT = 1,
        OUT = 1,
        PROC_VAR_DIRECTION_BOTH = 2,
    }

    public enum NC_BULKREAD_CONFIG_PI_ENUM
    {
        NC_BULKREAD_CONFIG_PI_BUFFER3 = 3,
        NC_BULKREAD_CONFIG_PI_BUFFER4 = 4,
    }

    public enum NC_BULKREAD_CONFIG_ENUM
    {
        NC_BULK_WRITE_BUFFER_0 = 0,
        NC_BULK_WRITE_BUFFER_2 = 2,
        NC_BULK_WRITE_BUFFER_3 = 3,
    }

    public enum NC_BULKREAD_PRESET_ENUM
    {
        NC_BULKREAD_PRESET_5 = 5,
    }

    public enum ECAM_PERIODIC_ENUM
    {
        ECAM_NON_PERIODIC = 0,
        ECAM_PERIODIC = 1,
        ECAM_LINEAR = 2,
    }

    public enum ECAM_VALUE_SRC_ENUM
    {
        ECAM_POSITION_TARGET = 0,
        ECAM_POSITION_ACTUAL = 1,
        ECAM_POSITION_AUX = 2,
    }

    /// <summary>Global parameters kept as numbers.</summary>
    public enum MMC_PARAMETER_LIST_ENUM : uint
    {
        MMC_ACTUAL_POSITION = 1,
        MAX_VEL = 2,
        MAX_ACC = 3,
        MAX_JERK = 4,
        DRIVE_UU_POSITION_SHIFT = 5,
        DRIVE_UU_VELOCITY_SHIFT = 6,
        DRIVE_UU_DISPLAY_POSITION_TYPE = 7,
        DRIVE_UU_DISPLAY_VELOCITY_TYPE = 8,
        MCL_GRP_PARAM_GEN_MOTION_TIME = 9,
        MCL_GRP_PARAM_GEN_TARGET_TIME = 10,
        MCL_MST_PARAM_GEN_ACTUAL_POS_UNITS = 11,
    }

    /// <summary>Global parameters kept as whole numbers or flags.</summary>
    public enum MMC_BOOLEAN_PARAMETER_LIST_ENUM : uint
    {
        MMC_CONNECTION_TYPE_PARAM = 1,
        STARTUP_SCRIPT_IEC_STARTUP = 2,
        MMC_AUTO_START_IEC = 3,
        MMC_PV_IEC61131_AUTO_RUN = 4,
        MMC_GLOBAL_IN_UPLOADDOWNLOAD = 5,
        MMC_GN_LAST_ERROR = 6,
        MMC_PARAM_MASTER_ERROR = 7,
        MMC_BOOLEAN_PARAMETER_IS_FATAL_ERROR = 8,
        MMC_BOOLEAN_PARAMETER_LAST_SYSTEM_ERROR = 9,
        MBPE_PRM_ASYNC_DETECTION_ERROR = 10,
        CFG_FILENAME_ID = 11,
    }

    public enum NC_MOTION_TABLE_TYPE_ENUM
    {
        NC_MOTION_TABLE_TYPE_PVT_QUINTIC_TABLE = 0,
        NC_MOTION_TABLE_TYPE_T_OSPLINE_TABLE = 1,
    }
}
