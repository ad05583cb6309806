namespace SyreLio.Ribbons.ViewModel.Properties
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class SettingsDialogResources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal SettingsDialogResources()
        {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.Ribbons.ViewModel.Properties.SettingsDialogResources", typeof(SettingsDialogResources).Assembly);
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

        public static string CommonParametersGroupName
        {
            get { return ResourceManager.GetString("CommonParametersGroupName", resourceCulture); }
        }

        public static string FBD_EditorParametersGroupName
        {
            get { return ResourceManager.GetString("FBD_EditorParametersGroupName", resourceCulture); }
        }

        public static string InvalidPathMessage
        {
            get { return ResourceManager.GetString("InvalidPathMessage", resourceCulture); }
        }

        public static string InvalidPrefix
        {
            get { return ResourceManager.GetString("InvalidPrefix", resourceCulture); }
        }

        public static string InvalidSettingsDataTitle
        {
            get { return ResourceManager.GetString("InvalidSettingsDataTitle", resourceCulture); }
        }

        public static string LD_EditorParametersGroupName
        {
            get { return ResourceManager.GetString("LD_EditorParametersGroupName", resourceCulture); }
        }

        public static string LogFilesMevFilter
        {
            get { return ResourceManager.GetString("LogFilesMevFilter", resourceCulture); }
        }

        public static string ObjectLocationSettingsDriveProgramLanguageDefinitionOpenFileDialogTiltle
        {
            get { return ResourceManager.GetString("ObjectLocationSettingsDriveProgramLanguageDefinitionOpenFileDialogTiltle", resourceCulture); }
        }

        public static string OpenPersonalityTitle
        {
            get { return ResourceManager.GetString("OpenPersonalityTitle", resourceCulture); }
        }

        public static string PersonalityFilesXmlFilter
        {
            get { return ResourceManager.GetString("PersonalityFilesXmlFilter", resourceCulture); }
        }

        public static string Prefix
        {
            get { return ResourceManager.GetString("Prefix", resourceCulture); }
        }

        public static string SelectUserFilePath
        {
            get { return ResourceManager.GetString("SelectUserFilePath", resourceCulture); }
        }

        public static string SFC_EditorParametersGroupName
        {
            get { return ResourceManager.GetString("SFC_EditorParametersGroupName", resourceCulture); }
        }

        public static string ST_IL_EditorParametersGroupName
        {
            get { return ResourceManager.GetString("ST_IL_EditorParametersGroupName", resourceCulture); }
        }

        public static string TraceFileTitle
        {
            get { return ResourceManager.GetString("TraceFileTitle", resourceCulture); }
        }

        public static string XMLFileFilter
        {
            get { return ResourceManager.GetString("XMLFileFilter", resourceCulture); }
        }
    }
}
