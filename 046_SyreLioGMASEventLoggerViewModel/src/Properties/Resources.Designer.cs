namespace SyreLio.GMASEventLogger.ViewModel.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if ((resourceMan == null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.GMASEventLogger.ViewModel.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Category of the replies to API calls; the same text as the event logger model's API category.
        /// </summary>
        internal static string API {
            get {
                return ResourceManager.GetString("API", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Question asked before the event history is cleared.
        /// </summary>
        internal static string Clear_Are_you_sure_you_want_to_clear_the_event_history_ {
            get {
                return ResourceManager.GetString("Clear_Are_you_sure_you_want_to_clear_the_event_history_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Name of the one group that holds every colour in the colour dialog.
        /// </summary>
        internal static string CommonGroupName {
            get {
                return ResourceManager.GetString("CommonGroupName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Question asked when logging starts while tracing of controller events to a file is off.
        /// </summary>
        internal static string Enable_Trace_Maestro_Events {
            get {
                return ResourceManager.GetString("Enable_Trace_Maestro_Events", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Category of error events; the same text as the event logger model's Error category.
        /// </summary>
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Banner text while a loaded log file is shown; {0} is the file name.
        /// </summary>
        internal static string FileModeFormat {
            get {
                return ResourceManager.GetString("FileModeFormat", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Category of general events; the same text as the event logger model's General category.
        /// </summary>
        internal static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Category of the events the program raises itself; the same text as the event logger model's Internally_Generated category.
        /// </summary>
        internal static string Internally_Generated {
            get {
                return ResourceManager.GetString("Internally_Generated", resourceCulture);
            }
        }
        
        /// <summary>
        ///   File dialog filter for event log files (*.mev).
        /// </summary>
        internal static string Log_file____mev____mev {
            get {
                return ResourceManager.GetString("Log_file____mev____mev", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Title of the event logger's message panels.
        /// </summary>
        internal static string Maestro_Event_Logger {
            get {
                return ResourceManager.GetString("Maestro_Event_Logger", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Category of motion events; the same text as the event logger model's Motion category.
        /// </summary>
        internal static string Motion {
            get {
                return ResourceManager.GetString("Motion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Category of notification events; the same text as the event logger model's Notification category.
        /// </summary>
        internal static string Notification {
            get {
                return ResourceManager.GetString("Notification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Banner text while live events are shown.
        /// </summary>
        internal static string OnlineModeText {
            get {
                return ResourceManager.GetString("OnlineModeText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Title of the dialog that opens an event log file.
        /// </summary>
        internal static string Open_Log_File {
            get {
                return ResourceManager.GetString("Open_Log_File", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Title of the dialog that saves the event log to a file.
        /// </summary>
        internal static string Save_Log_File {
            get {
                return ResourceManager.GetString("Save_Log_File", resourceCulture);
            }
        }
    }
}
