/*
 * For the four Maestro-family target types (GMAS, GMASCAN, PMAS, PMASCAN), picks a Maestro
 * personality by the target's version and copies its recorder category and order lists into the
 * tool model. It then fills the general recording setup with axis and group node descriptions
 * built by SignalsUtils. Any other target type leaves the model as it is. When the version has no
 * match, the personality lookup falls back to the repository's default Maestro personality.
 */
using System;
using Common.Logging;
using SyreLio.Controller.Action;


using SyreLio.Main.Model;
using SyreLio.Recorder.Model;
using SyreLio.Recorder.Model.Setup;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Common.EASComponents;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.Drive.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Recorder.Action.RecorderToolAction
{
    /// <summary>
    /// Initializes the available recorder signals of the selected controller target.
    /// </summary>
    public class InitRecorderAvailableSignals : IActionBaseExt<RecorderToolModel>
    {
        /// <summary>
        /// Used only to log that a personality version was not found and the default is used
        /// instead.
        /// </summary>
        private static readonly ILog _log = LogManager.GetLogger(typeof(InitRecorderAvailableSignals));

        /// <summary>
        /// Version key sent to the repository when the target has no usable version.
        /// </summary>
        private const string NameDefault = "Default";

        #region Implementation of IAction

        /// <summary>
        /// Initializes the available recorder signals of the selected controller target.
        /// </summary>
        /// <param name="toolModel">Model with recording data.</param>
        public void Execute(RecorderToolModel toolModel)
        {
            // Only the four Maestro types do any work; every other type goes to the empty default
            // branch.
            switch (toolModel.SelectedTarget.TargetType)
            {
                case TargetType.GMAS:
                case TargetType.GMASCAN:
                case TargetType.PMAS:
                case TargetType.PMASCAN:
                    InitMaestroSignalsMetaData(toolModel);
                    break;
                default:
                    break;
            }
        }

        private void InitMaestroSignalsMetaData(RecorderToolModel toolModel)
        {

            // The model is flagged as GMAS before the personality is picked, so the flag is set
            // even if a later step throws.
            toolModel.IsGmas = true;
            var maestroTargetModel = toolModel.SelectedTarget as MaestroTargetModel;

            // A blank version counts as missing: a Version of "  " gives "Default", while "2.1" is
            // passed on unchanged.
            string version = null;
            if (toolModel.SelectedTarget != null)
            {
                if (!string.IsNullOrWhiteSpace(maestroTargetModel.Version))
                {
                    version = maestroTargetModel.Version;
                }
                else
                {
                    version = NameDefault;
                }
            }
            else
            {
                version = NameDefault;
            }
            // A null result means the repository has no personality for this version, which starts
            // the fallback below.
            toolModel.Personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.Maestro, version);
            if (toolModel.Personality == null)
            {
                _log.Info(string.Format("Personality version {0} not found, using default Personality", version));
                toolModel.Personality = PersonalitiesRepository.Instance.GetDefaultPersonality(DeviceType.Maestro);
            }

            // The personality must be a MaestroPersonality, or the cast throws
            // InvalidCastException.
            toolModel.RecCategoriesList = ((MaestroPersonality)toolModel.Personality).MaestroRecorderSignals.RecCategoriesList;
            toolModel.RecOrderList = ((MaestroPersonality)toolModel.Personality).MaestroRecorderSignals.RecOrderList;

            // An existing setup is kept so that its other settings survive; a new one is created
            // only when none exists.
            if (toolModel.GmasGeneralRecordingSetup == null)
            {
                toolModel.GmasGeneralRecordingSetup = new GmasGeneralRecordingSetup();
            }

            var signalsUtils = new SignalsUtils();
            // These two descriptions are replaced on each call, so any descriptions from an
            // earlier target are dropped.
            toolModel.GmasGeneralRecordingSetup.GmasAxisNodeDescription = signalsUtils.GetGmasAxisNodeDescription(toolModel, maestroTargetModel, null);
            toolModel.GmasGeneralRecordingSetup.GmasGroupNodeDescription = signalsUtils.GetGmasGroupNodeDescription(toolModel, null);
        }

        /// <summary>
        /// Not supported; use the overload with a model.
        /// </summary>
        public void Execute()
        {
            // Callers must use the overload that takes a RecorderToolModel.
            throw new NotSupportedException();
        }
        #endregion
    }
}
