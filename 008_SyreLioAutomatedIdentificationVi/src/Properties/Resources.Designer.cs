namespace SyreLio.AutomatedIdentification.ViewModel.Properties {
    using System;
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute(
            "Microsoft.Performance", 
            "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///    Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyreLio.AutomatedIdentification.ViewModel.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Automated Identification.
        /// </summary>
        public static string AutmatedIdentification {
            get {
                return ResourceManager.GetString("AutmatedIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Axis.
        /// </summary>
        public static string Axis {
            get {
                return ResourceManager.GetString("Axis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Before going to a chosen line, the execution will first go to line 1.
        ///Do you want to continue?.
        /// </summary>
        public static string BeforeGoToLineWarning {
            get {
                return ResourceManager.GetString("BeforeGoToLineWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Started.
        /// </summary>
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        public static string ContinueRunningCaption {
            get {
                return ResourceManager.GetString("ContinueRunningCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The drive has been moved.
        /// Continuing the experiment might damage the drive.
        /// 
        /// Are you sure you want to continue?.
        /// </summary>
        public static string ContinueRunningMessage {
            get {
                return ResourceManager.GetString("ContinueRunningMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Loop.
        /// </summary>
        public static string ControllerMode_OpenLoopController {
            get {
                return ResourceManager.GetString("ControllerMode_OpenLoopController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Position.
        /// </summary>
        public static string ControllerMode_PositionCloseLoopController {
            get {
                return ResourceManager.GetString("ControllerMode_PositionCloseLoopController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Velocity.
        /// </summary>
        public static string ControllerMode_VelocityCloseLoopController {
            get {
                return ResourceManager.GetString("ControllerMode_VelocityCloseLoopController", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Position.
        /// </summary>
        public static string CurrentPositionsTitle {
            get {
                return ResourceManager.GetString("CurrentPositionsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current Progress.
        /// </summary>
        public static string CurrentProgressTitle {
            get {
                return ResourceManager.GetString("CurrentProgressTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drive.
        /// </summary>
        public static string Drive {
            get {
                return ResourceManager.GetString("Drive", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Position.
        /// </summary>
        public static string EndPosition {
            get {
                return ResourceManager.GetString("EndPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Entire Progress.
        /// </summary>
        public static string EntireProgressTitle {
            get {
                return ResourceManager.GetString("EntireProgressTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to performing identification test.
        /// </summary>
        public static string ExecuteExperiment {
            get {
                return ResourceManager.GetString("ExecuteExperiment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Experiment Name.
        /// </summary>
        public static string ExperimentNameTitle {
            get {
                return ResourceManager.GetString("ExperimentNameTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Experiment Path.
        /// </summary>
        public static string ExperimentPathTitle {
            get {
                return ResourceManager.GetString("ExperimentPathTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to AI Experiment Files (.xml)|*.experiment.xml|All Files (*.*)|*.*.
        /// </summary>
        public static string ExperimentSettingsDialogFilter {
            get {
                return ResourceManager.GetString("ExperimentSettingsDialogFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The AI experiment was aborted by user .
        /// </summary>
        public static string ExperimentStopped {
            get {
                return ResourceManager.GetString("ExperimentStopped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Closed loop test.
        /// </summary>
        public static string ExperimentType_ClosedLoopBodeVerification {
            get {
                return ResourceManager.GetString("ExperimentType_ClosedLoopBodeVerification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Fast Identification Sine Sweep.
        /// </summary>
        public static string ExperimentType_FastIdentification {
            get {
                return ResourceManager.GetString("ExperimentType_FastIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sine Sweep Identification.
        /// </summary>
        public static string ExperimentType_SineSweepIdentification {
            get {
                return ResourceManager.GetString("ExperimentType_SineSweepIdentification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Frequency Identification Times.
        /// </summary>
        public static string FrequencyIdentificationTimes {
            get {
                return ResourceManager.GetString("FrequencyIdentificationTimes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go to chosen line.
        /// </summary>
        public static string GoToLineCaption {
            get {
                return ResourceManager.GetString("GoToLineCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go to line failed with error:{0}.
        /// </summary>
        public static string GoToLineFailed {
            get {
                return ResourceManager.GetString("GoToLineFailed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Group.
        /// </summary>
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interval.
        /// </summary>
        public static string Interval {
            get {
                return ResourceManager.GetString("Interval", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Point.
        /// </summary>
        public static string LastPoint {
            get {
                return ResourceManager.GetString("LastPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select Velocity Plant(s) File(s).
        /// </summary>
        public static string LoadVelocityPlantsCaption {
            get {
                return ResourceManager.GetString("LoadVelocityPlantsCaption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to You will lose unsaved changes.Are you sure you want to continue?.
        /// </summary>
        public static string LoseUnsavedChangesMessge {
            get {
                return ResourceManager.GetString("LoseUnsavedChangesMessge", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Mismatch Axes.
        /// </summary>
        public static string MismatchAxesTitle {
            get {
                return ResourceManager.GetString("MismatchAxesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The selected plant axes ({0}) does not match the experiment settings drive.
        ///Are you sure you want to continue?.
        /// </summary>
        public static string MismatchAxesWarning {
            get {
                return ResourceManager.GetString("MismatchAxesWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New File.
        /// </summary>
        public static string NewFileTitle {
            get {
                return ResourceManager.GetString("NewFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open file.
        /// </summary>
        public static string OpenFileTitle {
            get {
                return ResourceManager.GetString("OpenFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Open Settings File.
        /// </summary>
        public static string OpenSettingsFileTitle {
            get {
                return ResourceManager.GetString("OpenSettingsFileTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Choose a default location for velocity-loop plants.
        /// </summary>
        public static string SaveVelocityPlants {
            get {
                return ResourceManager.GetString("SaveVelocityPlants", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Selected Point.
        /// </summary>
        public static string SelectedPoint {
            get {
                return ResourceManager.GetString("SelectedPoint", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Untitled.
        /// </summary>
        public static string SettingsNewFileName {
            get {
                return ResourceManager.GetString("SettingsNewFileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Current limit setting on the drive is too low to run identification of the selected drive;please contact technical support for further support.
        /// </summary>
        public static string SimplIQNotSupportedError {
            get {
                return ResourceManager.GetString("SimplIQNotSupportedError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Start Position.
        /// </summary>
        public static string StartPosition {
            get {
                return ResourceManager.GetString("StartPosition", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Stop.
        /// </summary>
        public static string Stop {
            get {
                return ResourceManager.GetString("Stop", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Target Axis.
        /// </summary>
        public static string TargetAxis {
            get {
                return ResourceManager.GetString("TargetAxis", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to DATA INSUFFICIENT.
        /// </summary>
        public static string TargetName {
            get {
                return ResourceManager.GetString("TargetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Response mechanical resonance detection not valid, Experiment stopped..
        /// </summary>
        public static string TimeOutDetails {
            get {
                return ResourceManager.GetString("TimeOutDetails", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Timeout error.
        /// </summary>
        public static string TimeOutTitle {
            get {
                return ResourceManager.GetString("TimeOutTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Velocity-Loop Plants files(.gallerex-plant)|*.gallerex-plant.
        /// </summary>
        public static string VelocityLoopLoadFileFilter {
            get {
                return ResourceManager.GetString("VelocityLoopLoadFileFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Velocity-Loop Plants files(.gallerex-plant).
        /// </summary>
        public static string VelocityLoopSaveFileFilter {
            get {
                return ResourceManager.GetString("VelocityLoopSaveFileFilter", resourceCulture);
            }
        }
    }
}
