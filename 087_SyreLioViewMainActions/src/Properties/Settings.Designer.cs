// The class stands in SyreLio.View.Main.Actions, not in .Properties: inside this namespace the
// callers' "Settings.Default" would otherwise find the namespace SyreLio.Settings first.
namespace SyreLio.View.Main.Actions {
    
    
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
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SyreLio\\Application Studio\\System\\SettingsModel.xml")]
        public string SettingsFilePathInLocalApplicationDataFolder {
            get {
                return ((string)(this["SettingsFilePathInLocalApplicationDataFolder"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SyreLio\\Application Studio\\System\\Activities.xml")]
        public string ActivitiesPathInLocalApplicationDataFolder {
            get {
                return ((string)(this["ActivitiesPathInLocalApplicationDataFolder"]));
            }
        }
        
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool GetSettingsModelFromDefault {
            get {
                return ((bool)(this["GetSettingsModelFromDefault"]));
            }
        }
    }
}
