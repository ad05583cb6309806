/*
 * Holds the settings for running a velocity experiment; it has no logic and only stores what
 * callers assign.
 */
namespace SyreLio.Tuner.Model.Velocity_Position
{
    using SyreLio.Target.Model.TargetDevices;

    public class VelocityExperimentConfigModel
    {
        #region Class Members

        /// <summary>
        /// These six flags start as true. SetTuningInProgress and UseOpMode start false,
        /// NetworkOfSelectedDrive starts null and AxisStateParamNumber starts at zero, so callers
        /// must set those explicitly.
        /// </summary>
        private bool _independentExperiment = true;

        private bool _setUnitModeBeforeExecute = true;

        private bool _setDefaultUnitModeAfterExecute = true;

        private bool _setMotorOffBeforeExceute = true;

        private bool _setMotorOffAfterExceute = true;

        private bool _setStopMessage = true;

        #endregion Class Members

        #region Properties

        public bool IndependentExperiment { get { return this._independentExperiment; } set { this._independentExperiment = value; } }

        public bool SetUnitModeBeforeExecute { get { return this._setUnitModeBeforeExecute; } set { this._setUnitModeBeforeExecute = value; } }

        public bool SetDefaultUnitModeAfterExecute { get { return this._setDefaultUnitModeAfterExecute; } set { this._setDefaultUnitModeAfterExecute = value; } }

        public bool SetMotorOffBeforeExceute { get { return this._setMotorOffBeforeExceute; } set { this._setMotorOffBeforeExceute = value; } }

        public bool SetMotorOffAfterExceute { get { return this._setMotorOffAfterExceute; } set { this._setMotorOffAfterExceute = value; } }

        public bool SetStopMessage { get { return this._setStopMessage; } set { this._setStopMessage = value; } }

        public bool SetTuningInProgress { get; set; }

        public bool UseOpMode { get; set; }

        /// <summary>
        /// The caller assigns this reference; this class never creates or checks it.
        /// </summary>
        public GMASNetworkTargetModel NetworkOfSelectedDrive { get; set; }

        public uint AxisStateParamNumber { get; set; }

        #endregion Properties
    }
}
