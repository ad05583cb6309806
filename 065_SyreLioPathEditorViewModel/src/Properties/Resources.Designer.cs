namespace SyreLio.PathEditor.ViewModel.Properties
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
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.PathEditor.ViewModel.Properties.Resources", typeof(Resources).Assembly);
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

        public static string FileHadBeenModifiedOutsideEASWarningText
        {
            get { return ResourceManager.GetString("FileHadBeenModifiedOutsideEASWarningText", resourceCulture); }
        }

        public static string LoadingText
        {
            get { return ResourceManager.GetString("LoadingText", resourceCulture); }
        }

        public static string NAText
        {
            get { return ResourceManager.GetString("NAText", resourceCulture); }
        }

        public static string PathSimulationModel_Save_
        {
            get { return ResourceManager.GetString("PathSimulationModel_Save_", resourceCulture); }
        }

        public static string PathSimulationSettingsDialogFilter
        {
            get { return ResourceManager.GetString("PathSimulationSettingsDialogFilter", resourceCulture); }
        }

        public static string PathSimulationSettingsDialogTitle
        {
            get { return ResourceManager.GetString("PathSimulationSettingsDialogTitle", resourceCulture); }
        }

        public static string ReloadFileWarningTitle
        {
            get { return ResourceManager.GetString("ReloadFileWarningTitle", resourceCulture); }
        }

        public static string ReloadingFileWillDiscardTheChangesWarningText
        {
            get { return ResourceManager.GetString("ReloadingFileWillDiscardTheChangesWarningText", resourceCulture); }
        }

        public static string ScriptNotSavedMessage
        {
            get { return ResourceManager.GetString("ScriptNotSavedMessage", resourceCulture); }
        }

        public static string ScriptNotSavedTitle
        {
            get { return ResourceManager.GetString("ScriptNotSavedTitle", resourceCulture); }
        }

        public static string ScriptsNotSavedMessage
        {
            get { return ResourceManager.GetString("ScriptsNotSavedMessage", resourceCulture); }
        }

        public static string SimulationFailedDetails
        {
            get { return ResourceManager.GetString("SimulationFailedDetails", resourceCulture); }
        }

        public static string SimulationFailedError
        {
            get { return ResourceManager.GetString("SimulationFailedError", resourceCulture); }
        }

        public static string SimulationFailedInCommandDetails
        {
            get { return ResourceManager.GetString("SimulationFailedInCommandDetails", resourceCulture); }
        }
    }
}
