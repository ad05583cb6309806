namespace SyreLio.Target.Model.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "11.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("GmasPersonality_")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string GMASPersonalityFileInitilized {
            get {
                return ((string)(this["GMASPersonalityFileInitilized"]));
            }
            set {
                this["GMASPersonalityFileInitilized"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SimplIQ")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DriveSimplIQPrefix {
            get {
                return ((string)(this["DriveSimplIQPrefix"]));
            }
            set {
                this["DriveSimplIQPrefix"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Gold")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DriveGoldPrefix {
            get {
                return ((string)(this["DriveGoldPrefix"]));
            }
            set {
                this["DriveGoldPrefix"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefaultGmasPersonality")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string GMASDefaultPersonalityFileName {
            get {
                return ((string)(this["GMASDefaultPersonalityFileName"]));
            }
            set {
                this["GMASDefaultPersonalityFileName"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefaultSimplIQPersonality")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DriveSimplIQDefaultPersonalityFile {
            get {
                return ((string)(this["DriveSimplIQDefaultPersonalityFile"]));
            }
            set {
                this["DriveSimplIQDefaultPersonalityFile"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefaultGoldPersonality")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DriveGoldDefaultPersonalityFile {
            get {
                return ((string)(this["DriveGoldDefaultPersonalityFile"]));
            }
            set {
                this["DriveGoldDefaultPersonalityFile"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefaultTitanPersonality")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string DriveTitanDefaultPersonalityFile {
            get {
                return ((string)(this["DriveTitanDefaultPersonalityFile"]));
            }
            set {
                this["DriveTitanDefaultPersonalityFile"] = value;
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("DefaultPmasPersonality")]
        [global::System.Configuration.UserScopedSettingAttribute()]
        public string PMASDefaultPersonalityFileName {
            get {
                return ((string)(this["PMASDefaultPersonalityFileName"]));
            }
            set {
                this["PMASDefaultPersonalityFileName"] = value;
            }
        }
    }
}
