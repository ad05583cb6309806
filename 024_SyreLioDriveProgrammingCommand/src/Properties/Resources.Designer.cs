namespace SyreLio.DriveProgramming.Command.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.DriveProgramming.Command.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string AddProgramToProject
        {
            get { return ResourceManager.GetString("AddProgramToProject", resourceCulture); }
        }

        internal static string Attach_Project_to_Target
        {
            get { return ResourceManager.GetString("Attach_Project_to_Target", resourceCulture); }
        }

        internal static string BreakpointOverLimit
        {
            get { return ResourceManager.GetString("BreakpointOverLimit", resourceCulture); }
        }

        internal static string BreakpointOverLimitMsg
        {
            get { return ResourceManager.GetString("BreakpointOverLimitMsg", resourceCulture); }
        }

        internal static string BuildMustTurnOffMotorQuestion
        {
            get { return ResourceManager.GetString("BuildMustTurnOffMotorQuestion", resourceCulture); }
        }

        internal static string BuildProject
        {
            get { return ResourceManager.GetString("BuildProject", resourceCulture); }
        }

        internal static string DebuggerCurrentlyRunning
        {
            get { return ResourceManager.GetString("DebuggerCurrentlyRunning", resourceCulture); }
        }

        internal static string DebuggerCurrentlyRunningQuestion
        {
            get { return ResourceManager.GetString("DebuggerCurrentlyRunningQuestion", resourceCulture); }
        }

        internal static string GallerexDriveProgramFileFilter
        {
            get { return ResourceManager.GetString("GallerexDriveProgramFileFilter", resourceCulture); }
        }

        internal static string New_Drive_Program
        {
            get { return ResourceManager.GetString("New_Drive_Program", resourceCulture); }
        }

        internal static string NoGlobalVariables
        {
            get { return ResourceManager.GetString("NoGlobalVariables", resourceCulture); }
        }

        internal static string NoValidCompilation
        {
            get { return ResourceManager.GetString("NoValidCompilation", resourceCulture); }
        }

        internal static string Open_Drive_Program
        {
            get { return ResourceManager.GetString("Open_Drive_Program", resourceCulture); }
        }

        internal static string PleaseStopAndTryAgain
        {
            get { return ResourceManager.GetString("PleaseStopAndTryAgain", resourceCulture); }
        }

        internal static string ProgramClearedSuccessfuly
        {
            get { return ResourceManager.GetString("ProgramClearedSuccessfuly", resourceCulture); }
        }

        internal static string ProjectAlreadyContainesProgramQuestion
        {
            get { return ResourceManager.GetString("ProjectAlreadyContainesProgramQuestion", resourceCulture); }
        }

        internal static string Project_Replace_Question
        {
            get { return ResourceManager.GetString("Project_Replace_Question", resourceCulture); }
        }

        internal static string RecordVariablesMapping
        {
            get { return ResourceManager.GetString("RecordVariablesMapping", resourceCulture); }
        }

        internal static string ReplaceProjectQuestion
        {
            get { return ResourceManager.GetString("ReplaceProjectQuestion", resourceCulture); }
        }

        internal static string UnableToDisableMotor
        {
            get { return ResourceManager.GetString("UnableToDisableMotor", resourceCulture); }
        }
    }
}
