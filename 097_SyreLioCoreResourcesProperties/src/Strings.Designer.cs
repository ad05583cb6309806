namespace SyreLio.Core.Resources {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc. The Prop_DB_ values
    ///   are the names of the sensor properties that the feedback handlers match.
    /// </summary>
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Strings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Strings() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyreLio.Core.Resources.Strings", typeof(Strings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Prop_DB_ClockFrequency {
            get {
                return ResourceManager.GetString("Prop_DB_ClockFrequency", resourceCulture);
            }
        }
        
        public static string Prop_DB_CommunicationTime {
            get {
                return ResourceManager.GetString("Prop_DB_CommunicationTime", resourceCulture);
            }
        }
        
        public static string Prop_DB_DataPolling {
            get {
                return ResourceManager.GetString("Prop_DB_DataPolling", resourceCulture);
            }
        }
        
        public static string Prop_DB_DriveVersion {
            get {
                return ResourceManager.GetString("Prop_DB_DriveVersion", resourceCulture);
            }
        }
        
        public static string Prop_DB_ErrorBitLogic {
            get {
                return ResourceManager.GetString("Prop_DB_ErrorBitLogic", resourceCulture);
            }
        }
        
        public static string Prop_DB_ErrorBitMask {
            get {
                return ResourceManager.GetString("Prop_DB_ErrorBitMask", resourceCulture);
            }
        }
        
        public static string Prop_DB_ErrorBitNumber {
            get {
                return ResourceManager.GetString("Prop_DB_ErrorBitNumber", resourceCulture);
            }
        }
        
        public static string Prop_DB_ErrorBitwiseMask {
            get {
                return ResourceManager.GetString("Prop_DB_ErrorBitwiseMask", resourceCulture);
            }
        }
        
        public static string Prop_DB_FirstClockDelay {
            get {
                return ResourceManager.GetString("Prop_DB_FirstClockDelay", resourceCulture);
            }
        }
        
        public static string Prop_DB_HighBitsMask {
            get {
                return ResourceManager.GetString("Prop_DB_HighBitsMask", resourceCulture);
            }
        }
        
        public static string Prop_DB_HwSensorResolution {
            get {
                return ResourceManager.GetString("Prop_DB_HwSensorResolution", resourceCulture);
            }
        }
        
        public static string Prop_DB_InputFilter {
            get {
                return ResourceManager.GetString("Prop_DB_InputFilter", resourceCulture);
            }
        }
        
        public static string Prop_DB_ProtocolBits {
            get {
                return ResourceManager.GetString("Prop_DB_ProtocolBits", resourceCulture);
            }
        }
        
        public static string Prop_DB_RotaryMultiturnResolution {
            get {
                return ResourceManager.GetString("Prop_DB_RotaryMultiturnResolution", resourceCulture);
            }
        }
        
        public static string Prop_DB_SensorType {
            get {
                return ResourceManager.GetString("Prop_DB_SensorType", resourceCulture);
            }
        }
        
        public static string Prop_DB_SwSensorResolution {
            get {
                return ResourceManager.GetString("Prop_DB_SwSensorResolution", resourceCulture);
            }
        }
        
        public static string Prop_DB_TS {
            get {
                return ResourceManager.GetString("Prop_DB_TS", resourceCulture);
            }
        }
    }
}
