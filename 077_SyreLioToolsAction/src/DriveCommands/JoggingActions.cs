/*
 * Starts jogging and stops motion by sending text commands to the drive through
 * `SendCommandCheckErr`. `RunJoging` prepares the drive, and `RunJogingBg` then sends the jog
 * command followed by "BG". The left and right start actions differ only in the sign of the
 * profiler speed. The stop action sends a single command.
 */
using Common.Logging;
using SyreLio.ErrorProcessing;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// Shared base for the two jogging start actions. It holds the command sequence that both
    /// actions run.
    /// </summary>
    public abstract class JoggingBaseAction : BaseAction
    {
        /// <summary>
        /// Runs the sequence prepare, jog command, "BG". It stops and returns false at the first
        /// failed step, so "BG" is sent only after every earlier command has succeeded.
        /// </summary>
        protected bool RunJogingBg(string command)
        {
            bool result = RunJoging();

            if (!result)
            {
                return false;
            }

            result = SendCommandCheckErr(command);

            if (!result)
            {
                return false;
            }

            result = SendCommandCheckErr("BG");
            return result;
        }

        /// <summary>
        /// Picks the preparation commands by drive family. "MO=0" is sent only for SimplIQ and
        /// "MR[1]=0" only for Gold/Plat, and each check is separate, so a target matching both gets
        /// both. "MO=1" is always sent last if the earlier steps succeed.
        /// </summary>
        protected bool RunJoging()
        {
            bool result = true;

            if (_targetModel.IsSimplIQDrive())
            {
                result = SendCommandCheckErr("MO=0");
            }

            if (!result)
            {
                return false;
            }

            if (_targetModel.IsGoldOrPlatDrive())
            {
                result = SendCommandCheckErr("MR[1]=0");
            }

            if (!result)
            {
                return false;
            }

            result = SendCommandCheckErr("MO=1");

            if (!result)
            {
                return false;
            }
            return result;
        }
    }

    public class JoggingLeftStartAction : JoggingBaseAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(JoggingLeftStartAction));

        protected override void ExecuteInner()
        {
            log.Info("Jogging Left Start");
            if (_targetModel.IsGoldOrPlatDrive())
            {
                // The speed is negated. A PTPProfilerSpeed of 1000 gives "JP=-1000".
                RunJogingBg("JP=" + (-1 * _targetModel.PTPProfilerSpeed));
            }
            if (_targetModel.IsSimplIQDrive())
            {
                RunJogingBg("JV=" + (-1 * _targetModel.PTPProfilerSpeed));
            }
        }
    }

    public class JoggingRightStartAction : JoggingBaseAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(JoggingRightStartAction));

        protected override void ExecuteInner()
        {
            log.Info("Jogging Right Start");
            // Unlike the left action, the SimplIQ branch here runs only when the target is not
            // Gold/Plat.
            if (_targetModel.IsGoldOrPlatDrive())
            {
                RunJogingBg("JP=" + _targetModel.PTPProfilerSpeed);
            }
            else
            {
                if (_targetModel.IsSimplIQDrive())
                {
                    RunJogingBg("JV=" + _targetModel.PTPProfilerSpeed);
                }
            }
        }
    }

    public class JoggingStopAction : BaseAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(JoggingStopAction));

        protected override void ExecuteInner()
        {
            log.Info("Jogging Stop");
            // The result is not checked, because this action has no further step to skip.
            SendCommandCheckErr("ST");
        }
    }
}
