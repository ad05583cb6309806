namespace SyreLio.Tools.Action.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.Tools.Action.Properties.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        public static string ACCELERATION_UNIT_MAMPERE_LABEL
        {
            get { return ResourceManager.GetString("ACCELERATION_UNIT_MAMPERE_LABEL", resourceCulture); }
        }

        public static string AnyType
        {
            get { return ResourceManager.GetString("AnyType", resourceCulture); }
        }

        public static string Coil_Header
        {
            get { return ResourceManager.GetString("Coil_Header", resourceCulture); }
        }

        public static string Conflicts
        {
            get { return ResourceManager.GetString("Conflicts", resourceCulture); }
        }

        public static string ConnectionError
        {
            get { return ResourceManager.GetString("ConnectionError", resourceCulture); }
        }

        public static string ConnectionErrors
        {
            get { return ResourceManager.GetString("ConnectionErrors", resourceCulture); }
        }

        public static string DataLoadOnMessage
        {
            get { return ResourceManager.GetString("DataLoadOnMessage", resourceCulture); }
        }

        public static string DeviceType_DriveGold
        {
            get { return ResourceManager.GetString("DeviceType_DriveGold", resourceCulture); }
        }

        public static string DeviceType_DriveSimplIQ
        {
            get { return ResourceManager.GetString("DeviceType_DriveSimplIQ", resourceCulture); }
        }

        public static string DeviceType_GMAS
        {
            get { return ResourceManager.GetString("DeviceType_GMAS", resourceCulture); }
        }

        public static string DisableSineSweep
        {
            get { return ResourceManager.GetString("DisableSineSweep", resourceCulture); }
        }

        public static string ERR_CURRENT_SINGLE_AXIS_TOOL_MODEL_NOT_DEFINED
        {
            get { return ResourceManager.GetString("ERR_CURRENT_SINGLE_AXIS_TOOL_MODEL_NOT_DEFINED", resourceCulture); }
        }

        public static string ERR_DRIVE_COMMAND_FAILED
        {
            get { return ResourceManager.GetString("ERR_DRIVE_COMMAND_FAILED", resourceCulture); }
        }

        public static string ERR_NO_TARGET
        {
            get { return ResourceManager.GetString("ERR_NO_TARGET", resourceCulture); }
        }

        public static string ERR_SELECTED_SINGLE_AXIS_TARGET_MODEL_NOT_DEFINED
        {
            get { return ResourceManager.GetString("ERR_SELECTED_SINGLE_AXIS_TARGET_MODEL_NOT_DEFINED", resourceCulture); }
        }

        public static string ERR_SINE_TESTER_NOT_DEFINED
        {
            get { return ResourceManager.GetString("ERR_SINE_TESTER_NOT_DEFINED", resourceCulture); }
        }

        public static string ERR_TARGET_OFFLINE
        {
            get { return ResourceManager.GetString("ERR_TARGET_OFFLINE", resourceCulture); }
        }

        public static string ERR_TORQUE_COMMAND_NOT_SPECIFIED
        {
            get { return ResourceManager.GetString("ERR_TORQUE_COMMAND_NOT_SPECIFIED", resourceCulture); }
        }

        public static string EditFailed
        {
            get { return ResourceManager.GetString("EditFailed", resourceCulture); }
        }

        public static string EditFailedMessage
        {
            get { return ResourceManager.GetString("EditFailedMessage", resourceCulture); }
        }

        public static string EmptyCommandsError
        {
            get { return ResourceManager.GetString("EmptyCommandsError", resourceCulture); }
        }

        public static string EmptyCommandsError1
        {
            get { return ResourceManager.GetString("EmptyCommandsError1", resourceCulture); }
        }

        public static string EmptySelectedCommands
        {
            get { return ResourceManager.GetString("EmptySelectedCommands", resourceCulture); }
        }

        public static string ErrorEchoString
        {
            get { return ResourceManager.GetString("ErrorEchoString", resourceCulture); }
        }

        public static string FileDoesntExists
        {
            get { return ResourceManager.GetString("FileDoesntExists", resourceCulture); }
        }

        public static string FileDoesntExistsHeader
        {
            get { return ResourceManager.GetString("FileDoesntExistsHeader", resourceCulture); }
        }

        public static string FileFilter
        {
            get { return ResourceManager.GetString("FileFilter", resourceCulture); }
        }

        public static string FileParametersFilter
        {
            get { return ResourceManager.GetString("FileParametersFilter", resourceCulture); }
        }

        public static string FileVersion
        {
            get { return ResourceManager.GetString("FileVersion", resourceCulture); }
        }

        public static string Float_Header
        {
            get { return ResourceManager.GetString("Float_Header", resourceCulture); }
        }

        public static string ForbiddenCommandMessage
        {
            get { return ResourceManager.GetString("ForbiddenCommandMessage", resourceCulture); }
        }

        public static string GetDataFailed
        {
            get { return ResourceManager.GetString("GetDataFailed", resourceCulture); }
        }

        public static string Global
        {
            get { return ResourceManager.GetString("Global", resourceCulture); }
        }

        public static string GmasFileFilter
        {
            get { return ResourceManager.GetString("GmasFileFilter", resourceCulture); }
        }

        public static string GmasHeader
        {
            get { return ResourceManager.GetString("GmasHeader", resourceCulture); }
        }

        public static string GoldHeader
        {
            get { return ResourceManager.GetString("GoldHeader", resourceCulture); }
        }

        public static string IllegalCommand
        {
            get { return ResourceManager.GetString("IllegalCommand", resourceCulture); }
        }

        public static string IllegalNumOfAxes
        {
            get { return ResourceManager.GetString("IllegalNumOfAxes", resourceCulture); }
        }

        public static string Info
        {
            get { return ResourceManager.GetString("Info", resourceCulture); }
        }

        public static string Input_Header
        {
            get { return ResourceManager.GetString("Input_Header", resourceCulture); }
        }

        public static string InvalidFile
        {
            get { return ResourceManager.GetString("InvalidFile", resourceCulture); }
        }

        public static string InvalidFileFormat
        {
            get { return ResourceManager.GetString("InvalidFileFormat", resourceCulture); }
        }

        public static string InvalidFileFormatHeader
        {
            get { return ResourceManager.GetString("InvalidFileFormatHeader", resourceCulture); }
        }

        public static string LoadFailed
        {
            get { return ResourceManager.GetString("LoadFailed", resourceCulture); }
        }

        public static string LoadFailedDetails
        {
            get { return ResourceManager.GetString("LoadFailedDetails", resourceCulture); }
        }

        public static string LoadFailedHeader
        {
            get { return ResourceManager.GetString("LoadFailedHeader", resourceCulture); }
        }

        public static string LoadMessage
        {
            get { return ResourceManager.GetString("LoadMessage", resourceCulture); }
        }

        public static string LoadNotification
        {
            get { return ResourceManager.GetString("LoadNotification", resourceCulture); }
        }

        public static string LoadParameterFailed
        {
            get { return ResourceManager.GetString("LoadParameterFailed", resourceCulture); }
        }

        public static string LoadedCanceled
        {
            get { return ResourceManager.GetString("LoadedCanceled", resourceCulture); }
        }

        public static string LoadedCompleted
        {
            get { return ResourceManager.GetString("LoadedCompleted", resourceCulture); }
        }

        public static string Long_Header
        {
            get { return ResourceManager.GetString("Long_Header", resourceCulture); }
        }

        public static string MoveAbsolute
        {
            get { return ResourceManager.GetString("MoveAbsolute", resourceCulture); }
        }

        public static string MulipleAxesFilter
        {
            get { return ResourceManager.GetString("MulipleAxesFilter", resourceCulture); }
        }

        public static string MultiAxesFilter
        {
            get { return ResourceManager.GetString("MultiAxesFilter", resourceCulture); }
        }

        public static string MultipleGmasAxesFilter
        {
            get { return ResourceManager.GetString("MultipleGmasAxesFilter", resourceCulture); }
        }

        public static string MultipleGmasAxesFilterSave
        {
            get { return ResourceManager.GetString("MultipleGmasAxesFilterSave", resourceCulture); }
        }

        public static string NoConnection
        {
            get { return ResourceManager.GetString("NoConnection", resourceCulture); }
        }

        public static string NoFileToSaveHeader
        {
            get { return ResourceManager.GetString("NoFileToSaveHeader", resourceCulture); }
        }

        public static string NoFileToSaveMessage
        {
            get { return ResourceManager.GetString("NoFileToSaveMessage", resourceCulture); }
        }

        public static string NoSelectedGmas
        {
            get { return ResourceManager.GetString("NoSelectedGmas", resourceCulture); }
        }

        public static string NoTargetSelected
        {
            get { return ResourceManager.GetString("NoTargetSelected", resourceCulture); }
        }

        public static string NoTargetSelected1
        {
            get { return ResourceManager.GetString("NoTargetSelected1", resourceCulture); }
        }

        public static string None
        {
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        public static string OperationCompletedCaption
        {
            get { return ResourceManager.GetString("OperationCompletedCaption", resourceCulture); }
        }

        public static string OperationCompletedMessage
        {
            get { return ResourceManager.GetString("OperationCompletedMessage", resourceCulture); }
        }

        public static string OverrideData
        {
            get { return ResourceManager.GetString("OverrideData", resourceCulture); }
        }

        public static string OvverideDataMessage
        {
            get { return ResourceManager.GetString("OvverideDataMessage", resourceCulture); }
        }

        public static string PARAM_ACCELERATION_CURRENT_FEED_FORWARD_LABLE
        {
            get { return ResourceManager.GetString("PARAM_ACCELERATION_CURRENT_FEED_FORWARD_LABLE", resourceCulture); }
        }

        public static string PARAM_DETECTION_TIME_LIMIT_LABLE
        {
            get { return ResourceManager.GetString("PARAM_DETECTION_TIME_LIMIT_LABLE", resourceCulture); }
        }

        public static string PARAM_DETECTION_VELOCITY_LIMIT_LABLE
        {
            get { return ResourceManager.GetString("PARAM_DETECTION_VELOCITY_LIMIT_LABLE", resourceCulture); }
        }

        public static string PARAM_DISTANCE_LIMIT_LABLE
        {
            get { return ResourceManager.GetString("PARAM_DISTANCE_LIMIT_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_ACCELERATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_ACCELERATION_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_ACCELERATION_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_ACCELERATION_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_BUFFEREDMODE_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_BUFFEREDMODE_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_BUFFEREDMODE_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_BUFFEREDMODE_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_COORDSYSTEM_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_COORDSYSTEM_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_COORDSYSTEM_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_COORDSYSTEM_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_DECELRATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_DECELRATION_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_DECELRATION_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_DECELRATION_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_DISTANCE_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_DISTANCE_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_DISTANCE_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_DISTANCE_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_EXECUTE_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_EXECUTE_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_EXECUTE_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_EXECUTE_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_JERK_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_JERK_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_JERK_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_JERK_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_POSITION1_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_POSITION1_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_POSITION2_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_POSITION2_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_POSITION_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_POSITION_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_PROFILER_MODE_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_PROFILER_MODE_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_PROFILER_MODE_LABEL
        {
            get { return ResourceManager.GetString("PARAM_GROUP_PROFILER_MODE_LABEL", resourceCulture); }
        }

        public static string PARAM_GROUP_STOP_DECELRATION_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_STOP_DECELRATION_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_SUPERIMPOSED_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_SUPERIMPOSED_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_SUPERIMPOSED_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_SUPERIMPOSED_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_TRANSITIONMODE_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_TRANSITIONMODE_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_TRANSITIONMODE_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_TRANSITIONMODE_LABLE", resourceCulture); }
        }

        public static string PARAM_GROUP_VELOCITY_DESC
        {
            get { return ResourceManager.GetString("PARAM_GROUP_VELOCITY_DESC", resourceCulture); }
        }

        public static string PARAM_GROUP_VELOCITY_LABLE
        {
            get { return ResourceManager.GetString("PARAM_GROUP_VELOCITY_LABLE", resourceCulture); }
        }

        public static string PARAM_HIGH_SPEED_LABLE
        {
            get { return ResourceManager.GetString("PARAM_HIGH_SPEED_LABLE", resourceCulture); }
        }

        public static string PARAM_HOLDING_TORQUE_IN_STAND_STILL_LABLE
        {
            get { return ResourceManager.GetString("PARAM_HOLDING_TORQUE_IN_STAND_STILL_LABLE", resourceCulture); }
        }

        public static string PARAM_HOMING_ACCELERATION_LABLE
        {
            get { return ResourceManager.GetString("PARAM_HOMING_ACCELERATION_LABLE", resourceCulture); }
        }

        public static string PARAM_HOMING_OFSET_LABLE
        {
            get { return ResourceManager.GetString("PARAM_HOMING_OFSET_LABLE", resourceCulture); }
        }

        public static string PARAM_LOW_SPEED_LABLE
        {
            get { return ResourceManager.GetString("PARAM_LOW_SPEED_LABLE", resourceCulture); }
        }

        public static string PARAM_PROFILE_ABSOLUTE_POSITION1_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_ABSOLUTE_POSITION1_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_ABSOLUTE_POSITION1_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_ABSOLUTE_POSITION1_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_ABSOLUTE_POSITION2_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_ABSOLUTE_POSITION2_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_ABSOLUTE_POSITION2_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_ABSOLUTE_POSITION2_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_ACCELERATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_ACCELERATION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_ACCELERATION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_ACCELERATION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_DECELERATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_DECELERATION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_DECELERATION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_DECELERATION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_DWELL_TIME_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_DWELL_TIME_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_DWELL_TIME_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_DWELL_TIME_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_1_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_ABSOLUTE_POSITION_2_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_ACCELERATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_ACCELERATION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_ACCELERATION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_ACCELERATION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_BUFFERED_MODE_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_BUFFERED_MODE_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_BUFFERED_MODE_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_BUFFERED_MODE_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DECELERATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DECELERATION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DECELERATION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DECELERATION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DETECTION_TIME_LIMIT_LABLE
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DETECTION_TIME_LIMIT_LABLE", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DETECTION_VELOCITY_LIMIT_LABLE
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DETECTION_VELOCITY_LIMIT_LABLE", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DIRECTION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DIRECTION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DIRECTION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DIRECTION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DISTANCE_LIMIT_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DISTANCE_LIMIT_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DISTANCE_LIMIT_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DISTANCE_LIMIT_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DWELL_TIME_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DWELL_TIME_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_DWELL_TIME_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_DWELL_TIME_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_HIGH_SPEED_LABLE
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_HIGH_SPEED_LABLE", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_HOME_POSITION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_HOME_POSITION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_HOME_POSITION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_HOME_POSITION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_HOMING_METHOD_DESCRIPTION
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_HOMING_METHOD_DESCRIPTION", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_HOMING_METHOD_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_HOMING_METHOD_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_JERK_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_JERK_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_JERK_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_JERK_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_LOW_SPEED_LABLE
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_LOW_SPEED_LABLE", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_NOT_AVAILABLE_WHEN_DISCONNECTED
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_NOT_AVAILABLE_WHEN_DISCONNECTED", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_PROFILER_MODE_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_PROFILER_MODE_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_PROFILER_MODE_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_PROFILER_MODE_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_RELATIVE_POSITION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_RELATIVE_POSITION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_RELATIVE_POSITION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_RELATIVE_POSITION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_STOP_DECELERATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_STOP_DECELERATION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_STOP_DECELERATION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_STOP_DECELERATION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TIME_LIMIT_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TIME_LIMIT_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TIME_LIMIT_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TIME_LIMIT_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_ACCELERATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_ACCELERATION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_ACCELERATION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_ACCELERATION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_COMMAND1_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_COMMAND1_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_COMMAND2_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_COMMAND2_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_COMMAND3_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_COMMAND3_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_COMMAND_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_COMMAND_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_LIMIT_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_LIMIT_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_LIMIT_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_LIMIT_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_VELOCITY_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_VELOCITY_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_TORQUE_VELOCITY_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_TORQUE_VELOCITY_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_VELOCITY_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_VELOCITY_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_GMAS_VELOCITY_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_GMAS_VELOCITY_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_RELATIVE_POSITION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_RELATIVE_POSITION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_RELATIVE_POSITION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_RELATIVE_POSITION_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_SMOOTH_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_SMOOTH_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_SMOOTH_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_SMOOTH_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_SPEED_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_SPEED_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_SPEED_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_SPEED_LABEL", resourceCulture); }
        }

        public static string PARAM_PROFILE_STOP_DECELERATION_DESC
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_STOP_DECELERATION_DESC", resourceCulture); }
        }

        public static string PARAM_PROFILE_STOP_DECELERATION_LABEL
        {
            get { return ResourceManager.GetString("PARAM_PROFILE_STOP_DECELERATION_LABEL", resourceCulture); }
        }

        public static string PARAM_TORQUE_WHILE_ACCELERATING_LABLE
        {
            get { return ResourceManager.GetString("PARAM_TORQUE_WHILE_ACCELERATING_LABLE", resourceCulture); }
        }

        public static string PARAM_TORQUE_WHILE_IN_CONSTANT_SPEED_LABLE
        {
            get { return ResourceManager.GetString("PARAM_TORQUE_WHILE_IN_CONSTANT_SPEED_LABLE", resourceCulture); }
        }

        public static string PARAM_VELOCITY_CURRENT_FEED_FORWARD_LABLE
        {
            get { return ResourceManager.GetString("PARAM_VELOCITY_CURRENT_FEED_FORWARD_LABLE", resourceCulture); }
        }

        public static string ParametersAllTypeFilter
        {
            get { return ResourceManager.GetString("ParametersAllTypeFilter", resourceCulture); }
        }

        public static string ParametersExplorerMode_File
        {
            get { return ResourceManager.GetString("ParametersExplorerMode_File", resourceCulture); }
        }

        public static string ParametersFileFilter
        {
            get { return ResourceManager.GetString("ParametersFileFilter", resourceCulture); }
        }

        public static string ParametersFilterFormat
        {
            get { return ResourceManager.GetString("ParametersFilterFormat", resourceCulture); }
        }

        public static string Personality_Version
        {
            get { return ResourceManager.GetString("Personality_Version", resourceCulture); }
        }

        public static string PlatDriveHeader
        {
            get { return ResourceManager.GetString("PlatDriveHeader", resourceCulture); }
        }

        public static string RecordAndAllFilter
        {
            get { return ResourceManager.GetString("RecordAndAllFilter", resourceCulture); }
        }

        public static string RecordAndTextFilter
        {
            get { return ResourceManager.GetString("RecordAndTextFilter", resourceCulture); }
        }

        public static string RecordFileFilter
        {
            get { return ResourceManager.GetString("RecordFileFilter", resourceCulture); }
        }

        public static string Register_Header
        {
            get { return ResourceManager.GetString("Register_Header", resourceCulture); }
        }

        public static string ScriptFilesFilter
        {
            get { return ResourceManager.GetString("ScriptFilesFilter", resourceCulture); }
        }

        public static string ScriptMonitorFilesFilter
        {
            get { return ResourceManager.GetString("ScriptMonitorFilesFilter", resourceCulture); }
        }

        public static string ScriptMonitorFilter
        {
            get { return ResourceManager.GetString("ScriptMonitorFilter", resourceCulture); }
        }

        public static string SimpliqFilter
        {
            get { return ResourceManager.GetString("SimpliqFilter", resourceCulture); }
        }

        public static string SimpliqHeader
        {
            get { return ResourceManager.GetString("SimpliqHeader", resourceCulture); }
        }

        public static string TargetIllegal
        {
            get { return ResourceManager.GetString("TargetIllegal", resourceCulture); }
        }

        public static string UNIT_AMPERE_LABEL
        {
            get { return ResourceManager.GetString("UNIT_AMPERE_LABEL", resourceCulture); }
        }

        public static string UNIT_MAMPERE_LABEL
        {
            get { return ResourceManager.GetString("UNIT_MAMPERE_LABEL", resourceCulture); }
        }

        public static string UNIT_MESC_LABEL
        {
            get { return ResourceManager.GetString("UNIT_MESC_LABEL", resourceCulture); }
        }

        public static string Unknown
        {
            get { return ResourceManager.GetString("Unknown", resourceCulture); }
        }

        public static string UnknownVersion
        {
            get { return ResourceManager.GetString("UnknownVersion", resourceCulture); }
        }

        public static string VELOCITY_UNIT_MAMPERE_LABEL
        {
            get { return ResourceManager.GetString("VELOCITY_UNIT_MAMPERE_LABEL", resourceCulture); }
        }

        public static string WarningHeader
        {
            get { return ResourceManager.GetString("WarningHeader", resourceCulture); }
        }
    }
}
