/*
 * Gives the rest of the module fixed names to share: an enum for the four tabs and a static class
 * of constant key strings grouped in regions by the settings area they belong to. Only the string
 * values act as keys, so callers comparing against them depend on the exact text. Because these
 * are const, their values are copied into each calling assembly at compile time, so changing one
 * requires rebuilding every assembly that uses it.
 */
using SyreLio.AutomatedIdentification.Model;

namespace SyreLio.AutomatedIdentification.ViewModel
{
    /// <summary>
    /// The values are set explicitly from 0 to 3, so casting an integer gives a fixed tab; for
    /// example, 2 gives FreqEditor. Reordering the members does not change this mapping, but
    /// changing a value does.
    /// </summary>
    public enum AITabEnum
    {
        ProcSettings = 0,
        ExpSettings = 1,
        FreqEditor = 2,
        ExpResults = 3
    }

    /// <summary>
    /// Holds only literal constants and no state or logic, so it needs no instance and has no order
    /// of use.
    /// </summary>
    public static class AutomatedIdentificationStrings
    {
        #region selected drive
        /// <summary>
        /// Key text follows a hyphenated form, for example "Selected-Drive", so it differs from the
        /// member name and cannot be derived from it.
        /// </summary>
        public const string SelectedDrive = "Selected-Drive";
        #endregion

        #region base target
        /// <summary>
        /// Names for the base-target group: a container key, each target's entry, its name, group
        /// flag and axis list.
        /// </summary>
        public const string BaseTargets = "Base-Targets";
        public const string Target = "Target";
        public const string Name = "Name";
        public const string IsGroup = "Is-Group";
        public const string AxesName = "Axes-Name";
        public const string Axis = "Axis";
        #endregion

        #region MotionParams
        /// <summary>
        /// The value is the key, not the member name: SmoothFactor gives "Smooth-Factor", while
        /// IsMsc gives "IsMsc" with no hyphen, so keys cannot be built from member names.
        /// </summary>
        public const string AxesMotionParams = "Axes-Motion-Params";
        public const string AxisMotionParams = "Axis-Motion-Params";
        public const string Acceleration = "Acceleration";
        public const string Deceleration = "Deceleration";
        public const string Velocity = "Velocity";
        public const string Jerk = "Jerk";
        public const string IsMsc = "IsMsc";
        public const string SmoothFactor = "Smooth-Factor";
        #endregion

        #region Process settings
        public const string ProcessSettings = "Process-Settings";
        public const string DwellTime = "Dwell-Time";
        public const string MotionUnderMaestro = "Motion-Under-Maestro";
        public const string SelectedMaestro = "Selected-Maestro";
        public const string MotorOffBeforeExperiment = "Motor-Off-Before-Experiment";
        #endregion

        #region Experiment Settings
        public const string ExperimentSettings = "Experiment-Settings";
        public const string ExperimentType = "Experiment-Type";
        public const string PassCriteria = "Pass-Criteria";
        public const string MinimumQualityFactor = "Minimum-Quality-Factor";
        #endregion

        #region Experiment Steps
        /// <summary>
        /// A constant of this name can appear only once in the class, even though another region
        /// carries the same "Experiment Steps" label.
        /// </summary>
        public const string ExpStepsList = "Experiment-Steps-List";
        #endregion

        #region Base Points
        public const string BasePoints = "Base-Points";
        public const string Point = "Point";
        /// <summary>
        /// Unlike most values here, this one has no hyphen, so it is a different key from Name.
        /// </summary>
        public const string TargetName = "TargetName";
        public const string ParentGroupName = "Parent-Group-Name";
        public const string Position = "Position";
        #endregion

        #region Experiment Step
        public const string ExpStep = "Experiment-Step";
        #endregion

        #region Automated Identification Experiment Settings
        public const string AutomatedIdentificationExperimentSettings = "Automated-Identification-Experiment-Settings";
        public const string Version = "Version";
        #endregion

        #region Experiment Steps
        public const string Properties = "Properties";
        public const string ExperimentPath = "Experiment-Path";
        #endregion

        #region AIExperimentStep
        public const string ExperimentParameters = "Experiment-Parameters";
        public const string CurrentLevel = "Current-Level";
        #endregion

        #region ToolSetting
        public const string CurrentSettings = "Current-Settings";
        #endregion

        #region Performance Tuning Tool
        /// <summary>
        /// These two values match their member names exactly.
        /// </summary>
        public const string ER2 = "ER2";
        public const string ER3 = "ER3";
        #endregion

        #region Velocity-Loop settings
        public const string SelectedControllerMode = "Selected-Controller-Mode";
        public const string VelocityControllerGain = "Velocity-Controller-Gain";
        public const string VelocityControllerZero = "Velocity-Controller-Zero";
        public const string PositionControllerGain = "Position-Controller-Gain";
        public const string LpfFrequency = "Lpf-Frequency";
        public const string CarrierLevel = "Carrier-Level";
        public const string CarrierFrequency = "Carrier-Frequency";
        public const string OffsetLevel = "Offset-Level";
        #endregion

        #region VelocityByFrequencyGeneratorModel
        /// <summary>
        /// Keys for the frequency-range table: its bounds, point count and the three band flags.
        /// </summary>
        public const string ByFrequencyTable = "By-Frequency-Table";
        public const string StartFrequency = "Start-Frequency";
        public const string EndFrequency = "End-Frequency";
        public const string NumberOfPoints = "Number-Of-Points";
        public const string IsLowFrequncy = "Is-Low-Frequncy";
        public const string IsNormalBand = "Is-Normal-Band";
        public const string IsFullBand = "Is-Full-Band";
        #endregion

        #region AmplitudeViewModel
        public const string Amplitude = "Amplitude";
        public const string IsFixedAmplitude = "Is-Fixed-Amplitude";
        public const string CurrentLimit = "Current-Limit";
        #endregion

        #region IdentificationLevelSelectionViewModel
        public const string Frequency = "Frequency";
        public const string FrequencyTable = "Frequency-Table";
        public const string FreuencyItem = "Freuency-Item";
        #endregion

        #region TuningResultFilesStatistics

        /// <summary>
        /// Keys for the node entries of the tuning-result statistics: Maestro and other nodes,
        /// their checked flag and type.
        /// </summary>
        public const string OtherNodes = "Other-Nodes";
        public const string MaestroNode = "Maestro-Node";
        public const string Checked = "Checked";
        public const string NodeType = "Node-Type";
        #endregion
    }
}
