/*
 * Starts DS402 homing on a GMAS axis over the tool's TCP communication object. The selection and
 * connection checks throw the same exceptions as AxisHomeAction. A Resource.None target or a
 * non-TCP communication object returns quietly. When the controller version is known, its Maestro
 * personality decides between HomeDS402Ex_ and the shorter HomeDS402_. Either call is followed by
 * a debug log of the last command from the connection handle. The parameterless Execute throws
 * NotSupportedException.
 */
using System;
using Common.Logging;
using SyreLio.Communication.GMAS;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using DraleLix.GMAS.MMCLibDotNET.Personality;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Action.Properties;
using SyreLio.Tools.Model.MultiAxesMotion;

using SyreLio.Controller;

using DraleLix.GMAS.MMCLibDotNET;
using GMASScriptManager = SyreLio.Communication.GMAS.GMASScriptManager;

namespace SyreLio.Tools.Action.GMAS
{
    public class AxisHomeDS402Action : IActionBaseExt<GmasAxisCommandsModel>
    {
        private GmasAxisCommandsModel _toolModel;
        #region Implementation of IActionBaseExt<in GmasAxisCommandsModel>

        public void Execute(GmasAxisCommandsModel param)
        {
            _toolModel = param;
            
            if (_toolModel.SelectedTarget == null || ((GMASNetworkTargetModel)_toolModel.SelectedTarget).Axis == null)
            {
                throw new NoTargetSelectedException();
            }

            if (!_toolModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }

            
            try
            {
                GMASNetworkTargetModel target = (GMASNetworkTargetModel)_toolModel.SelectedTarget;
                //deasign if "NONE" string
                if (target == null || Resource.None.Equals(target.Name))
                    return;
                // The as-cast gives null for any communication type other than
                // GMASCommunicationTCP, and then nothing is sent.
                GMASCommunicationTCP communication = _toolModel.GmasTarget.Communication as GMASCommunicationTCP;
                if (communication == null)
                    return;
                ILog log = LogManager.GetLogger(typeof(GmasAxisCommandsModel));

                // A missing GmasTarget or an Unknown version skips the personality lookup and goes
                // straight to the basic HomeDS402_ call.
                if (_toolModel.GmasTarget != null && _toolModel.GmasTarget.Version != Resource.Unknown)
                {
                    MaestroPersonality personality = PersonalitiesRepository.Instance.GetPersonality(DraleLix.Common.EASComponents.Personality.DeviceType.Maestro, _toolModel.GmasTarget.Version) as MaestroPersonality;

                    // The extended call is used when the personality reports the HOME_DS402EX_FB
                    // feature, and also when no Maestro personality is found for the version.
                    if (personality == null || personality.ContainesFeature(NotationConventions.MaestroFeatureVersion_HOME_DS402EX_FB))
                    {
                        // The extended call takes separate high and low velocities, detection
                        // limits and a time limit. Velocities and the distance limit are narrowed
                        // to float, and the time limits are cast to uint. The buffered mode goes
                        // through ConvFilterEnumToEnumValue.
                        communication.HomeDS402Ex_(new GMASScriptManager.ScriptTargetModel()
                        {
                            ID = target.ID,
                            AxisRef = (int)target.Axis.AxisReference,
                            Name = target.Axis.AxisName
                        }, _toolModel.MotionParameters.HomePosition,
                         _toolModel.MotionParameters.DetectionVelocityLimit,
                         _toolModel.MotionParameters.HomeAcceleration,
                         (float)_toolModel.MotionParameters.VelocityHigh,
                         (float)_toolModel.MotionParameters.VelocityLow,
                         (float)_toolModel.MotionParameters.DistanceLimit,
                         _toolModel.MotionParameters.TorqueLimit,
                         ConvFilterEnumToEnumValue(_toolModel.MotionParameters.HomeBufferedMode),
                         (int)_toolModel.MotionParameters.HomingMethod,
                         (uint)_toolModel.MotionParameters.TimeLimit,
                         (uint)_toolModel.MotionParameters.DetectionTimeLimit,
                         1);
                        log.Debug(MMCConnection.GetLastCommandLog(communication.ConnectionHandle));
                        // Returning here keeps the basic call below from also running.
                        return;
                    }
                }
                // The basic call takes one HomeVelocity and maps the buffered mode inline:
                // MC_ABORTING_MODE becomes MC_ABORTING and every other value becomes MC_BUFFERED.
                communication.HomeDS402_(new GMASScriptManager.ScriptTargetModel()
                                            {
                                                ID = target.ID,
                                                AxisRef = (int)target.Axis.AxisReference,
                                                Name = target.Axis.AxisName
                                            }, _toolModel.MotionParameters.HomeAcceleration,
                    _toolModel.MotionParameters.HomeBufferedMode == Target.Model.MC_FILTER_BUFFERED_MODE_ENUM.MC_ABORTING_MODE ? MC_BUFFERED_MODE_ENUM.MC_ABORTING : MC_BUFFERED_MODE_ENUM.MC_BUFFERED,
                    (float)_toolModel.MotionParameters.DistanceLimit, (int)_toolModel.MotionParameters.HomingMethod,
                    _toolModel.MotionParameters.HomePosition, (uint)_toolModel.MotionParameters.TimeLimit,
                    _toolModel.MotionParameters.TorqueLimit,
                    _toolModel.MotionParameters.HomeVelocity
                                            );
                log.Debug(MMCConnection.GetLastCommandLog(communication.ConnectionHandle));

                
            }
            catch
            {
                throw;
            }
        }

        #endregion

        #region Implementation of IActionBase

        public void Execute()
        {
            throw new NotSupportedException();
        }
        #endregion
        /// <summary>
        /// Maps the filter enum to the library enum one to one for aborting and buffered; any other
        /// value yields default(MC_BUFFERED_MODE_ENUM), unlike the inline mapping in the basic
        /// path.
        /// </summary>
        private MC_BUFFERED_MODE_ENUM ConvFilterEnumToEnumValue(Target.Model.MC_FILTER_BUFFERED_MODE_ENUM filterEnumVal)
        {
            switch (filterEnumVal)
            {
                case Target.Model.MC_FILTER_BUFFERED_MODE_ENUM.MC_ABORTING_MODE:
                    return MC_BUFFERED_MODE_ENUM.MC_ABORTING;
                case Target.Model.MC_FILTER_BUFFERED_MODE_ENUM.MC_BUFFERED_MODE:
                    return MC_BUFFERED_MODE_ENUM.MC_BUFFERED;
                default:
                    return default(MC_BUFFERED_MODE_ENUM);
            }
        }
    }
}
