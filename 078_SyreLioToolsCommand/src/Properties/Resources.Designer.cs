namespace SyreLio.Tools.Command.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.Tools.Command.Properties.Resources", typeof(Resources).Assembly);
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

        public static string AutoSaveCaption
        {
            get { return ResourceManager.GetString("AutoSaveCaption", resourceCulture); }
        }

        public static string AutoSaveQuestion
        {
            get { return ResourceManager.GetString("AutoSaveQuestion", resourceCulture); }
        }

        public static string AxisHoming
        {
            get { return ResourceManager.GetString("AxisHoming", resourceCulture); }
        }

        public static string Coil_Header
        {
            get { return ResourceManager.GetString("Coil_Header", resourceCulture); }
        }

        public static string Coils_Name
        {
            get { return ResourceManager.GetString("Coils_Name", resourceCulture); }
        }

        public static string Coils_TableName
        {
            get { return ResourceManager.GetString("Coils_TableName", resourceCulture); }
        }

        public static string DriveEnable
        {
            get { return ResourceManager.GetString("DriveEnable", resourceCulture); }
        }

        public static string DriveEnableGroup
        {
            get { return ResourceManager.GetString("DriveEnableGroup", resourceCulture); }
        }

        public static string Float_Header
        {
            get { return ResourceManager.GetString("Float_Header", resourceCulture); }
        }

        public static string Float_Name
        {
            get { return ResourceManager.GetString("Float_Name", resourceCulture); }
        }

        public static string Float_TableName
        {
            get { return ResourceManager.GetString("Float_TableName", resourceCulture); }
        }

        public static string Input_Header
        {
            get { return ResourceManager.GetString("Input_Header", resourceCulture); }
        }

        public static string Input_Name
        {
            get { return ResourceManager.GetString("Input_Name", resourceCulture); }
        }

        public static string Input_TableName
        {
            get { return ResourceManager.GetString("Input_TableName", resourceCulture); }
        }

        public static string JoggingLeft
        {
            get { return ResourceManager.GetString("JoggingLeft", resourceCulture); }
        }

        public static string JoggingRight
        {
            get { return ResourceManager.GetString("JoggingRight", resourceCulture); }
        }

        public static string LoadFailed
        {
            get { return ResourceManager.GetString("LoadFailed", resourceCulture); }
        }

        public static string LoadFailedMessage
        {
            get { return ResourceManager.GetString("LoadFailedMessage", resourceCulture); }
        }

        public static string LoadMessage
        {
            get { return ResourceManager.GetString("LoadMessage", resourceCulture); }
        }

        public static string LoadNotification
        {
            get { return ResourceManager.GetString("LoadNotification", resourceCulture); }
        }

        public static string Long_Header
        {
            get { return ResourceManager.GetString("Long_Header", resourceCulture); }
        }

        public static string Long_Name
        {
            get { return ResourceManager.GetString("Long_Name", resourceCulture); }
        }

        public static string Long_TableName
        {
            get { return ResourceManager.GetString("Long_TableName", resourceCulture); }
        }

        public static string MaxNumOfAxesError
        {
            get { return ResourceManager.GetString("MaxNumOfAxesError", resourceCulture); }
        }

        public static string McfFiles
        {
            get { return ResourceManager.GetString("McfFiles", resourceCulture); }
        }

        public static string ModbusFileFilter
        {
            get { return ResourceManager.GetString("ModbusFileFilter", resourceCulture); }
        }

        public static string ModeSet
        {
            get { return ResourceManager.GetString("ModeSet", resourceCulture); }
        }

        public static string MoveAbsolute
        {
            get { return ResourceManager.GetString("MoveAbsolute", resourceCulture); }
        }

        public static string MoveAbsoluteError
        {
            get { return ResourceManager.GetString("MoveAbsoluteError", resourceCulture); }
        }

        public static string MoveAbsoluteGroup
        {
            get { return ResourceManager.GetString("MoveAbsoluteGroup", resourceCulture); }
        }

        public static string MoveAbsoluteRelative
        {
            get { return ResourceManager.GetString("MoveAbsoluteRelative", resourceCulture); }
        }

        public static string MoveAbsoluteRelativeRight
        {
            get { return ResourceManager.GetString("MoveAbsoluteRelativeRight", resourceCulture); }
        }

        public static string MoveRelativeLeft
        {
            get { return ResourceManager.GetString("MoveRelativeLeft", resourceCulture); }
        }

        public static string MoveRelativeRight
        {
            get { return ResourceManager.GetString("MoveRelativeRight", resourceCulture); }
        }

        public static string MoveTorque
        {
            get { return ResourceManager.GetString("MoveTorque", resourceCulture); }
        }

        public static string None
        {
            get { return ResourceManager.GetString("None", resourceCulture); }
        }

        public static string ParameterFailedError
        {
            get { return ResourceManager.GetString("ParameterFailedError", resourceCulture); }
        }

        public static string Register_Header
        {
            get { return ResourceManager.GetString("Register_Header", resourceCulture); }
        }

        public static string Register_Name
        {
            get { return ResourceManager.GetString("Register_Name", resourceCulture); }
        }

        public static string Register_TableName
        {
            get { return ResourceManager.GetString("Register_TableName", resourceCulture); }
        }

        public static string Reset
        {
            get { return ResourceManager.GetString("Reset", resourceCulture); }
        }

        public static string SaveFailed
        {
            get { return ResourceManager.GetString("SaveFailed", resourceCulture); }
        }

        public static string SaveFailedMessage
        {
            get { return ResourceManager.GetString("SaveFailedMessage", resourceCulture); }
        }

        public static string Stop
        {
            get { return ResourceManager.GetString("Stop", resourceCulture); }
        }

        public static string StopJoggingRight
        {
            get { return ResourceManager.GetString("StopJoggingRight", resourceCulture); }
        }

        public static string StopRepetitive
        {
            get { return ResourceManager.GetString("StopRepetitive", resourceCulture); }
        }

        public static string UpdateFailedError
        {
            get { return ResourceManager.GetString("UpdateFailedError", resourceCulture); }
        }

        public static string UpdateFailedHeader
        {
            get { return ResourceManager.GetString("UpdateFailedHeader", resourceCulture); }
        }

        public static string UpdateFailedHedaders
        {
            get { return ResourceManager.GetString("UpdateFailedHedaders", resourceCulture); }
        }

        public static string ZeroPosition
        {
            get { return ResourceManager.GetString("ZeroPosition", resourceCulture); }
        }

        public static string ZeroPositionInCommand
        {
            get { return ResourceManager.GetString("ZeroPositionInCommand", resourceCulture); }
        }
    }
}
