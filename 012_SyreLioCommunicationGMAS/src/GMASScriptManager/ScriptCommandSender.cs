namespace SyreLio.Communication.GMAS.GMASScriptManager
{
    using Core.PropertyGrid.PropertyGridModels;
    using Base.ScriptManager;
    using GMAS.MMCLibWrap;

    using HomingMode = GMAS.MMCLibWrap.HomingMode;
    using ObjectUpdateType = GMAS.MMCLibWrap.ObjectUpdateType;

    /// <summary>
    /// ScriptCommandSender class
    /// </summary>
    public partial class ScriptCommandSender
    {
        /// <summary>
        /// SCRIPT_EXCEPTION_PARAMETER_IS_NULL constant
        /// </summary>
        private const string SCRIPT_EXCEPTION_PARAMETER_IS_NULL = "CommandParameterIsNull";

        /// <summary>
        /// SCRIPT_EXCEPTION_AXIS_IS_NULL constant
        /// </summary>
        private const string SCRIPT_EXCEPTION_AXIS_IS_NULL = "CommandAxisIsNull";

        /// <summary>
        /// SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL
        /// </summary>
        private const string SCRIPT_EXCEPTION_PATH_TO_TABLE_FILE_IS_NULL = "PathToTableFileIsNull";

        /// <summary>
        /// SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL
        /// </summary>
        private const string SCRIPT_EXCEPTION_MEM_HANDLE_IS_NULL = "MemHandleIsNull";

        /// <summary>
        /// SCRIPT_EXCEPTION_PATH_TO_SPLINE_IS_NULL
        /// </summary>
        private const string SCRIPT_EXCEPTION_PATH_TO_SPLINE_IS_NULL = "PathToSplineFileIsNull";

        /// <summary>
        /// _maestroComm instance of IGMASCommunication
        /// </summary>
        private IGMASCommunication _maestroComm = null;
    }
}
