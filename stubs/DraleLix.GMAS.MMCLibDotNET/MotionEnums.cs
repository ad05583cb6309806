// Stand-in for the motion controller library (DraleLix.GMAS.MMCLibDotNET): more enumerations the
// program's parts use (states, motion options, kinematics, bulk read parameters, simulator).
namespace DraleLix.GMAS.MMCLibDotNET
{
    /// <summary>PLCopen state bits of a single axis, as in its status register.</summary>
    public enum MC_STATE_SINGLE : uint
    {
        MC_MOVING = 0x40,
        MC_STATE_STAND_STILL = 0x80,
        MC_STATE_DISABLED = 0x200,
        MC_STATE_ERROR = 0x400,
    }

    /// <summary>PLCopen state bits of a group of axes.</summary>
    public enum MC_STATE_GROUP : uint
    {
        GROUP_MOVING = 0x40,
        MC_MOVING_GROUP = 0x40,
        GROUP_STANDBY = 0x80,
        GROUP_STOPPING = 0x100,
        GROUP_DISABLED = 0x200,
        GROUP_ERROR_STOP = 0x400,
        GROUP_STARTUP = 0x800,
    }

    /// <summary>Bits of the status word an axis returns from ReadStatus.</summary>
    public enum MC_AXIS_STATUS_WORD_BITS : uint
    {
        MC_IN_MOTION_SW = 0x40,
        MC_STND_STILL_SW = 0x80,
        MC_DISABLED_SW = 0x200,
        MC_STATUS_VALID_SW = 0x40000000,
    }

    public enum MMCPLCStatuses : uint
    {
        AxisError = 0x400,
    }

    public enum MMCGroupStates
    {
        GSERROR = 4,
    }

    /// <summary>Problems a firmware download reports: code n is bit n - 1 of the download status.</summary>
    public enum DOWNLOAD_VERSION_STATUS_CODE
    {
        STATUS_FLAG_FW_BOOTED = 1,
        STATUS_FLAG_TFTP = 2,
        STATUS_FLAG_CRC_EQ = 3,
        STATUS_FLAG_BURN = 4,
        STATUS_GM_FLAG_CRC_EQ = 5,
    }

    public enum GALLEREX_MC_MSG_ERROR
    {
        COMM_TIMEOUT = -2,
    }

    /// <summary>Error ids the controller returns for rejected commands.</summary>
    public static class GMAS_COMMAND_ERROR
    {
        public const int GERR_ALREADY_IN_THIS_MODE = -301;
        public const int GERR_ACTIVE_AXES = -302;
    }

    public enum LinkLayerState : byte
    {
        PreOperational = 2,
        Operational = 8,
    }

    public enum Gallerex_Script_Param_Ref : uint
    {
        ES_PP_Actual_Position = 1,
    }

    public enum NC_CIRC_MODE_ENUM
    {
        mcCircModeNone = 0,
        mcCircModeBorder = 1,
        mcCircModeCenter = 2,
        mcCircModeMiddle = 3,
        mcCircModeAngle = 4,
        NC_CIRC_MODE_BOUNDED_ANGLE = 5,
        NC_CIRC_MODE_BOUNDED_RADIUS = 6,
        NC_CIRC_MODE_FULL_CIRCLE = 7,
    }

    public enum NC_ARC_SHORT_LONG_ENUM
    {
        NC_ARC_SHORT = 0,
    }

    public enum NC_PATH_CHOICE_ENUM
    {
    }

    public enum NC_AXIS_IN_GROUP_TYPE_ENUM
    {
        NC_AXIS_IN_GROUP_NONE = 0,
    }

    public enum NC_AXIS_IN_GROUP_TYPE_ENUM_EX
    {
        NC_AXIS_IN_GROUP_INPUT_1 = 1,
        NC_AXIS_IN_GROUP_INPUT_DELTA_ROBOT_2 = 2,
        NC_AXIS_IN_GROUP_INPUT_DELTA_ROBOT_3 = 3,
        NC_AXIS_IN_GROUP_INPUT_DELTA_ROBOT_TIMING = 4,
    }

    public enum NC_TR_FUNC_ID_ENUM
    {
        NC_TR_FUNC_ID_SET_POS = 0,
        FUN_SCALE_AND_OFFSET = 1,
    }

    public enum MC_CONDITIONFB_OPERATION_TYPE
    {
        OT_NONE = 0,
        OT_EQUALS = 1,
        OT_GREATER_THEN = 2,
        OT_LESS_THEN = 3,
        OT_EQUALS_OR_GREATE_THEN = 4,
        OT_EQUALS_OR_LESS_THEN = 5,
        OT_AND = 6,
    }

    public enum TRAJECTORY_MODE_ENUM
    {
    }

    public enum PCS_ROTATION_ANGLE_UNITS_ENUM
    {
    }

    public enum NC_ROTATE_AXES
    {
        NC_1_ROTATE_AXIS = 1,
        NC_2_ROTATE_AXES = 2,
        NC_3_ROTATE_AXES = 3,
    }

    public enum NC_MC_COORD_AXES
    {
        NC_NO_COORD_AXIS = 0,
        NC_1_COORD_AXIS = 1,
        NC_2_COORD_AXES = 2,
        NC_3_COORD_AXES = 3,
    }

    public enum NC_NODE_TYPE_ENUM
    {
        NC_AXIS = 0,
        NC_GROUP = 1,
    }

    public enum CAM_TABLE_MODE_ENUM
    {
        camTableLoadFromFile = 0,
        CAM_TABLE_MODE_ADD = 1,
    }

    public enum CURVE_TYPE_ENUM
    {
        CAM_CURVE_STYLE_AUTO = 0,
    }

    /// <summary>
    /// Values the profiler simulator can record: a single axis's, then a group's axes', four each
    /// (position, velocity, acceleration, jerk) in the order of the axes' letters.
    /// </summary>
    public enum PROF_SIM_RECORDER_VALS_ENUM
    {
        PROF_SIM_RECORDER_DESIRED_POS = 0,
        PROF_SIM_RECORDER_DESIRED_VEL = 1,
        PROF_SIM_RECORDER_DESIRED_ACC = 2,
        PROF_SIM_RECORDER_DESIRED_DEC = 3,
        PROF_SIM_RECORDER_DESIRED_POS_X = 4, PROF_SIM_RECORDER_DESIRED_VEL_X = 5, PROF_SIM_RECORDER_DESIRED_ACDC_X = 6, PROF_SIM_RECORDER_DESIRED_JERK_X = 7,
        PROF_SIM_RECORDER_DESIRED_POS_Y = 8, PROF_SIM_RECORDER_DESIRED_VEL_Y = 9, PROF_SIM_RECORDER_DESIRED_ACDC_Y = 10, PROF_SIM_RECORDER_DESIRED_JERK_Y = 11,
        PROF_SIM_RECORDER_DESIRED_POS_Z = 12, PROF_SIM_RECORDER_DESIRED_VEL_Z = 13, PROF_SIM_RECORDER_DESIRED_ACDC_Z = 14, PROF_SIM_RECORDER_DESIRED_JERK_Z = 15,
        PROF_SIM_RECORDER_DESIRED_POS_U = 16, PROF_SIM_RECORDER_DESIRED_VEL_U = 17, PROF_SIM_RECORDER_DESIRED_ACDC_U = 18, PROF_SIM_RECORDER_DESIRED_JERK_U = 19,
        PROF_SIM_RECORDER_DESIRED_POS_V = 20, PROF_SIM_RECORDER_DESIRED_VEL_V = 21, PROF_SIM_RECORDER_DESIRED_ACDC_V = 22, PROF_SIM_RECORDER_DESIRED_JERK_V = 23,
        PROF_SIM_RECORDER_DESIRED_POS_W = 24, PROF_SIM_RECORDER_DESIRED_VEL_W = 25, PROF_SIM_RECORDER_DESIRED_ACDC_W = 26, PROF_SIM_RECORDER_DESIRED_JERK_W = 27,
        PROF_SIM_RECORDER_DESIRED_POS_S = 28, PROF_SIM_RECORDER_DESIRED_VEL_S = 29, PROF_SIM_RECORDER_DESIRED_ACDC_S = 30, PROF_SIM_RECORDER_DESIRED_JERK_S = 31,
        PROF_SIM_RECORDER_DESIRED_POS_N1 = 32, PROF_SIM_RECORDER_DESIRED_VEL_N1 = 33, PROF_SIM_RECORDER_DESIRED_ACDC_N1 = 34, PROF_SIM_RECORDER_DESIRED_JERK_N1 = 35,
        PROF_SIM_RECORDER_DESIRED_POS_N2 = 36, PROF_SIM_RECORDER_DESIRED_VEL_N2 = 37, PROF_SIM_RECORDER_DESIRED_ACDC_N2 = 38, PROF_SIM_RECORDER_DESIRED_JERK_N2 = 39,
        PROF_SIM_RECORDER_DESIRED_POS_N3 = 40, PROF_SIM_RECORDER_DESIRED_VEL_N3 = 41, PROF_SIM_RECORDER_DESIRED_ACDC_N3 = 42, PROF_SIM_RECORDER_DESIRED_JERK_N3 = 43,
        PROF_SIM_RECORDER_DESIRED_POS_N4 = 44, PROF_SIM_RECORDER_DESIRED_VEL_N4 = 45, PROF_SIM_RECORDER_DESIRED_ACDC_N4 = 46, PROF_SIM_RECORDER_DESIRED_JERK_N4 = 47,
        PROF_SIM_RECORDER_DESIRED_POS_N5 = 48, PROF_SIM_RECORDER_DESIRED_VEL_N5 = 49, PROF_SIM_RECORDER_DESIRED_ACDC_N5 = 50, PROF_SIM_RECORDER_DESIRED_JERK_N5 = 51,
        PROF_SIM_RECORDER_DESIRED_POS_N6 = 52, PROF_SIM_RECORDER_DESIRED_VEL_N6 = 53, PROF_SIM_RECORDER_DESIRED_ACDC_N6 = 54, PROF_SIM_RECORDER_DESIRED_JERK_N6 = 55,
        PROF_SIM_RECORDER_DESIRED_POS_N7 = 56, PROF_SIM_RECORDER_DESIRED_VEL_N7 = 57, PROF_SIM_RECORDER_DESIRED_ACDC_N7 = 58, PROF_SIM_RECORDER_DESIRED_JERK_N7 = 59,
        PROF_SIM_RECORDER_DESIRED_POS_N8 = 60, PROF_SIM_RECORDER_DESIRED_VEL_N8 = 61, PROF_SIM_RECORDER_DESIRED_ACDC_N8 = 62, PROF_SIM_RECORDER_DESIRED_JERK_N8 = 63,
        PROF_SIM_RECORDER_DESIRED_POS_N9 = 64, PROF_SIM_RECORDER_DESIRED_VEL_N9 = 65, PROF_SIM_RECORDER_DESIRED_ACDC_N9 = 66, PROF_SIM_RECORDER_DESIRED_JERK_N9 = 67,
    }

    /// <summary>Parameters a bulk read can return.</summary>
    public enum NC_PARAM_NAMES_ENUM
    {
        DQIrFeedback = 1,
        DSVnSpeedFeedback = 2,
        NCP_ApplicationActiveCurrent = 3,
        NCP_ApplicationActualPosition = 4,
        NCP_ApplicationActualPositionFactorIndex = 5,
        NCP_ApplicationActualVelocity = 6,
        NCP_ApplicationActualVelocityFactorIndex = 7,
        NCP_ApplicationAnalogIn = 8,
        NCP_ApplicationCommunicationErrorCode = 9,
        NCP_ApplicationDigitalInput = 10,
        NCP_ApplicationDigitalOut = 11,
        NCP_ApplicationDsAcDc = 12,
        NCP_ApplicationDsAcDcFactorIndex = 13,
        NCP_ApplicationDsControlWord = 14,
        NCP_ApplicationDsStatusWord = 15,
        NCP_ApplicationLastEmcyErrorCode = 16,
        NCP_ApplicationMotionStatus = 17,
        NCP_ApplicationOpMode = 18,
        NCP_ApplicationPlcStatus = 19,
        NCP_ApplicationPositionCommand = 20,
        NCP_ApplicationPositionCommandFactorIndex = 21,
        NCP_ApplicationTargetPosition = 22,
        NCP_ApplicationTargetPositionFactorIndex = 23,
        NCP_ApplicationTargetTorque = 24,
        NCP_ApplicationTargetTorqueFactorIndex = 25,
        NCP_ApplicationTargetVelocity = 26,
        NCP_ApplicationTargetVelocityFactorIndex = 27,
        NCP_ApplicationVelocityCommand = 28,
        NCP_ApplicationVelocityCommandFactorIndex = 29,
        NC_INTERNAL_PARAM_ACTIVE_I = 30,
        NC_INTERNAL_PARAM_ACTUAL_POSITION_FEEDBACK = 31,
        NC_INTERNAL_PARAM_ACTUAL_POSITION_FEEDBACK2 = 32,
        NC_INTERNAL_PARAM_ACTUAL_VELOCITY_FEEDBACK = 33,
        NC_INTERNAL_PARAM_ACTUAL_VELOCITY_FEEDBACK2 = 34,
        NC_INTERNAL_PARAM_AS = 35,
        NC_INTERNAL_PARAM_BS = 36,
        NC_INTERNAL_PARAM_CER = 37,
        NC_INTERNAL_PARAM_DIGITAL_INPUTS = 38,
        NC_INTERNAL_PARAM_ER = 39,
        NC_INTERNAL_PARAM_MS = 40,
        NC_INTERNAL_PARAM_PFB = 41,
        NC_INTERNAL_PARAM_VFB = 42,
        NC_PARAM_ACC_DEC = 43,
        NC_PARAM_ACT_POSITION = 44,
        NC_PARAM_ACT_POSITION_RAW = 45,
        NC_PARAM_ACT_TORQUE = 46,
        NC_PARAM_ACT_VELOCITY = 47,
        NC_PARAM_ACT_VELOCITY_RAW = 48,
        NC_PARAM_ANALOG_INPUTS = 49,
        NC_PARAM_AXIS_STATUS = 50,
        NC_PARAM_COMMAND_EXECUTION_STATE = 51,
        NC_PARAM_CONTROL_REGISTER = 52,
        NC_PARAM_DES_POSITION = 53,
        NC_PARAM_DES_VELOCITY = 54,
        NC_PARAM_EXTENDED_STATUS_REGISTER = 55,
        NC_PARAM_INPUTS_SENSE = 56,
        NC_PARAM_OUTPUTS = 57,
        NC_PARAM_STATUS_REGISTER = 58,
        NC_PARAM_TARGET_POSITION = 59,
        NC_PARAM_TARGET_TORQUE = 60,
        NC_PARAM_TARGET_VELOCITY = 61,
        PMDnPositionDemandValue = 62,
        PMDnVelocityDemandValue = 63,
        PPMlActualPosition = 64,
        PPMlActualVelocity = 65,
        PPMnErrorInfo = 66,
        PPMnRegStatusForReporting = 67,
        mcapGp_ActPos = 68,
        mcapGp_ActPos_L = 69,
        mcapGp_ActTorque = 70,
        mcapGp_ActTorque_L = 71,
        mcapGp_ActVel = 72,
        mcapGp_ActVel_L = 73,
        mcapGp_CommError = 74,
        mcapGp_CommandedPos = 75,
        mcapGp_CommandedPos_L = 76,
        mcapGp_LastEmcyErrorCode = 77,
        mcapGp_eActualOpMode = 78,
        mcapGp_faInputs = 79,
        mcapGp_uControlWord = 80,
        mcapGp_uStatusWord = 81,
        mcapGp_uiInputs = 82,
        mcapGp_uiOutputs = 83,
        mcapGp_uiStatusRegister = 84,
        mcapGp_ulAxisStatus = 85,
    }
}
