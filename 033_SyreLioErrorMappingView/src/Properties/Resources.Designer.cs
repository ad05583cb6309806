namespace SyreLio.ErrorMapping.View.Properties {
    using System;
    
    
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("SyreLio.ErrorMapping.View.Properties.Resources", typeof(Resources).Assembly);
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
        ///   Looks up a localized string similar to Acceleration (Opt. Only):.
        /// </summary>
        public static string AccelerationTxt {
            get {
                return ResourceManager.GetString("AccelerationTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Activate the Selected Table.
        /// </summary>
        public static string ActivatToolTip {
            get {
                return ResourceManager.GetString("ActivatToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Additional Axis Position:.
        /// </summary>
        public static string AdditionalPositionTxt {
            get {
                return ResourceManager.GetString("AdditionalPositionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modulo/Table_Settings.
        /// </summary>
        public static string AdvancedHeaderTxt {
            get {
                return ResourceManager.GetString("AdvancedHeaderTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Allowed Error [Axis UU]:.
        /// </summary>
        public static string AllowedErrorTxt {
            get {
                return ResourceManager.GetString("AllowedErrorTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply to Checked Drive(s).
        /// </summary>
        public static string ApplyToolTip {
            get {
                return ResourceManager.GetString("ApplyToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply.
        /// </summary>
        public static string ApplyTxt {
            get {
                return ResourceManager.GetString("ApplyTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Array Offset:.
        /// </summary>
        public static string ArrayMappedTxt {
            get {
                return ResourceManager.GetString("ArrayMappedTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Auto Enable:.
        /// </summary>
        public static string AutoEnableTxt {
            get {
                return ResourceManager.GetString("AutoEnableTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Axis Name:.
        /// </summary>
        public static string AxisNameTxt {
            get {
                return ResourceManager.GetString("AxisNameTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Axis To Correct:.
        /// </summary>
        public static string AxisToCorrectTxt {
            get {
                return ResourceManager.GetString("AxisToCorrectTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Axis:.
        /// </summary>
        public static string AxisTxt {
            get {
                return ResourceManager.GetString("AxisTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Cancel.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Clear Table.
        /// </summary>
        public static string ClearToolTip {
            get {
                return ResourceManager.GetString("ClearToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If To End - take the previous position and add it to the new one.
        ///If To Begin - take the final position and add it to the index positions..
        /// </summary>
        public static string ClearValuesTxt {
            get {
                return ResourceManager.GetString("ClearValuesTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The Clip-Board parsing failed. The clip-board content is not legal.
        ///Please paste only the PDO cells from teh Motion Library (AIO) monitoring tool.
        /// </summary>
        public static string ClipBoardParseException {
            get {
                return ResourceManager.GetString("ClipBoardParseException", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Experiments Count:.
        /// </summary>
        public static string CntTxt {
            get {
                return ResourceManager.GetString("CntTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Column.
        /// </summary>
        public static string Column {
            get {
                return ResourceManager.GetString("Column", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Command Text:.
        /// </summary>
        public static string CommandTextTxt {
            get {
                return ResourceManager.GetString("CommandTextTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Connection Type.
        /// </summary>
        public static string ConnectionTypeTxt {
            get {
                return ResourceManager.GetString("ConnectionTypeTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Constant Value.
        /// </summary>
        public static string ConstantValue {
            get {
                return ResourceManager.GetString("ConstantValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Conversion Factor:.
        /// </summary>
        public static string ConversionFactorTxt {
            get {
                return ResourceManager.GetString("ConversionFactorTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Correction:.
        /// </summary>
        public static string CorrectionTxt {
            get {
                return ResourceManager.GetString("CorrectionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Count per unit:.
        /// </summary>
        public static string CountPerUnitTxt {
            get {
                return ResourceManager.GetString("CountPerUnitTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Index:.
        /// </summary>
        public static string D1IndexTitleTxt {
            get {
                return ResourceManager.GetString("D1IndexTitleTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Position:.
        /// </summary>
        public static string D1PositionTitleTxt {
            get {
                return ResourceManager.GetString("D1PositionTitleTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Data.
        /// </summary>
        public static string DataTxt {
            get {
                return ResourceManager.GetString("DataTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deactivate the Selected Table.
        /// </summary>
        public static string DeactivateToolTip {
            get {
                return ResourceManager.GetString("DeactivateToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Deceleration (Opt. Only):.
        /// </summary>
        public static string DecelerationTxt {
            get {
                return ResourceManager.GetString("DecelerationTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension 1:.
        /// </summary>
        public static string Dimension1Txt {
            get {
                return ResourceManager.GetString("Dimension1Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension 2:.
        /// </summary>
        public static string Dimension2Txt {
            get {
                return ResourceManager.GetString("Dimension2Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension 3:.
        /// </summary>
        public static string Dimension3Txt {
            get {
                return ResourceManager.GetString("Dimension3Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension 1.
        /// </summary>
        public static string DimensionEnum_D1 {
            get {
                return ResourceManager.GetString("DimensionEnum_D1", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension 2.
        /// </summary>
        public static string DimensionEnum_D2 {
            get {
                return ResourceManager.GetString("DimensionEnum_D2", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension 3.
        /// </summary>
        public static string DimensionEnum_D3 {
            get {
                return ResourceManager.GetString("DimensionEnum_D3", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X-Dimension:.
        /// </summary>
        public static string DimensionXTxt {
            get {
                return ResourceManager.GetString("DimensionXTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y-Dimension:.
        /// </summary>
        public static string DimensionYTxt {
            get {
                return ResourceManager.GetString("DimensionYTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Z-Dimension:.
        /// </summary>
        public static string DimensionZTxt {
            get {
                return ResourceManager.GetString("DimensionZTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The direct drive flash disk.
        /// </summary>
        public static string DirectAccessDriveTxt {
            get {
                return ResourceManager.GetString("DirectAccessDriveTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Direction:.
        /// </summary>
        public static string DirectionTxt {
            get {
                return ResourceManager.GetString("DirectionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Disable.
        /// </summary>
        public static string DisableTxt {
            get {
                return ResourceManager.GetString("DisableTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Drive Interval [mMSec]:.
        /// </summary>
        public static string DriveIntervalTxt {
            get {
                return ResourceManager.GetString("DriveIntervalTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dwell Time [mSec]:.
        /// </summary>
        public static string DwellTimeTxt {
            get {
                return ResourceManager.GetString("DwellTimeTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit.
        /// </summary>
        public static string Edit {
            get {
                return ResourceManager.GetString("Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Configuration Editor.
        /// </summary>
        public static string EditExperimentPointsTitle {
            get {
                return ResourceManager.GetString("EditExperimentPointsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Items..
        /// </summary>
        public static string EditItems {
            get {
                return ResourceManager.GetString("EditItems", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Value.
        /// </summary>
        public static string EditItemValueHeaderTxt {
            get {
                return ResourceManager.GetString("EditItemValueHeaderTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Edit Points.
        /// </summary>
        public static string EditPointsTxt {
            get {
                return ResourceManager.GetString("EditPointsTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verification Points Design.
        /// </summary>
        public static string EditVerificationPointsTitle {
            get {
                return ResourceManager.GetString("EditVerificationPointsTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Elapsed Time:.
        /// </summary>
        public static string ElapsedTime {
            get {
                return ResourceManager.GetString("ElapsedTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable
        ///Disable.
        /// </summary>
        public static string EnableDisableTxt {
            get {
                return ResourceManager.GetString("EnableDisableTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Enable.
        /// </summary>
        public static string EnableTxt {
            get {
                return ResourceManager.GetString("EnableTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to End Position:.
        /// </summary>
        public static string EndPositionTxt {
            get {
                return ResourceManager.GetString("EndPositionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Correct Value:.
        /// </summary>
        public static string ErrCorrValueOffset {
            get {
                return ResourceManager.GetString("ErrCorrValueOffset", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Correction Tables.
        /// </summary>
        public static string ErrorCorrectionTablesTxt {
            get {
                return ResourceManager.GetString("ErrorCorrectionTablesTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Last Experiment Results.
        /// </summary>
        public static string ErrorMappingChart3DMainTitle {
            get {
                return ResourceManager.GetString("ErrorMappingChart3DMainTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension:.
        /// </summary>
        public static string ErrorTableDimensionTxt {
            get {
                return ResourceManager.GetString("ErrorTableDimensionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Activate new correction tables(s).
        /// </summary>
        public static string ExpEndDialog_ActivateOption {
            get {
                return ResourceManager.GetString("ExpEndDialog_ActivateOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Apply.
        /// </summary>
        public static string ExpEndDialog_Apply {
            get {
                return ResourceManager.GetString("ExpEndDialog_Apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dismiss.
        /// </summary>
        public static string ExpEndDialog_CloseBtn {
            get {
                return ResourceManager.GetString("ExpEndDialog_CloseBtn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download to RAM via Drive.
        /// </summary>
        public static string ExpEndDialog_DownloadDriveOption {
            get {
                return ResourceManager.GetString("ExpEndDialog_DownloadDriveOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Download to RAM via Network.
        /// </summary>
        public static string ExpEndDialog_DownloadGMASOption {
            get {
                return ResourceManager.GetString("ExpEndDialog_DownloadGMASOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to FLASH via Drive.
        /// </summary>
        public static string ExpEndDialog_SaveToFlashDriveOption {
            get {
                return ResourceManager.GetString("ExpEndDialog_SaveToFlashDriveOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Save to FLASH via Network.
        /// </summary>
        public static string ExpEndDialog_SaveToFlashGMASOption {
            get {
                return ResourceManager.GetString("ExpEndDialog_SaveToFlashGMASOption", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Experiments Design.
        /// </summary>
        public static string ExperimentCourseTitle {
            get {
                return ResourceManager.GetString("ExperimentCourseTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Dimension:.
        /// </summary>
        public static string ExperimentDimensionTxt {
            get {
                return ResourceManager.GetString("ExperimentDimensionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The experiment ended successfully.
        ///What would you like to do next?.
        /// </summary>
        public static string ExperimentEndDialogHeader {
            get {
                return ResourceManager.GetString("ExperimentEndDialogHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Experiment End.
        /// </summary>
        public static string ExperimentEndWindowTitle {
            get {
                return ResourceManager.GetString("ExperimentEndWindowTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Feedback Function:.
        /// </summary>
        public static string FeedbackFunction {
            get {
                return ResourceManager.GetString("FeedbackFunction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to From Index:.
        /// </summary>
        public static string FromIndexTxt {
            get {
                return ResourceManager.GetString("FromIndexTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Gantry Mapping:.
        /// </summary>
        public static string GantryMappingTxt {
            get {
                return ResourceManager.GetString("GantryMappingTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The direct network drive.
        /// </summary>
        public static string GmasConnectionTxt {
            get {
                return ResourceManager.GetString("GmasConnectionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to The network GMAS drive.
        /// </summary>
        public static string GMASNetworkDriveTxt {
            get {
                return ResourceManager.GetString("GMASNetworkDriveTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go To.
        /// </summary>
        public static string GoTo {
            get {
                return ResourceManager.GetString("GoTo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go To_Recording.
        /// </summary>
        public static string GoToMenuItemHeader {
            get {
                return ResourceManager.GetString("GoToMenuItemHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Go To Window.
        /// </summary>
        public static string GoToTitle {
            get {
                return ResourceManager.GetString("GoToTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Graph.
        /// </summary>
        public static string GraphTxt {
            get {
                return ResourceManager.GetString("GraphTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Grid:.
        /// </summary>
        public static string GridTxt {
            get {
                return ResourceManager.GetString("GridTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Axes Data.
        /// </summary>
        public static string HeaderEditingTabTxt {
            get {
                return ResourceManager.GetString("HeaderEditingTabTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Experiment.
        /// </summary>
        public static string HeaderExperimentTabTxt {
            get {
                return ResourceManager.GetString("HeaderExperimentTabTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verification.
        /// </summary>
        public static string HeaderVerificationTabTxt {
            get {
                return ResourceManager.GetString("HeaderVerificationTabTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Horizontal.
        /// </summary>
        public static string HorizontalTxt {
            get {
                return ResourceManager.GetString("HorizontalTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modulo Parameters are incorrect, Please correct the parameters according to the following definitions:
        ///   (Division Result = 0)
        ///   (Drive Interval UINT32 &lt; 2G)
        ///   (2G &lt; Main Position UINT32 &lt; 4.29G)
        ///   (Division Result &gt; 0)
        ///   (Drive Interval DINT &gt; 0)
        ///   (-4.29G &lt; Main ModPos &lt; -2G OR
        ///   2G &lt; Main ModPos &lt; 4.29G)
        /// </summary>
        public static string IntervalModuloErrorMessage {
            get {
                return ResourceManager.GetString("IntervalModuloErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Interval Between Points [UU]:.
        /// </summary>
        public static string IntervalTxt {
            get {
                return ResourceManager.GetString("IntervalTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Invalid location for a table to be created:
        ///(the initial position does not exists in the creation media).
        /// </summary>
        public static string InvalidLocationMessage {
            get {
                return ResourceManager.GetString("InvalidLocationMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Jerk (Opt. Only):.
        /// </summary>
        public static string JerkTxt {
            get {
                return ResourceManager.GetString("JerkTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Linear Interpolation required for modulo error correction.
        /// </summary>
        public static string LinearInterpolation {
            get {
                return ResourceManager.GetString("LinearInterpolation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Lock_red {
            get {
                object obj = ResourceManager.GetObject("Lock_red", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap Logo_icon {
            get {
                object obj = ResourceManager.GetObject("Logo_icon", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Main Position:.
        /// </summary>
        public static string MainPositionTxt {
            get {
                return ResourceManager.GetString("MainPositionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Measurement Ref. Value:.
        /// </summary>
        public static string MeasurementRefTxt {
            get {
                return ResourceManager.GetString("MeasurementRefTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modulo Mode:.
        /// </summary>
        public static string ModuloModeTxt {
            get {
                return ResourceManager.GetString("ModuloModeTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modulo Position:.
        /// </summary>
        public static string ModuloPositionTxt {
            get {
                return ResourceManager.GetString("ModuloPositionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Motion.
        /// </summary>
        public static string MotionTitle {
            get {
                return ResourceManager.GetString("MotionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Motion:.
        /// </summary>
        public static string MotionTxt {
            get {
                return ResourceManager.GetString("MotionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to None.
        /// </summary>
        public static string NoneATxt {
            get {
                return ResourceManager.GetString("NoneATxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of Points:.
        /// </summary>
        public static string NumberOfPointTxt {
            get {
                return ResourceManager.GetString("NumberOfPointTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of Runs:.
        /// </summary>
        public static string NumberOfRunsTxt {
            get {
                return ResourceManager.GetString("NumberOfRunsTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Number of samples:.
        /// </summary>
        public static string NumberOfSamplesTxt {
            get {
                return ResourceManager.GetString("NumberOfSamplesTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Ok.
        /// </summary>
        public static string OkTxt {
            get {
                return ResourceManager.GetString("OkTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to On Table Grid Points: .
        /// </summary>
        public static string OnTableGridPointsTxt {
            get {
                return ResourceManager.GetString("OnTableGridPointsTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Points Selection.
        /// </summary>
        public static string OpenFileEditingAxesTitle {
            get {
                return ResourceManager.GetString("OpenFileEditingAxesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Files Correction Selection.
        /// </summary>
        public static string OpenFileErrorMappingAxesTitle {
            get {
                return ResourceManager.GetString("OpenFileErrorMappingAxesTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Source Position File Location.
        /// </summary>
        public static string OpenFileSourceColTxt {
            get {
                return ResourceManager.GetString("OpenFileSourceColTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Target Correction File Location.
        /// </summary>
        public static string OpenFileTargetColTxt {
            get {
                return ResourceManager.GetString("OpenFileTargetColTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Modulo Parameters are incorrect, Please correct the parameters according to the following definitions:
        ///   (PositionRange != 0)
        ///   (Division Result = 0)
        ///   (ModuloRange UINT32 &lt; 2G)
        ///   (2G &lt; MainModPos UINT32 &lt; AddModPos)
        ///   (-4.29G &lt; Main ModPos &lt; -2G OR
        ///   2G &lt; Main ModPos &lt; 4.29G)
        ///(Division Result &gt; 0)
        ///   (ModuloRange DINT &gt; 0)
        ///   (-2G &lt; AddModPos DINT &lt; MainModPos DINT)
        ///   (MainModPos DINT &lt; 2G)
        ///   (-2G &lt; Main ModPos &lt; 2G).
        /// </summary>
        public static string ParamsModuloErrorMessage {
            get {
                return ResourceManager.GetString("ParamsModuloErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Point.
        /// </summary>
        public static string PointTxt {
            get {
                return ResourceManager.GetString("PointTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Position:.
        /// </summary>
        public static string PositionTxt {
            get {
                return ResourceManager.GetString("PositionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RakeBottomLeft {
            get {
                object obj = ResourceManager.GetObject("RakeBottomLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RakeBottomLeftHR {
            get {
                object obj = ResourceManager.GetObject("RakeBottomLeftHR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RakeBottomRight {
            get {
                object obj = ResourceManager.GetObject("RakeBottomRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RakeBottomRightHR {
            get {
                object obj = ResourceManager.GetObject("RakeBottomRightHR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RakeTopLeft {
            get {
                object obj = ResourceManager.GetObject("RakeTopLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RakeTopLeftHR {
            get {
                object obj = ResourceManager.GetObject("RakeTopLeftHR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RakeTopRight {
            get {
                object obj = ResourceManager.GetObject("RakeTopRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap RakeTopRightHR {
            get {
                object obj = ResourceManager.GetObject("RakeTopRightHR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reference Axis for Verification.
        /// </summary>
        public static string ReferenceAxisTitle {
            get {
                return ResourceManager.GetString("ReferenceAxisTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Remaining Time:.
        /// </summary>
        public static string RemainingTime {
            get {
                return ResourceManager.GetString("RemainingTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset Table.
        /// </summary>
        public static string ResetParametersTxt {
            get {
                return ResourceManager.GetString("ResetParametersTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Reset Parameters.
        /// </summary>
        public static string ResetToolTip {
            get {
                return ResourceManager.GetString("ResetToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Revert to Last Applied Value per Checked Drive.
        /// </summary>
        public static string RevertToolTip {
            get {
                return ResourceManager.GetString("RevertToolTip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Revert.
        /// </summary>
        public static string RevertTxt {
            get {
                return ResourceManager.GetString("RevertTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Row.
        /// </summary>
        public static string Row {
            get {
                return ResourceManager.GetString("Row", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Sampling Interval [uSec]:.
        /// </summary>
        public static string SamplingTitle {
            get {
                return ResourceManager.GetString("SamplingTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Smooth Factor:.
        /// </summary>
        public static string SmoothFactorTxt {
            get {
                return ResourceManager.GetString("SmoothFactorTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SnakeBottomLeft {
            get {
                object obj = ResourceManager.GetObject("SnakeBottomLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SnakeBottomLeftHR {
            get {
                object obj = ResourceManager.GetObject("SnakeBottomLeftHR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SnakeBottomRight {
            get {
                object obj = ResourceManager.GetObject("SnakeBottomRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SnakeBottomRightHR {
            get {
                object obj = ResourceManager.GetObject("SnakeBottomRightHR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SnakeTopLeft {
            get {
                object obj = ResourceManager.GetObject("SnakeTopLeft", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SnakeTopLeftHR {
            get {
                object obj = ResourceManager.GetObject("SnakeTopLeftHR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SnakeTopRight {
            get {
                object obj = ResourceManager.GetObject("SnakeTopRight", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        public static System.Drawing.Bitmap SnakeTopRightHR {
            get {
                object obj = ResourceManager.GetObject("SnakeTopRightHR", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Socket to Correct:.
        /// </summary>
        public static string SocketToCorrectTxt {
            get {
                return ResourceManager.GetString("SocketToCorrectTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Split LD File.
        /// </summary>
        public static string SplitTxt {
            get {
                return ResourceManager.GetString("SplitTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to If To End - take the previous position and add it to the new one
        ///If To Begin - take the final position and add it to the index positions.
        /// </summary>
        public static string StartingPositionTxt {
            get {
                return ResourceManager.GetString("StartingPositionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Starting Position:.
        /// </summary>
        public static string StartPositionTxt {
            get {
                return ResourceManager.GetString("StartPositionTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to View 3D.
        /// </summary>
        public static string Tab3D_Header {
            get {
                return ResourceManager.GetString("Tab3D_Header", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Data File.
        /// </summary>
        public static string TableDataTxt {
            get {
                return ResourceManager.GetString("TableDataTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Mapped By Array:.
        /// </summary>
        public static string TableMappedTxt {
            get {
                return ResourceManager.GetString("TableMappedTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table:.
        /// </summary>
        public static string TableTxt {
            get {
                return ResourceManager.GetString("TableTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to New File Path on Target.
        /// </summary>
        public static string TargetDriveTxt {
            get {
                return ResourceManager.GetString("TargetDriveTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Units Name:.
        /// </summary>
        public static string UnitsNameTxt {
            get {
                return ResourceManager.GetString("UnitsNameTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Velocity [UU/sec]:.
        /// </summary>
        public static string VelocityTxt {
            get {
                return ResourceManager.GetString("VelocityTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verification Tab1.
        /// </summary>
        public static string VerificationTab1Txt {
            get {
                return ResourceManager.GetString("VerificationTab1Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verification Tab2.
        /// </summary>
        public static string VerificationTab2Txt {
            get {
                return ResourceManager.GetString("VerificationTab2Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Path:.
        /// </summary>
        public static string VerifiedTable1Txt {
            get {
                return ResourceManager.GetString("VerifiedTable1Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to File Path:.
        /// </summary>
        public static string VerifiedTable2Txt {
            get {
                return ResourceManager.GetString("VerifiedTable2Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Table Path:.
        /// </summary>
        public static string VerifiedTableTxt {
            get {
                return ResourceManager.GetString("VerifiedTableTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Verified Tables Path.
        /// </summary>
        public static string VerifiedTitle {
            get {
                return ResourceManager.GetString("VerifiedTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Vertical.
        /// </summary>
        public static string VerticalTxt {
            get {
                return ResourceManager.GetString("VerticalTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to X-Axis:.
        /// </summary>
        public static string X_AxisTxt {
            get {
                return ResourceManager.GetString("X_AxisTxt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Y-Axis:.
        /// </summary>
        public static string Y_Txt {
            get {
                return ResourceManager.GetString("Y_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Z-Axis:.
        /// </summary>
        public static string Z_Txt {
            get {
                return ResourceManager.GetString("Z_Txt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Zeros To Add:.
        /// </summary>
        public static string ZeroPaddingTxt {
            get {
                return ResourceManager.GetString("ZeroPaddingTxt", resourceCulture);
            }
        }
    }
}
