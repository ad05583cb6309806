/*
 * Starts homing on the drive through text commands, or only zeroes the position when the MO reply
 * and the unit mode allow skipping homing. A skip writes PX=0. Otherwise the current HM[3] value
 * is saved, HM[3] and HM[2] are cleared, HM[1]=1 is written, and the saved HM[3] is written back.
 * Each send goes through BaseAction.SendCommandCheckErr, so a failed command shows its error and
 * stops the sequence.
 */
using Common.Logging;
using SyreLio.Controller.Action;
using SyreLio.Core.Base.Strings;
using SyreLio.Target.Model.TargetDevices;
using DraleLix.Drive.EASComponents;

namespace SyreLio.Tools.Action.DriveCommands
{
    /// <summary>
    /// HomingAction
    /// </summary>
    public class HomingAction : BaseAction
    {
        private static readonly ILog log = LogManager.GetLogger(typeof (HomingAction));
        
        protected override void ExecuteInner()
        {
           log.Info("Homing");

            bool doSkipHoming = false;
            string respond;
            if (!SendCommandCheckErr("MO", out respond)) return;
            // Skipping is only considered when MO answers exactly "1"; any other reply text goes
            // straight to homing.
            if (respond == "1")
            {
                // Example: UnitMode 6 with CA[42] reading 34 fails the mode-6 test, so homing
                // runs.
                if (_targetModel.UnitMode == 3)
                {
                    doSkipHoming = true;
                }
                else if (_targetModel.UnitMode == 6 &&
                    _targetModel.GetBestParamValueAsInteger("CA[41]") != 34 &&
                    _targetModel.GetBestParamValueAsInteger("CA[42]") != 34 &&
                    _targetModel.GetBestParamValueAsInteger("CA[43]") != 34 &&
                    _targetModel.GetBestParamValueAsInteger("CA[44]") != 34)
                {
                    doSkipHoming = true;
                }
            }

            if (doSkipHoming)
            {
                SendCommandCheckErr("PX=0");
                return;
            }

            string homeCommand;
            if (!SendCommandCheckErr("HM[3]", out homeCommand))
                return;

            if (!SendCommandCheckErr("HM[3]=0"))
                return;

            if (!SendCommandCheckErr("HM[2]=0"))
                return;

            if (!SendCommandCheckErr("HM[1]=1"))
                return;

            SendCommandCheckErr("HM[3]=" + homeCommand);
        }
        
    }
}
