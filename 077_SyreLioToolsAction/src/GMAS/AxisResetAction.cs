/*
 * Resets the selected target after checking that one is chosen and connected, and picks a
 * single-axis reset or a group reset from the target's runtime type. For a network target, the
 * drive personality for the parent's version decides the route: a feature flag sends the reset
 * through the node's asynchronous call, and otherwise the target's own Reset is used. The stored
 * error message is then cleared. Either branch logs the last command on the connection handle at
 * debug level, and a target of any other type passes both checks and does nothing.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using DraleLix.GMAS.MMCLibDotNET;
using SyreLio.Target.Model;
using SyreLio.Target.Model.TargetDevices;
using SyreLio.Tools.Action.GMAS.Exceptions;
using SyreLio.Tools.Model.MultiAxesMotion;
using DraleLix.Common.EASComponents.Personality;
using DraleLix.GMAS.MMCLibDotNET.Personality;

namespace SyreLio.Tools.Action.GMAS
{
    public class AxisResetAction : IActionBaseExt<GmasAxisMotionBaseToolModel>
    {
        /// <summary>
        /// Set from the parameter at the start of each Execute call and read only within that call.
        /// </summary>
        private GmasAxisMotionBaseToolModel _toolModel;
        #region IActionBaseExt<GmasAxisMotionBaseToolModel> Members

        public void Execute(GmasAxisMotionBaseToolModel param)
        {
            _toolModel = param;
            if (_toolModel.SelectedTarget == null)
            {
                throw new NoTargetSelectedException();
            }
            if (!_toolModel.SelectedTarget.Connected)
            {
                throw new TargetIsOfflineException();
            }
            if (_toolModel.SelectedTarget is GMASNetworkTargetModel)
            {
                GMASNetworkTargetModel target = _toolModel.SelectedTarget as GMASNetworkTargetModel;
                if (target.Axis == null)
                {
                    throw new NoTargetSelectedException();
                }
                // Starts false, so an unknown version, or a personality that is not of the
                // expected type and comes back null from the as-cast, falls back to
                // target.Reset().
                bool maestroVersion = false;
                var personality = PersonalitiesRepository.Instance.GetPersonality(DeviceType.AccuNetDrive, target.Parent.Version) as MaestroPersonality;
                if (personality != null)
                {
                    maestroVersion = personality.ContainesFeature(Core.Base.Strings.NotationConventions.MaestroFeatureVersion_PI_MANAGER2);
                }
                if (maestroVersion)
                {
                    ((MMCNode)target.Axis).ResetAsync();
                }
                else
                {
                    target.Reset();
                }
                // Cleared after either reset route returns; a reset that throws leaves the old
                // message in place.
                target.LastErrorMessage.ErrorMessage = "";
                // The logger is keyed by GmasAxisCommandsModel rather than by this action, so
                // these entries appear under that model's category.
                var logger = LogManager.GetLogger(typeof (GmasAxisCommandsModel));
                logger.Debug(((MMCAxis) target.Axis).ConnectionHandle.GetLastCommandLog());
            }
            else if (_toolModel.SelectedTarget is GMASGroupTargetModel)
            {
                GMASGroupTargetModel target = _toolModel.SelectedTarget as GMASGroupTargetModel;
                if (target.MmcGroup == null)
                {
                    throw new NoTargetSelectedException();
                }
                target.MmcGroup.GroupReset();
                var logger = LogManager.GetLogger(typeof (GmasAxisCommandsModel));
                // The group object is cast to MMCAxis only to reach its connection handle for
                // logging.
                logger.Debug(((MMCAxis) target.MmcGroup).ConnectionHandle.GetLastCommandLog());
            }
        }

        /// <summary>
        /// The parameterless overload is empty; resetting needs a tool model.
        /// </summary>
        public void Execute()
        {
        }

        #endregion
    }
}
