/*
 * Base for current-plant models. It owns four command containers, a working set and a backup set
 * for both controller and profile parameters, and points all of them at the same target whenever
 * TargetModel is assigned. InitProfileParams registers profile-related parameters in the backup,
 * reads them from the connected drive and fills ProfileParams with overrides, but sends nothing.
 * GetTimeStep returns the current-loop sample time for the target.
 */
using SyreLio.Core.Base.Strings;
using SyreLio.Core.Base.Utils;
using SyreLio.Core.Model;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tuner.A.AC;
using DraleLix.Common.EASComponents;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Tuner.Model.CurrentLoop
{
    /// <summary>
    /// Base class for current plant related models.
    /// </summary>
    public class CurrentPlantBaseModel : BaseLoopModel
    {
        #region Properties

        public CommandsContainer CurrentControllerParams { get; protected set; }

        public CommandsContainer CurrentControllerParamsBackup { get; protected set; }

        public CommandsContainer ProfileParams { get; protected set; }

        public CommandsContainer ProfileParamsBackup { get; protected set; }

        #endregion

        #region Ctor

        /// <summary>
        /// The containers are created here so the TargetModel setter can assign Target to each of
        /// them without null checks.
        /// </summary>
        public CurrentPlantBaseModel()
        {
            CurrentControllerParams = new CommandsContainer();
            CurrentControllerParamsBackup = new CommandsContainer();
            ProfileParams = new CommandsContainer();
            ProfileParamsBackup = new CommandsContainer();
        }

        #endregion

        #region Public members

        public int PhasesNumber { get; set; }
        public int ExperimentsNumber { get; set; }
        public double DesiredCurrentMaxLevel { get; set; }

        public double DesiredCurrentMinLevel { get; set; }

        public override SingleAxisTargetModel TargetModel
        {
            get { return _targetModel; }
            set
            {
                // The base setter runs first so _targetModel holds the new value before it is
                // passed to the containers.
                base.TargetModel = value;

                CurrentControllerParams.Target = _targetModel;
                CurrentControllerParamsBackup.Target = _targetModel;
                ProfileParams.Target = _targetModel;
                ProfileParamsBackup.Target = _targetModel;
            }
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Registrations are chained with &amp;&amp;, so the first failure stops further ones and
        /// returns false. FF[4] and NF[3] are included only on firmware new enough to have them,
        /// and the overrides below use the same version checks.
        /// </summary>
        protected bool InitProfileParams()
        {
            bool res = true;
            res = res && ProfileParamsBackup.CreateWithDefaultValue("AC");
            res = res && ProfileParamsBackup.CreateWithDefaultValue("DC");
            res = res && ProfileParamsBackup.CreateWithDefaultValue("SP");
            res = res && ProfileParamsBackup.CreateWithDefaultValue("SD");
            res = res && ProfileParamsBackup.CreateWithDefaultValue("SF");
            if (_targetModel.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
            {
                res = res && ProfileParamsBackup.CreateWithDefaultValue("FF[4]");
            }

            res = res && ProfileParamsBackup.CreateWithDefaultValue("CA[53]");

            if (_targetModel.FirmwareMainVersion >= NotationConventions.CoggingCompensationVersion)
                res = res && ProfileParamsBackup.CreateWithDefaultValue("NF[3]");

            if (!res)
                return false;

            // With no connected drive, the backups keep their default values and res stays true.
            if (TargetModel != null && TargetModel.Connected)
                res = ProfileParamsBackup.ReadAllFromDrive(true);

            if (!res)
                return false;

            // These values are only staged in ProfileParams. The caller is responsible for sending
            // them, as Init does.
            ProfileParams.UpdateParamByFullName("AC", 1000000d);
            ProfileParams.UpdateParamByFullName("DC", 1000000d);
            ProfileParams.UpdateParamByFullName("SP", 1000);
            ProfileParams.UpdateParamByFullName("SD", 1000000d);
            ProfileParams.UpdateParamByFullName("SF", 0);
            ProfileParams.UpdateParamByFullName("CA[53]", 0);

            if (_targetModel.FirmwareMainVersion >= NotationConventions.CoggingCompensationVersion)
                ProfileParams.UpdateParamByFullName("NF[3]", 0);

            if (_targetModel.FirmwareMainVersion >= NotationConventions.PhaseAdvancedFirmwareVersion)
            {
                ProfileParams.UpdateParamByFullName("FF[4]", 0);
            }
            ProfileParams.UpdateParamWithNumber("SC[8]", 0);
            return true;
        }

        #endregion

        #region IIdentificationModelBase

        /// <summary>
        /// The sample time is looked up for the current loop of this model's target.
        /// </summary>
        public override int GetTimeStep()
        {
            return TunerParamsModel.GetSampleTime(Loop.Current, _targetModel);
        }

        #endregion
    }
}
