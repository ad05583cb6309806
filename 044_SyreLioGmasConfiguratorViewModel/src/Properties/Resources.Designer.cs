namespace SyreLio.GmasConfigurator.ViewModel.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.GmasConfigurator.ViewModel.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Abort connection option 0 of the error policies page.
        /// </summary>
        internal static string AbortConnectionBehaviorSource {
            get {
                return ResourceManager.GetString("AbortConnectionBehaviorSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Abort connection option 1 of the error policies page.
        /// </summary>
        internal static string AbortConnectionBehaviorSource_1 {
            get {
                return ResourceManager.GetString("AbortConnectionBehaviorSource_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Abort connection option 3 of the error policies page.
        /// </summary>
        internal static string AbortConnectionBehaviorSource_3 {
            get {
                return ResourceManager.GetString("AbortConnectionBehaviorSource_3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Label of the fast reference parameter that takes the referenced axis's actual position.
        /// </summary>
        internal static string Actual_Position {
            get {
                return ResourceManager.GetString("Actual_Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Button of the error policies question that cancels.
        /// </summary>
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Drive fault option 0 of the error policies page.
        /// </summary>
        internal static string DriveFaultBehaviorSource {
            get {
                return ResourceManager.GetString("DriveFaultBehaviorSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Drive fault option 1 of the error policies page.
        /// </summary>
        internal static string DriveFaultBehaviorSource_1 {
            get {
                return ResourceManager.GetString("DriveFaultBehaviorSource_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Drive fault option 2 of the error policies page.
        /// </summary>
        internal static string DriveFaultBehaviorSource_2 {
            get {
                return ResourceManager.GetString("DriveFaultBehaviorSource_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Question asked before the error policies are applied and the fieldbus start-up is updated.
        /// </summary>
        internal static string ErrorPoliciesPageVM_OncmdSetAs_ {
            get {
                return ResourceManager.GetString("ErrorPoliciesPageVM_OncmdSetAs_", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Caption of the configurator's questions.
        /// </summary>
        internal static string G_MAS_Axes_Configurator {
            get {
                return ResourceManager.GetString("G_MAS_Axes_Configurator", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Halt option 1 of the error policies page.
        /// </summary>
        internal static string HaltBehaviorSource_1 {
            get {
                return ResourceManager.GetString("HaltBehaviorSource_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Halt option 2 of the error policies page.
        /// </summary>
        internal static string HaltBehaviorSource_2 {
            get {
                return ResourceManager.GetString("HaltBehaviorSource_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Modulo choice: modulo on the controller only.
        /// </summary>
        internal static string Modulo {
            get {
                return ResourceManager.GetString("Modulo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Modulo choice: modulo on the controller and the drive.
        /// </summary>
        internal static string Modulo_GMAS_and_Drive {
            get {
                return ResourceManager.GetString("Modulo_GMAS_and_Drive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Modulo choice: no modulo, the position limits apply.
        /// </summary>
        internal static string No_Modulo__Using_Position_Limits {
            get {
                return ResourceManager.GetString("No_Modulo__Using_Position_Limits", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Label of the fast reference parameter that is not set.
        /// </summary>
        internal static string Not_Set {
            get {
                return ResourceManager.GetString("Not_Set", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Warning shown while object 0x2005 is not mapped to the axis's process image.
        /// </summary>
        internal static string Object_0x2005 {
            get {
                return ResourceManager.GetString("Object_0x2005", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Caption of the message after the error policies were set.
        /// </summary>
        internal static string Operation_Completed {
            get {
                return ResourceManager.GetString("Operation_Completed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Message after the error policies were set.
        /// </summary>
        internal static string Operation_Completed_Successfully {
            get {
                return ResourceManager.GetString("Operation_Completed_Successfully", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Fast reference mode label where velocity is not supported.
        /// </summary>
        internal static string Position {
            get {
                return ResourceManager.GetString("Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Label of the fast reference parameter that takes a group's position along its path.
        /// </summary>
        internal static string Position_Along_Path {
            get {
                return ResourceManager.GetString("Position_Along_Path", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Fast reference mode label where velocity is supported.
        /// </summary>
        internal static string Position_Velocity {
            get {
                return ResourceManager.GetString("Position_Velocity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Button of the error policies question that applies without saving.
        /// </summary>
        internal static string Proceed {
            get {
                return ResourceManager.GetString("Proceed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Quick stop option 0 of the error policies page.
        /// </summary>
        internal static string QuickStopBehaviourSource {
            get {
                return ResourceManager.GetString("QuickStopBehaviourSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Quick stop option 1 of the error policies page.
        /// </summary>
        internal static string QuickStopBehaviourSource_1 {
            get {
                return ResourceManager.GetString("QuickStopBehaviourSource_1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Quick stop option 2 of the error policies page.
        /// </summary>
        internal static string QuickStopBehaviourSource_2 {
            get {
                return ResourceManager.GetString("QuickStopBehaviourSource_2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Quick stop option 5 of the error policies page.
        /// </summary>
        internal static string QuickStopBehaviourSource_5 {
            get {
                return ResourceManager.GetString("QuickStopBehaviourSource_5", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Quick stop option 6 of the error policies page.
        /// </summary>
        internal static string QuickStopBehaviourSource_6 {
            get {
                return ResourceManager.GetString("QuickStopBehaviourSource_6", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Button of the error policies question that saves, then applies.
        /// </summary>
        internal static string Save___Proceed {
            get {
                return ResourceManager.GetString("Save___Proceed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Label of the fast reference parameter that takes the referenced axis's target position.
        /// </summary>
        internal static string Target_Position {
            get {
                return ResourceManager.GetString("Target_Position", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Fast reference mode label: the value as the user gives it.
        /// </summary>
        internal static string UserValue {
            get {
                return ResourceManager.GetString("UserValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Label of the fast reference parameter that takes the referenced velocity.
        /// </summary>
        internal static string Velocity {
            get {
                return ResourceManager.GetString("Velocity", resourceCulture);
            }
        }
    }
}
