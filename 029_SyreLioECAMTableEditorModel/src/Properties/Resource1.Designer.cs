namespace SyreLio.ECAMTableEditor.Model.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource1 {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource1() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("SyreLio.ECAMTableEditor.Model.Properties.Resource1", typeof(Resource1).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Append.
        /// </summary>
        internal static string AppendButtonText {
            get {
                return ResourceManager.GetString("AppendButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Append the table to the current sheet, or load it into a separate sheet?.
        /// </summary>
        internal static string AppendOrSeparateQuestion {
            get {
                return ResourceManager.GetString("AppendOrSeparateQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to ECAM.
        /// </summary>
        internal static string DefaultFileTitle {
            get {
                return ResourceManager.GetString("DefaultFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the XML schema of drive ECAM files.
        /// </summary>
        internal static string drive {
            get {
                return ResourceManager.GetString("drive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drive ECAM files (*.dcx)|*.dcx|Excel files (*.xlsx)|*.xlsx.
        /// </summary>
        internal static string DriveFilter {
            get {
                return ResourceManager.GetString("DriveFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The drive table has no drive settings..
        /// </summary>
        internal static string DriveTableWithNoSettingsExceptionText {
            get {
                return ResourceManager.GetString("DriveTableWithNoSettingsExceptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Error.
        /// </summary>
        internal static string ErrorDialogTitle {
            get {
                return ResourceManager.GetString("ErrorDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to the XML schema of Maestro ECAM files.
        /// </summary>
        internal static string gmas {
            get {
                return ResourceManager.GetString("gmas", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid curve style in {0}.
        /// </summary>
        internal static string InvalidCurveStyleExceptionText {
            get {
                return ResourceManager.GetString("InvalidCurveStyleExceptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file is not a valid ECAM file for this target..
        /// </summary>
        internal static string InvalidFileErrorText {
            get {
                return ResourceManager.GetString("InvalidFileErrorText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid master position in {0}.
        /// </summary>
        internal static string InvalidMasterPositionExceptionText {
            get {
                return ResourceManager.GetString("InvalidMasterPositionExceptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid slave position in {0}.
        /// </summary>
        internal static string InvalidSlavePositionExceptionText {
            get {
                return ResourceManager.GetString("InvalidSlavePositionExceptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Loading ECAM file for target '{0}' from '{1}'.
        /// </summary>
        internal static string LoadStringInfo {
            get {
                return ResourceManager.GetString("LoadStringInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Maestro ECAM files (*.gcx)|*.gcx|ECAM table files (*.cam)|*.cam|Excel files (*.xlsx)|*.xlsx.
        /// </summary>
        internal static string MaestroFilter {
            get {
                return ResourceManager.GetString("MaestroFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The table indexes stored in the file do not match the loaded data..
        /// </summary>
        internal static string MismatchWarningText {
            get {
                return ResourceManager.GetString("MismatchWarningText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to No ECAM file format matches this file extension..
        /// </summary>
        internal static string NoValidSerializerError {
            get {
                return ResourceManager.GetString("NoValidSerializerError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Question.
        /// </summary>
        internal static string QuestionDialogTitle {
            get {
                return ResourceManager.GetString("QuestionDialogTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Saving ECAM file to '{0}'.
        /// </summary>
        internal static string SaveStringInfo {
            get {
                return ResourceManager.GetString("SaveStringInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Separate.
        /// </summary>
        internal static string SeparateButtonText {
            get {
                return ResourceManager.GetString("SeparateButtonText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file has no Table-Count field..
        /// </summary>
        internal static string TableCountFieldNotFoundExceptionText {
            get {
                return ResourceManager.GetString("TableCountFieldNotFoundExceptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table .
        /// </summary>
        internal static string TablePrefix {
            get {
                return ResourceManager.GetString("TablePrefix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The file has no Target Type field..
        /// </summary>
        internal static string TargetTypeFileNotFoundExceptionText {
            get {
                return ResourceManager.GetString("TargetTypeFileNotFoundExceptionText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to T{0}.
        /// </summary>
        internal static string TName {
            get {
                return ResourceManager.GetString("TName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string WarningDialogTitle {
            get {
                return ResourceManager.GetString("WarningDialogTitle", resourceCulture);
            }
        }
    }
}
